/*
 * Fetches product details, prices, ownership checks and purchases through the Plugin.InAppBilling
 * API, showing alerts through the dialog service and logging events through the analytics service.
 * Each public method that calls the store goes through Connect first and Disconnect in a finally
 * block, so every call opens and closes its own billing connection. RefreshProductCache stores
 * product objects in Application.Current.Properties under one key per product id, and
 * GetProductPriceText reads that store before falling back to a live lookup. When a payment is
 * pending, its token is kept in SecureStorage so that CheckPurchases can later finalize it and set
 * the Plus flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalKj.Core.Services.Implementations
{
	public class PurchasingService : IPurchasingService
	{
		readonly IAnalyticsService _analyticsService;
		readonly IDialogService _dialogService;

		/// <summary>
		/// For property caching, stores the product id for the {0}
		/// </summary>
		private const string PlusProductCacheKey = "PlusProduct-{0}";

		public PurchasingService(IAnalyticsService analyticsService, IDialogService dialogService)
		{
			_analyticsService = analyticsService;
			_dialogService = dialogService;
		}

		/// <summary>
		/// Loads the product pricing for display on the Plus Page
		/// </summary>
		/// <param name="productIds"></param>
		/// <returns></returns>
		public async Task<bool> RefreshProductCache(string[] productIds)
		{
			try
			{
				var products = await GetProducts(productIds);
				// GetProducts returns null when the connection fails or an error is caught, so
				// this check also covers those cases and leaves the cache untouched.
				if (products != null && products.Any())
				{
					foreach (var product in products)
					{
						var cacheKey = PlusProductCacheKey.FormatWith(product.ProductId);
						// The whole product object is stored, and GetProductPriceText casts it
						// back to InAppBillingProduct, so only that type should be written under
						// these keys.
						Application.Current.Properties[cacheKey] = product;
						Logging.Log($"Added '{cacheKey}' to cache", LogLevel.Debug);
					}
				}

				return false;
			}
			catch (Exception ex)
			{
				// Suppressed errors are only logged, with no alert.
				var suppressErrors = true;
				await HandleGeneralException(ex, suppressErrors);
				return false;
			}
		}

		public async Task<string> GetProductPriceText(string productId)
		{
			try
			{
				InAppBillingProduct product = null;
				var cacheKey = PlusProductCacheKey.FormatWith(productId);
				if (Application.Current.Properties.ContainsKey(cacheKey))
				{
					// If the entry under this key is not an InAppBillingProduct, the cast throws
					// and the catch below shows an alert.
					product = (InAppBillingProduct)Application.Current.Properties[cacheKey];
				}

				// On a cache miss, or when the cached entry is null, the price comes from a fresh
				// store lookup of this one id.
				if (product == null)
				{
					product = await GetProduct(productId);
				}

				if (product != null)
				{
					Logging.Log($"Got '{cacheKey}' price", LogLevel.Debug);
					return product.LocalizedPrice;
				}
			}
			catch (Exception ex)
			{
				// Unlike the other handlers here, this one is not suppressed, so the user sees a
				// general error alert.
				await HandleGeneralException(ex);
			}

			Logging.Log($"No '{productId}' price", LogLevel.Debug);
			// An empty string means no price could be found, either because there was no product
			// or because an error occurred.
			return string.Empty;
		}

		public async Task<List<InAppBillingProduct>> GetProducts(string[] productIds)
		{
			try
			{
				// Passing true only silences the failed-connection alert; exceptions thrown inside
				// Connect are still handled there with alerts.
				if (await Connect(true))
				{
					return (await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, productIds))?
						.ToList();
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var suppressErrors = true;
				await HandleInAppBillingPurchaseException(purchaseEx, suppressErrors);
			}
			catch (Exception ex)
			{
				var suppressErrors = true;
				await HandleGeneralException(ex, suppressErrors);
			}
			finally
			{
				// Disconnect runs even when Connect returned false or threw.
				await Disconnect();
			}

			return null;
		}

		public async Task CheckPurchases()
		{
			try
			{
				// Unlike the other calls, this one does not suppress errors, so a failed
				// connection shows an alert.
				if (await Connect())
				{
					var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
					// The token is written by PurchaseNonConsumable when a purchase comes back as
					// PaymentPending.
					var purchaseTokenToCheck = await SecureStorage.GetAsync("PurchasePlusToken");

					// With no stored token or no purchases, nothing is checked and no alert is
					// shown.
					if (!purchaseTokenToCheck.IsNullOrEmpty() && !purchases.IsNullOrDefault())
					{
						// Any pending purchase, not only the one matching the stored token,
						// triggers the pending alert below.
						var allPaymentsComplete = true;
						foreach (var purchase in purchases)
						{
							if (purchase.State == PurchaseState.PaymentPending)
							{
								allPaymentsComplete = false;
							}
							else if (purchase.State == PurchaseState.Purchased && purchase.PurchaseToken == purchaseTokenToCheck)
							{
								await CrossInAppBilling.Current.FinalizePurchaseAsync(purchaseTokenToCheck);
								Settings.HasPurchasedPlus = true;
								// Clearing the token means later checks skip this work once the
								// purchase has been finalized.
								await SecureStorage.SetAsync("PurchasePlusToken", "");
							}
						}

						if (!allPaymentsComplete)
						{
							await _dialogService.ShowAlert("Payment is Pending", "Please wait up to 3 days for your payment to complete, Thank you!", "OK");
						}
					}
				}
			}
			catch (InAppBillingPurchaseException)
			{
			}
			catch (Exception)
			{
			}
			finally
			{
				await Disconnect();
			}
		}

		public async Task<InAppBillingProduct> GetProduct(string productId)
		{
			// The id is wrapped in a one-element array; the result is the first product returned,
			// or null if none or on failure.
			return (await GetProducts(new[] { productId }))?
				.FirstOrDefault();
		}

		public async Task<bool> HasUserPurchasedItem(string productId)
		{
			try
			{
				if (await Connect(true))
				{
					// Check if the user has already bought this item? (previously purchased, not consumed)
					var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);

					// Check for our purchase
					return purchases?.Any(p => p.ProductId == productId && p.State == PurchaseState.Purchased) == true;
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var suppressErrors = true;
				await HandleInAppBillingPurchaseException(purchaseEx, suppressErrors);
			}
			catch (Exception ex)
			{
				var suppressErrors = true;
				await HandleGeneralException(ex, suppressErrors);
			}
			finally
			{
				await Disconnect();
			}

			// False is also returned when the connection or the query fails, so false does not
			// prove the item is not owned.
			return false;
		}

		/// <summary>
		/// For purchasing items that are 'items' not a subscription
		/// Some of these price products are intended to be single transaction also
		/// </summary>
		/// <param name="productId"></param>
		/// <returns></returns>
		public async Task<bool> PurchaseNonConsumable(string productId)
		{
			try
			{
				if (await Connect(true))
				{
					// Try to purchase this item
					var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase);

					// A null purchase is treated as a failed purchase and shows the purchasing
					// error alert.
					if (purchase == null)
					{
						await _dialogService.ShowAlert(AppText.InAppBillingErrorTitle, AppText.InAppBillingPurchasingErrorText, "OK");
						return false;
					}

					// Get result
					Logging.Log($"Purchase result: Id={purchase.Id},State={purchase.State}", LogLevel.Debug);
					// Analytics are recorded before the purchase is finalized.
					await TrackPurchaseResultInAnalytics(purchase.State, productId);

					if (purchase.State == PurchaseState.Purchased)
					{
						// Only a Purchased result is finalized, and only it returns true.
						await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
						var (purchaseId, _, state) = (purchase.Id, purchase.PurchaseToken, purchase.State);
						Logging.Log($"Purchase complete! PurchaseId: {purchaseId}, State: {state}", LogLevel.Debug);
						return true;
					}

					if (purchase.State == PurchaseState.PaymentPending)
					{
						// Saves the token so that CheckPurchases can finalize this purchase once
						// payment completes.
						await SecureStorage.SetAsync("PurchasePlusToken", purchase.PurchaseToken);
						var (purchaseId, _, state) = (purchase.Id, purchase.PurchaseToken, purchase.State);
						Logging.Log($"Purchase incomplete! PurchaseId: {purchaseId}, State: {state}", LogLevel.Debug);
						await _dialogService.ShowAlert("Payment is Pending", "Please wait up to 3 days for your payment to complete, Thank you!", "OK");
					}
					// Pending and every other state, such as a cancelled purchase, return false;
					// only the pending state shows an alert.
					return false;
				}
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				var suppressErrors = true;
				await HandleInAppBillingPurchaseException(purchaseEx, suppressErrors);
			}
			catch (Exception ex)
			{
				var suppressErrors = true;
				await HandleGeneralException(ex, suppressErrors);
			}
			finally
			{
				await Disconnect();
			}

			return false;
		}

		private async Task TrackPurchaseResultInAnalytics(PurchaseState state, string productId)
		{
			// A completed purchase logs the localized price text, which may be empty, and the
			// product id. Every other state logs its enum name instead.
			if (state == PurchaseState.Purchased)
			{
				var price = await GetProductPriceText(productId);
				await _analyticsService.LogEvent(AnalyticsEvents.PurchasedPlus, new Dictionary<string, string>
				{
					{AnalyticsParameters.PurchasePrice, price},
					{AnalyticsParameters.ProductId, productId}
				});
				return;
			}

			await _analyticsService.LogEvent(AnalyticsEvents.PurchasePlusProcessResult, new Dictionary<string, string>
			{
				{AnalyticsParameters.PurchasePlusResult, state.ToString()},
				{AnalyticsParameters.ProductId, productId}
			});
		}

		async Task<bool> Connect(bool suppressErrors = false)
		{
			try
			{
				if (!await CrossInAppBilling.Current.ConnectAsync(true))
				{
					// The suppressErrors flag only affects this alert; the exception handlers
					// below always pass their default of no suppression.
					if (!suppressErrors)
					{
						await _dialogService.ShowAlert(AppText.InAppBillingErrorTitle, AppText.InAppBillingConnectErrorText, "OK");
					}

					return false;
				}
				return true;
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				await HandleInAppBillingPurchaseException(purchaseEx);
				return false;
			}
			catch (Exception ex)
			{
				await HandleGeneralException(ex);
				return false;
			}
		}

		async Task Disconnect()
		{
			await CrossInAppBilling.Current.DisconnectAsync();
		}

		async Task HandleGeneralException(Exception purchaseEx, bool suppressErrors = false)
		{
			// The exception is always logged; the alert depends on suppressErrors.
			Logging.LogError(purchaseEx);

			if (!suppressErrors)
			{
				await _dialogService.ShowAlert(AppText.InAppBillingErrorTitle, AppText.InAppBillingPurchasingErrorText, "OK");
			}
		}

		async Task HandleInAppBillingPurchaseException(InAppBillingPurchaseException purchaseEx, bool suppressErrors = false)
		{
			try
			{
				// The error code is logged even when alerts are suppressed.
				Logging.Log(purchaseEx.PurchaseError.ToString(), LogLevel.Debug);

				if (!suppressErrors)
				{
					var purchaseError = string.Empty;

					// Only these four errors map to user text. Any other code leaves the text
					// empty, so the full exception is logged instead of showing an alert.
					switch (purchaseEx.PurchaseError)
					{
						case PurchaseError.AppStoreUnavailable:
							purchaseError = AppText.PurchaseErrorAppStoreUnavailable;
							break;
						case PurchaseError.BillingUnavailable:
							purchaseError = AppText.PurchaseErrorBillingUnavailable;
							break;
						case PurchaseError.PaymentInvalid:
							purchaseError = AppText.PurchaseErrorPaymentInvalid;
							break;
						case PurchaseError.PaymentNotAllowed:
							purchaseError = AppText.PurchaseErrorPaymentNotAllowed;
							break;
						default:
							purchaseError = string.Empty;
							break;
					}

					if (!purchaseError.IsNullOrEmpty())
					{
						await _dialogService.ShowAlert(AppText.InAppBillingErrorTitle, purchaseError, "OK");
					}
					else
					{
						Logging.Log(purchaseEx.ToString(), LogLevel.Debug);
					}

					// The analytics event is recorded only when errors are not suppressed, whether
					// or not an alert was shown.
					await _analyticsService.LogEvent(AnalyticsEvents.PurchaseError, new Dictionary<string, string>
					{
						{AnalyticsParameters.PurchaseErrorResult, purchaseEx.PurchaseError.ToString()},
					});
				}
			}
			catch (Exception ex)
			{
				// Failures while handling are logged and not rethrown, so the callers' catch
				// blocks still finish and their finally blocks still disconnect.
				Logging.LogError(ex);
			}
		}
	}
}
