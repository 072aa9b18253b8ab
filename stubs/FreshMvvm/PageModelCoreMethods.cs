// Stand-in for FreshMvvm's CoreMethods: push and pop page models, modal or in the page's
// NavigationPage; data popped back goes to the page model below through ReverseInit.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data = null, bool modal = false) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false);
        Task PopPageModel(object data, bool modal = false);
    }

    class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _currentPage;
        readonly FreshBasePageModel _currentPageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            _currentPage = currentPage;
            _currentPageModel = pageModel;
        }

        // Modal pages go on the application's modal stack, the others on the page's NavigationPage.
        static INavigation ModalNavigation => Application.Current.MainPage.Navigation;

        public async Task PushPageModel<T>(object data = null, bool modal = false) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            ((FreshBasePageModel)page.BindingContext).PreviousPageModel = _currentPageModel;

            if (modal)
                await ModalNavigation.PushModalAsync(page);
            else
                await _currentPage.Navigation.PushAsync(page);
        }

        public async Task PopPageModel(bool modal = false)
        {
            if (modal)
                await ModalNavigation.PopModalAsync();
            else
                await _currentPage.Navigation.PopAsync();
        }

        public async Task PopPageModel(object data, bool modal = false)
        {
            await PopPageModel(modal);
            _currentPageModel.PreviousPageModel?.ReverseInit(data);
        }
    }
}
