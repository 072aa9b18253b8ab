using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class MainMenuPage : BasePage
    {
        public MainMenuPage()
        {
            InitializeComponent();

            // This is needed for this page, else the master page (which the flyout works on) overlaps the navigation bar of this page
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MenuListView.SelectedItem = null;
        }
    }
}
