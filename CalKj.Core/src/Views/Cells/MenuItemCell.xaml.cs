/*
 * Code-behind for the menu item cell; its constructor only loads the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Views.Cells
{
    public partial class MenuItemCell : BaseCell
    {
        public MenuItemCell ()
        {
            InitializeComponent ();
        }
    }
}
