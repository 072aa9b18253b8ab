// Stand-in for Plugin.InAppBilling's store: it connects, serves product info from catalogue.json
// beside this assembly, holds no purchases, and answers every purchase unpaid (null).
// Current is settable only so that test code can put a paying store in its place.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Plugin.InAppBilling
{
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<bool> FinalizePurchaseAsync(string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        static string CataloguePath => Path.Combine(Path.GetDirectoryName(typeof(InAppBillingImplementation).Assembly.Location), "catalogue.json");

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// Reads a local catalogue file and ignores itemType, where the plugin queries the store;
        /// ids not in the file are left out.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var catalogue = JsonConvert.DeserializeObject<List<InAppBillingProduct>>(File.ReadAllText(CataloguePath));
            return Task.FromResult(catalogue.Where(p => productIds.Contains(p.ProductId)));
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            => Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
            => Task.FromResult<InAppBillingPurchase>(null);

        /// <summary>
        /// Always false here, whereas the plugin asks the store to acknowledge or consume the
        /// purchase.
        /// </summary>
        public Task<bool> FinalizePurchaseAsync(string purchaseToken) => Task.FromResult(false);
    }
}
