/*
 * Shows a XAML-defined support page; the constructor only loads its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SupportPage : BasePage
    {
        public SupportPage()
        {
            InitializeComponent();
        }
    }
}
