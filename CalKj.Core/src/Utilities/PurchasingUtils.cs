/*
 * Returns the in-app purchase product id for the Plus upgrade: one id on iOS, another on every
 * other platform.
 */
using CalKj.Core.Services.Contracts;
using FreshMvvm;
using Xamarin.Forms;

namespace CalKj.Core.Utilities
{
    public static class PurchasingUtils
    {
        public static string GetPlusInAppPurchaseProductId ()
        {
            if (Device.RuntimePlatform == Device.iOS) {
                return "nonconsumable.com.example.app.plusupgrade";
            } else {
                return "upgrade_plus";
            }
        }
    }
}
