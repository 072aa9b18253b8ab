// Stand-in for FreshMvvm's FreshPageModelResolver: builds the page model by IoC and the page named
// after it (CalKj.Core.PageModels.XxxPageModel -> CalKj.Core.Pages.XxxPage in the same assembly).
using System;
using TinyIoC;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
            => ResolvePageModel(typeof(T), initData);

        // Init runs before the page gets its BindingContext, as the pages' code-behind expects.
        public static Page ResolvePageModel(Type type, object data)
        {
            var pageModel = (FreshBasePageModel)TinyIoCContainer.Current.Resolve(type);
            var pageTypeName = type.FullName.Replace("PageModel", "Page");
            var pageType = type.Assembly.GetType(pageTypeName)
                ?? throw new InvalidOperationException($"Page not found: {pageTypeName}");
            var page = (Page)Activator.CreateInstance(pageType);

            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.Init(data);
            page.BindingContext = pageModel;
            return page;
        }
    }
}
