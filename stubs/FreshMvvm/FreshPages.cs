// Stand-in for FreshMvvm's page types: FreshBaseContentPage and FreshNavigationContainer (a named
// NavigationPage).
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBaseContentPage : ContentPage
    {
    }

    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page, string navigationServiceName) : base(page)
        {
        }
    }
}
