/*
 * Marker cell type for section headers; it adds nothing to the base cell.
 */
namespace CalKj.Core.PageModels.CellModels
{
    public class GroupHeaderCellModel : BaseCellModel
    {
    }
}
