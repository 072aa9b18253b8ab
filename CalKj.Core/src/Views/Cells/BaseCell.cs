using CalKj.Core.PageModels.CellModels;
using Xamarin.Forms;

namespace CalKj.Core.Views.Cells
{
    /// <summary>
    /// Touch is not supported on some cells - e.g when being used as headers in a list View
    /// the tapping does not trigger subsequent Command
    /// </summary>
    public class BaseCell : ViewCell
    {
        public BaseCell()
        {
        }

        /// <summary>
        /// The model's Tapped action runs only when the binding context is a BaseCellModel. Any
        /// other or null context, or a null Tapped, does nothing beyond the base tap.
        /// </summary>
        protected override void OnTapped()
        {
            base.OnTapped();

            if (BindingContext is BaseCellModel baseCell)
            {
                baseCell?.Tapped?.Invoke();
            }
        }
    }
}
