/*
 * Code-behind for the group header cell; the constructor only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Views.Cells
{
    public partial class GroupHeaderCell : BaseCell
    {
        public GroupHeaderCell ()
        {
            InitializeComponent ();
        }
    }
}
