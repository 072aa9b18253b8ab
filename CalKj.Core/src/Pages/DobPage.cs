/*
 * Shows a XAML-defined page whose constructor only loads the layout at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DobPage : BasePage
    {
        public DobPage()
        {
            InitializeComponent();
        }
    }
}
