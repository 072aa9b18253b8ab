/*
 * Text-only cell type with no members beyond those of the base cell.
 */
namespace CalKj.Core.PageModels.CellModels
{
    public class LabelCellModel : BaseCellModel
    {

    }
}
