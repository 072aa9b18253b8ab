/*
 * In-app purchase operations keyed by store product id strings, returning product objects from the
 * Plugin.InAppBilling library; the product list and cache refresh calls take several ids at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace CalKj.Core.Services.Contracts
{
    public interface IPurchasingService
    {
        Task<bool> PurchaseNonConsumable(string productId);
        Task<InAppBillingProduct> GetProduct(string productId);
        Task<List<InAppBillingProduct>> GetProducts(string[] productIds);
        Task<string> GetProductPriceText(string productId);
        Task<bool> RefreshProductCache(string[] productIds);
        Task<bool> HasUserPurchasedItem(string productId);
        Task CheckPurchases();
    }
}
