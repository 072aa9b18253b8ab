// Stand-in for FreshMvvm's CoreMethods: push and pop page models, modal or in the page's
// NavigationPage; data popped back goes to the page model below through ReverseInit.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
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

        public async Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            ((FreshBasePageModel)page.BindingContext).PreviousPageModel = _currentPageModel;

            if (modal)
                await ModalNavigation.PushModalAsync(page, animate);
            else
                await _currentPage.Navigation.PushAsync(page, animate);
        }

        public async Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
                await ModalNavigation.PopModalAsync(animate);
            else
                await _currentPage.Navigation.PopAsync(animate);
        }

        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await PopPageModel(modal, animate);
            _currentPageModel.PreviousPageModel?.ReverseInit(data);
        }
    }
}
