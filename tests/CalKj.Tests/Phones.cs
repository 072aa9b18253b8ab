using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Device;
using Plugin.InAppBilling;
using Xamarin.Forms;

// One stand-in phone at a time: the app's platform and libraries are process-wide.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CalKj.Tests
{
    static class Phones
    {
        public static string NewDataDir() =>
            Path.Combine(Path.GetTempPath(), "calkj-test-" + Guid.NewGuid().ToString("N"));

        // Starts the app on a phone; offline unless a test needs the network.
        public static Phone Start(string dataDir = null, string locale = null, bool offline = true)
        {
            var phone = new Phone(dataDir ?? NewDataDir(), locale, offline);
            phone.Start();
            return phone;
        }

        // The text of a named element on the shown screen, e.g. Label#ResultLabel "..." gives ...
        public static string Text(this Phone phone, string name)
        {
            foreach (var line in phone.Screen().Split('\n'))
            {
                var trimmed = line.Trim();
                if (trimmed.Contains("#" + name + " \""))
                {
                    var start = trimmed.IndexOf('"') + 1;
                    return trimmed.Substring(start, trimmed.IndexOf('"', start) - start);
                }
            }
            return null;
        }

        // The page shown in the detail area (call it on the phone's UI thread).
        public static Page CurrentPage() => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;

        public static string Preferences(this Phone phone) =>
            File.ReadAllText(Path.Combine(phone.DataDir, "shared_prefs", "CalKj.xml"));
    }

    // A paying store, for tests alone: it sells Plus and holds one paid purchase of it. Tests put it
    // in place of the store stand-in and put the stand-in back afterwards.
    sealed class PayingStore : InAppBillingImplementation, IInAppBilling
    {
        public const string Token = "paid-token";

        static InAppBillingPurchase Plus => new InAppBillingPurchase { Id = "order-1", ProductId = "upgrade_plus", PurchaseToken = Token, State = PurchaseState.Purchased };

        public new Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult<IEnumerable<InAppBillingPurchase>>(new[] { Plus });

        public new Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) => Task.FromResult(Plus);

        public new Task<bool> FinalizePurchaseAsync(string purchaseToken) => Task.FromResult(true);
    }
}

