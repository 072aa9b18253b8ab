/*
 * Code-behind for the More page; the constructor only loads the XAML, and BasePage handles the
 * page model.
 */
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MorePage : BasePage
    {
        public MorePage()
        {
            InitializeComponent();
        }
    }
}
