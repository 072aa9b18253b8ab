/*
 * Picks a list cell view for each item by the type of its cell model, mapping switch, image, group
 * header and label models to the matching cell views. Each template is built on first request and
 * then reused for every later item of that type.
 */
using CalKj.Core.PageModels.CellModels;
using Xamarin.Forms;

namespace CalKj.Core.Views.Cells
{
    public class TemplateSelector : DataTemplateSelector
    {
        // Cached instances of templates
        private DataTemplate _imageCellTemplate;
        private DataTemplate _switchCellTemplate;
        private DataTemplate _groupHeaderCellTemplate;
        private DataTemplate _labelCellTemplate;

        /// <summary>
        /// Checks run in order, and the first type match wins.
        /// </summary>
        protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
        {
            if (item is SwitchCellModel) {
                if (_switchCellTemplate == null) {
                    _switchCellTemplate = new DataTemplate (typeof(SwitchCell));
                }

                return _switchCellTemplate;
            }

            if (item is ImageCellModel) {
                if (_imageCellTemplate == null) {
                    _imageCellTemplate = new DataTemplate (typeof(ImageCell));
                }

                return _imageCellTemplate;
            }

            if (item is GroupHeaderCellModel) {
                return _groupHeaderCellTemplate ?? (_groupHeaderCellTemplate = new DataTemplate (typeof(GroupHeaderCell)));
            }

            if (item is LabelCellModel) {
                return _labelCellTemplate ?? (_labelCellTemplate = new DataTemplate (typeof(LabelCell)));
            }

            // Items of any other type get no template.
            return null;
        }
    }
}
