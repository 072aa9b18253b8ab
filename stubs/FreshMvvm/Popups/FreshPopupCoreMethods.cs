// Stand-in for FreshMvvm.Popups: page models shown as Rg.Plugins.Popup popups.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace FreshMvvm.Popups
{
    public static class FreshPopupCoreMethods
    {
        public static Task PushPopupPageModel<T>(this IPageModelCoreMethods coreMethods, object data, bool animate = true) where T : FreshBasePageModel
        {
            var page = (PopupPage)FreshPageModelResolver.ResolvePageModel<T>(data);
            return page.Navigation.PushPopupAsync(page, animate);
        }

        public static Task PopPopupPageModel(this IPageModelCoreMethods coreMethods)
            => Application.Current.MainPage.Navigation.PopPopupAsync();
    }
}
