/*
 * Shows a XAML-defined terms-of-use page; the constructor only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class TermsOfUsePage : BasePage
    {
        public TermsOfUsePage()
        {
            InitializeComponent();
        }
    }
}
