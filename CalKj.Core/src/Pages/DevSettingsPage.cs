/*
 * Shows a XAML-defined developer settings page; the constructor only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DevSettingsPage : BasePage
    {
        public DevSettingsPage()
        {
            InitializeComponent();
        }
    }
}
