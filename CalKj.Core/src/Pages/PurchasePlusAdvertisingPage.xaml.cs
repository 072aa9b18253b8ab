/*
 * Code-behind for the purchase/advertising page. When the page model does not allow cancelling, it
 * hides the back button for a set delay and consumes presses of the device back button.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using CalKj.Core.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Pages
{
    public partial class PurchasePlusAdvertisingPage : BasePage
    {
        public PurchasePlusAdvertisingPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!PageModelAs<PurchasePlusAdvertisingPageModel>().CancelButtonEnabled) {
                Logging.Log("Disabling back button", LogLevel.Debug);
                NavigationPage.SetHasBackButton(this, false);

                // The continuation may run off the UI thread, so the back button is restored on
                // the main thread after Settings.SecondsBeforeEnablingCancelOnAdScreen seconds.
                Task.Delay(TimeSpan.FromSeconds(Settings.SecondsBeforeEnablingCancelOnAdScreen)).ContinueWith(arg =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Logging.Log("Re-enabling back button", LogLevel.Debug);
                        NavigationPage.SetHasBackButton(this, true);
                    });
                });
            }
        }

        /// <summary>
        /// Returning true consumes the press; CancelButtonEnabled is read on every press, and the
        /// timer above does not change this result.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return !PageModelAs<PurchasePlusAdvertisingPageModel>().CancelButtonEnabled;
        }
    }
}
