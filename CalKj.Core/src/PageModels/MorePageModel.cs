/*
 * Page model for the settings-style More list. InitAsync builds the list once. RefreshListItems
 * rebuilds the same collection in place after a restored purchase, or when a returning page
 * reports that Plus was bought, so the Plus cell follows Settings.HasPurchasedPlus. Cells carry
 * tap handlers that share the app, rate it, send feedback by email, open the purchase or
 * information pages, or restore purchases. A switch cell stores the anonymous-statistics
 * preference in Settings. The named tap handlers catch and log their own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.PageModels.CellModels;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;
using FreshMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("More")]
    public class MorePageModel : BaseListViewPageModel
    {
        #region Private members

        private readonly IAppService _appService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IDialogService _dialogService;
        private readonly IShareService _shareService;
        private readonly IPurchasingService _purchasingService;
        private readonly IRateAppService _rateAppService;

        #endregion

        #region Constructor

        public MorePageModel(
            IAppService appService,
            IShareService shareService,
            IDialogService dialogService,
            IPurchasingService purchasingService,
            IAnalyticsService analyticsService,
            IRateAppService rateAppService)
        {
            _appService = appService;
            _analyticsService = analyticsService;
            _shareService = shareService;
            _dialogService = dialogService;
            _purchasingService = purchasingService;
            _rateAppService = rateAppService;
        }

        #endregion

        #region Overrides

        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);

                // Assigns a new collection; later updates go through RefreshListItems, which keeps
                // this same instance.
                PageItems = await GetListItems();
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        /// <summary>
        /// FreshMvvm calls this when a page above this one is popped with returned data.
        /// </summary>
        public override async Task ReverseInitAsync(object returnedData)
        {
            try
            {
                await base.ReverseInitAsync(returnedData);

                // Only a PurchasePlusParameters result with PurchasedPlus true triggers a rebuild;
                // any other returned data leaves the list as it is.
                if (returnedData is PurchasePlusParameters parameters && parameters.PurchasedPlus)
                {
                    await RefreshListItems();
                }
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region List items

        /// <summary>
        /// Clears and refills the existing PageItems rather than replacing it, so the view bound to
        /// that collection sees the changes; it relies on InitAsync having created PageItems first.
        /// </summary>
        private async Task RefreshListItems()
        {
            PageItems.Clear();

            foreach (var item in await GetListItems())
            {
                PageItems.Add(item);
            }
        }

        private async Task<ObservableCollection<BaseCellModel>> GetListItems()
        {
            var appName = AppText.AppNameFree;
            var versionFormat = AppText.AppVersionText;
            var appVersion = await _appService.GetFormattedAppVersion();
            // The version label is the free app name, a space, and AppVersionText with the
            // formatted version filled in by FormatWith.
            var versionText = appName + " " + versionFormat.FormatWith(appVersion);

            // These three values are read once when the list is built, so the Plus cell changes
            // only when the list is rebuilt.
            var plusText = Settings.HasPurchasedPlus ? AppText.PlusActivated : AppText.UpgradeToPlus;
            var plusDescription = Settings.HasPurchasedPlus ? AppText.PlusPurchasedMoreDescription : AppText.UpgradeToPlusDescription;
            var plusImage = Settings.HasPurchasedPlus ? "plusenabled.png" : "plusupgradebluegreen.png";

            // Once Plus is purchased, tapping the cell does nothing; otherwise it pushes the
            // purchase advertising page.
            Action plusTapped = async () =>
            {
                if (Settings.HasPurchasedPlus)
                {
                    return;
                }

                await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true);
            };

            // Cells are grouped under headers in this order: connect, upgrade, about, privacy,
            // then the version label last.
            return new ObservableCollection<BaseCellModel>
            {
                new GroupHeaderCellModel
                {
                    Text = AppText.Connect.ToUpper()
                },
                new ImageCellModel
                {
                    Image = "share.png",
                    Text = AppText.GetSocial,
                    DescriptionText = AppText.GetSocialDescription,
                    Tapped = GetSocial_Tapped
                },
                new ImageCellModel
                {
                    Image = "star.png",
                    Text = AppText.RateApp,
                    DescriptionText = AppText.RateAppDescription,
                    Tapped = RateApp_Tapped
                },
                new ImageCellModel
                {
                    Image = "feedback.png",
                    Text = AppText.Feedback,
                    DescriptionText = AppText.FeedbackDescription,
                    Tapped = Feedback_Tapped
                },
                new GroupHeaderCellModel
                {
                    Text = AppText.Upgrade.ToUpper()
                },
                new ImageCellModel
                {
                    Image = plusImage,
                    Text = plusText,
                    DescriptionText = plusDescription,
                    ShowDisclosure = !Settings.HasPurchasedPlus,
                    Tapped = plusTapped
                },
                new ImageCellModel
                {
                    Image = "restore.png",
                    Text = AppText.RestorePurchases,
                    DescriptionText = AppText.RestorePurchasesDescription,
                    Tapped = async () => await RestorePurchases()
                },
                new GroupHeaderCellModel
                {
                    Text = AppText.About.ToUpper()
                },
                new ImageCellModel
                {
                    Image = "about.png",
                    Text = AppText.AboutTheApp,
                    DescriptionText = AppText.AboutTheAppDescription,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<AboutPageModel>(true)
                },
                new ImageCellModel
                {
                    Image = "support.png",
                    Text = AppText.Support,
                    DescriptionText = AppText.SupportDescription,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<SupportPageModel>(true)
                },
                new ImageCellModel
                {
                    Image = "terms.png",
                    Text = AppText.TermsOfUse,
                    DescriptionText = AppText.TermsOfUseDescription,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<TermsOfUsePageModel>(true)
                },
                new GroupHeaderCellModel
                {
                    Text = AppText.Privacy.ToUpper()
                },
                new ImageCellModel
                {
                    Image = "privacy.png",
                    Text = AppText.PrivacyPolicy,
                    DescriptionText = AppText.PrivacyDescription,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<PrivacyPolicyPageModel>(true)
                },
                new SwitchCellModel
                {
                    Image = "anonstats.png",
                    Text = AppText.AnnoymousStats,
                    DescriptionText = AppText.AnnoymousStatsDescription,
                    IsToggled = Settings.AllowAnonymousUsageStats,
                    OnToggled = newValue =>
                    {
                        // The analytics event for the change is logged before the new value is
                        // stored in Settings; the service is resolved from the FreshMvvm container
                        // here rather than taken from the injected field.
                        var eventName = newValue ? AnalyticsEvents.EnabledAnalytics : AnalyticsEvents.DisabledAnalytics;
                        FreshIOC.Container.Resolve<IAnalyticsService>().LogEvent(eventName);
                        Settings.AllowAnonymousUsageStats = newValue;
                    }
                },
                new LabelCellModel
                {
                    Text = versionText
                }
            };
        }

        #endregion

        #region Tapped handlers

        /// <summary>
        /// async void so it can be assigned as a tap handler; the try/catch keeps exceptions
        /// inside, since an async void method returns no task a caller could observe.
        /// </summary>
        private async void GetSocial_Tapped()
        {
            try
            {
                // Android gets one store link and every other platform another.
                var url = Device.RuntimePlatform == Device.Android
                    ? new Uri("https://goo.gl/uId3TZ")
                    : new Uri("http://appstore.com/pocketcalkj");

                await _shareService.ShareUrl(url, "");
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        private async void RateApp_Tapped()
        {
            try
            {
                await _rateAppService.RateApp();
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        private async void Feedback_Tapped()
        {
            try
            {
                var subject = AppText.FeedbackEmailSubject.FormatWith(GeneralUtils.GetAppName());
                // Device type and platform on the first line, manufacturer and model on the
                // second, taken from Xamarin.Essentials for the email body.
                var deviceInfoText = $"{DeviceInfo.DeviceType}, {DeviceInfo.Platform}\n {DeviceInfo.Manufacturer} {DeviceInfo.Model}";

                // Unlike the list label, this uses GeneralUtils.GetAppName() rather than
                // AppText.AppNameFree.
                var appName = GeneralUtils.GetAppName();
                var versionFormat = AppText.AppVersionText;
                var appVersion = await _appService.GetFormattedAppVersion();
                var versionText = appName + " " + versionFormat.FormatWith(appVersion);

                var body = AppText.FeedbackEmailBody.FormatWith(versionText, deviceInfoText);

                // Opens an email with the subject and body built above; the recipient is fixed.
                await _shareService.ShareToEmail("feedback@example.com", subject, body, "");
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        /// <summary>
        /// Asks the purchasing service whether the Plus product is owned. If so, it sets
        /// Settings.HasPurchasedPlus, rebuilds the list so the Plus cell shows as activated, logs a
        /// manual restore event with the product id and shows a success HUD; otherwise it shows an
        /// error HUD.
        /// </summary>
        private async Task RestorePurchases()
        {
            try
            {
                var productId = PurchasingUtils.GetPlusInAppPurchaseProductId();

                if (await _purchasingService.HasUserPurchasedItem(productId))
                {
                    // Must be set before RefreshListItems, because GetListItems reads it to choose
                    // the Plus cell's text, image and tap behaviour.
                    Settings.HasPurchasedPlus = true;

                    await RefreshListItems();

                    await _analyticsService.LogEvent(AnalyticsEvents.RestorePurchase, new Dictionary<string, string>
                    {
                        { AnalyticsParameters.EventTrigger, AnalyticsParameterValues.Manual },
                        { AnalyticsParameters.ProductId, productId }
                    });

                    await _dialogService.ShowSuccessHUD(AppText.PurchasesRestored);
                    return;
                }

                // Reached only when the product is not owned; an exception skips both HUDs and is
                // logged.
                await _dialogService.ShowErrorHUD(AppText.NoPurchasesRestored);
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion
    }
}
