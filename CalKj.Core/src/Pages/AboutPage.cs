/*
 * Shows a XAML-defined page whose layout is parsed at runtime; the constructor only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class AboutPage : BasePage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
