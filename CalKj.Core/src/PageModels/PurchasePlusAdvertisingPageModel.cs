/*
 * Drives the Plus upgrade ad page. InitAsync sets the button texts and reads whether the page was
 * opened automatically. On automatic showings whose display count fits the frequency, it disables
 * cancel behind a one-second countdown timer. It then replaces the purchase button text with the
 * store price when one is returned. PurchasePlus logs analytics, buys the non-consumable product,
 * records it in Settings, publishes a message, shows a success HUD and pops back with a purchased
 * flag. Cancelling and purchasing both pop with LoadedAutomatically as FreshMvvm's modal flag.
 */
using System;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using TinyMessenger;
using CalKj.Core.Helpers;
using CalKj.Core.Models.Messages;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;
using SkiaSharp;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Purchase Plus ad")]
    public class PurchasePlusAdvertisingPageModel : BasePageModel
    {
        private readonly IDialogService _dialogService;
        private readonly IKeyboardService _keyboardService;
        private readonly IPurchasingService _purchasingService;
        private readonly IAnalyticsService _analyticsService;

        protected readonly ITinyMessengerHub _messengerHub;

        private string _purchasePlusButtonText;
        private string _cancelButtonText;
        /// <summary>
        /// Starts enabled; only the automatic countdown path turns it off.
        /// </summary>
        private bool _cancelButtonEnabled = true;
        private bool _loadedAutomatically;






        private ICommand _cancelCommand;
        private ICommand _purchasePlusCommand;


        public PurchasePlusAdvertisingPageModel(IDialogService dialogService, ITinyMessengerHub messengerHub, IKeyboardService keyboardService, IPurchasingService purchasingService, IAnalyticsService analyticsService)
        {
            _dialogService = dialogService;
            _messengerHub = messengerHub;
            _keyboardService = keyboardService;
            _purchasingService = purchasingService;
            _analyticsService = analyticsService;

            WaitForAsyncInit = false;
        }

        public string PurchasePlusButtonText
        {
            get => _purchasePlusButtonText;
            set
            {
                if (string.Equals(_purchasePlusButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _purchasePlusButtonText = value;
                RaisePropertyChanged();
            }
        }

        public string CancelButtonText
        {
            get => _cancelButtonText;
            set
            {
                if (string.Equals(_cancelButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cancelButtonText = value;
                RaisePropertyChanged();
            }
        }

        public bool CancelButtonEnabled
        {
            get => _cancelButtonEnabled;
            set
            {
                if (_cancelButtonEnabled == value)
                {
                    return;
                }

                _cancelButtonEnabled = value;
                // CancelCommand is announced as changed along with the flag that its can-execute
                // test reads.
                RaisePropertyChanged(nameof(CancelCommand));
                RaisePropertyChanged();
            }
        }

        public bool LoadedAutomatically
        {
            get => _loadedAutomatically;
            set
            {
                if (_loadedAutomatically == value)
                {
                    return;
                }

                _loadedAutomatically = value;
                RaisePropertyChanged();
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                // Created once and cached. Its can-execute test reads CancelButtonEnabled on each
                // query, so the countdown controls whether cancel can run.
                return _cancelCommand ??= new Command(async o =>
                {
                    await _analyticsService.LogEvent(AnalyticsEvents.DismissPurchasePlus);
                    await CoreMethods.PopPageModel(LoadedAutomatically);
                }, o => CancelButtonEnabled);
            }
        }

        public ICommand PurchasePlusCommand
        {
            get
            {
                return _purchasePlusCommand ??= new Command(async o =>
                {
                    await PurchasePlus();
                });
            }
        }

        


        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);

                PurchasePlusButtonText = AppText.PurchasePlus;
                CancelButtonText = AppText.NotRightNow;

                // Any other init data, such as a plain bool, skips this block and leaves
                // LoadedAutomatically false.
                if (initData is ShowPurchasePlusAdParameters parameters)
                {
                    LoadedAutomatically = parameters.LoadedAutomatically;

                    //if the to only applies to the 'auto' screens (not dismissable right away, not too often, ...)
                    if (parameters.LoadedAutomatically && Settings.CalculatorDisplayCount % Settings.PurchasePlusAdEnableTimerFrequency == 0)
                    {
                        // The countdown runs only when the display count is a multiple of the
                        // frequency: with a frequency of 3, counts 3, 6 and 9 get it, while 4 and
                        // 5 do not. The analytics view name gains an auto suffix for these
                        // showings.
                        AnalyticsViewName += " auto";

                        // With 3 seconds, the button reads 3 at once. The ticks at 1, 2 and 3
                        // seconds show 3, 2 and 1 while counting down. The tick at 4 seconds finds
                        // 0, restores NotRightNow, enables cancel and stops, so cancel unlocks
                        // after N plus 1 seconds.
                        double secondsLeft = Settings.SecondsBeforeEnablingCancelOnAdScreen;
                        CancelButtonEnabled = false;
                        CancelButtonText = AppText.CancelButtonTimerText.FormatWith(secondsLeft);

                        Task.Run(() =>
                        {
                            // Returning true keeps Device.StartTimer repeating every second and
                            // false stops it; secondsLeft is captured by the closure and shared
                            // across ticks.
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                try
                                {
                                    Logging.Log($"Waiting for {secondsLeft} seconds before enabling cancel button ...",
                                        LogLevel.Debug);

                                    CancelButtonText = AppText.CancelButtonTimerText.FormatWith(secondsLeft);

                                    // The keyboard is also dismissed on every tick while the
                                    // countdown runs; the returned task is not awaited.
                                    _keyboardService.ForceDismissKeyboard();

                                    if (secondsLeft <= 0)
                                    {
                                        Logging.Log("Enabling cancel button", LogLevel.Debug);

                                        CancelButtonText = AppText.NotRightNow;
                                        CancelButtonEnabled = true;

                                        return false; //and exit out of the timer
                                    }

                                    secondsLeft--;

                                    return true;
                                }
                                catch (Exception ex)
                                {
                                    // On any tick error, the cancel button is unlocked at once and
                                    // the timer stops, so an error ends the countdown early with
                                    // cancel usable.
                                    Logging.Log(ex, LogLevel.Debug, false);

                                    Logging.Log("Enabling cancel button", LogLevel.Debug);

                                    CancelButtonText = AppText.NotRightNow;
                                    CancelButtonEnabled = true;

                                    return false;
                                }
                            });
                        }).RunForget();
                    }
                }

                //update the text on the button to show the product price
                //get the correct product id for appstore vs play store
                string productId = PurchasingUtils.GetPlusInAppPurchaseProductId();
                // The price lookup runs after the countdown has been started, without waiting for
                // it; an empty or null price keeps the plain PurchasePlus text.
                string priceText = await _purchasingService.GetProductPriceText(productId);
                if (!string.IsNullOrEmpty(priceText))
                {
                    PurchasePlusButtonText = AppText.PurchasePlusButtonText.FormatWith(priceText);
                }
            }
            catch (Exception exc)
            {
                Logging.LogError(exc);
            }
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsAppearing(sender, e);

                // Dismisses the keyboard now and again about 1100 ms later on the main thread. The
                // delayed call is fire-and-forget, so the appearance does not wait for it.
                await _keyboardService.ForceDismissKeyboard();
                Task.Delay(1100).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _keyboardService.ForceDismissKeyboard();
                    });
                }).RunForget();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        private async Task PurchasePlus()
        {
            try
            {
                // The tap is logged before the purchase is attempted, so it is recorded whatever
                // the purchase outcome.
                await _analyticsService.LogEvent(AnalyticsEvents.TappedPurchasePlus);

                string productId = PurchasingUtils.GetPlusInAppPurchaseProductId();
                // A false result leaves Settings, the message hub and the page untouched;
                // exceptions are logged and swallowed.
                if (await _purchasingService.PurchaseNonConsumable(productId))
                {
                    Settings.HasPurchasedPlus = true;

                    //have to do this or else pages that require updating such as CalculatorPageModel will fire faster on ReverseInit than the settings call (async)
                    _messengerHub.Publish(new PlusPurchasedMessage(this));

                    await _dialogService.ShowSuccessHUD(AppText.InAppBillingPurchasedPlusSuccessMessage);

                    // Pops with a PurchasePlusParameters carrying true for the previous page's
                    // ReverseInit, with LoadedAutomatically as the modal flag.
                    await CoreMethods.PopPageModel(new PurchasePlusParameters(true), LoadedAutomatically);
                }
            }
            catch (Exception exc)
            {
                Logging.LogError(exc);
            }
        }


    }
}
