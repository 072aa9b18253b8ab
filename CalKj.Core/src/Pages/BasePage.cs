/*
 * Shared base for the app's content pages. It copies a BasePageModel from the binding context into
 * a PageModel property that raises change notifications, and it upper-cases the page title.
 * Subclasses call PageModelAs<T> from their own OnBindingContextChanged after calling the base, so
 * the base must set PageModel before they read it. The title is upper-cased both when the binding
 * context changes and each time the page appears, so titles set in between are converted too.
 */
using System;
using System.Windows;
using CalKj.Core.Extensions;
using CalKj.Core.PageModels;
using FreshMvvm;
using Plugin.Multilingual;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace CalKj.Core.Pages
{
    public class BasePage : FreshBaseContentPage
    {
        BasePageModel pageModel;
        public BasePageModel PageModel
        {
            get => pageModel;
            private set
            {
                // Skipping an equal value avoids raising PropertyChanged when the same model is
                // bound again.
                if (Equals(pageModel, value))
                {
                    return;
                }

                pageModel = value;
                OnPropertyChanged(nameof(PageModel));
            }
        }
        
        /// <summary>
        /// Returns PageModel as T, or throws InvalidCastException naming both types; when PageModel
        /// is still null, building that message throws NullReferenceException instead.
        /// </summary>
        public T PageModelAs<T>() where T : BasePageModel
        {
            if (PageModel is T result)
            {
                return result;
            }
            
            throw new System.InvalidCastException(
                $"Expected page model to be '{typeof(T)}' but was '{PageModel.GetType()}'.");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context that is not a BasePageModel, including null, leaves the previous
            // PageModel in place.
            if (BindingContext is BasePageModel pageModel && pageModel != null)
            {
                PageModel = pageModel;
            }

            if (!Title.IsNullOrEmpty())
            {
                Title = Title.ToUpper();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!Title.IsNullOrEmpty())
            {
                Title = Title.ToUpper();
            }
        }
    }
}
