/*
 * Drives an energy conversion screen: the user's text in InputValue and the chosen
 * ConversionDirection go to the energy calculation service, and its result fills the food
 * comparison properties and is then passed, with the profile and favourite exercise, to the
 * exercise calculation service. Recalculate runs from the InputValue and ConversionDirection
 * setters, after InitAsync's background load, when a returned purchase reports Plus bought, and on
 * a PlusPurchasedMessage. _profile, _favouriteExercise and _energyConversionResult are shared
 * between Recalculate and the more-info commands. When Plus is not bought, ad text rotates every
 * 15 seconds and a modal purchase page is pushed on some page appearances; when no ad page is
 * pushed, a rate-app check runs instead.
 */
using System;
using TinyMessenger;
using System.Threading.Tasks;
using FreshMvvm;
using System.Windows.Input;
using Xamarin.Forms;
using CalKj.Core.Models.Messages;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Models;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using CalKj.Core.Attributes;
using CalKj.Core.Helpers;
using CalKj.Core.Services.Contracts;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Calculator")]
    public class CalculatorPageModel : BasePageModel
    {
        readonly IEnergyCalculationService _energyCalculationService;
        readonly IExerciseCalculationService _exerciseCalculationService;
        readonly IProfileRepository _profileRepo;
        readonly IExerciseRepository _exerciseRepo;
        readonly ITinyMessengerHub _messengerHub;
        readonly IKeyboardService _keyboardService;

        /// <summary>
        /// Tokens returned by the hub; the purchase token is read inside its own handler so that
        /// handler can unsubscribe itself.
        /// </summary>
        TinyMessageSubscriptionToken _purchasedPlusMessageToken;
        TinyMessageSubscriptionToken _updateConversionDirectionMessageToken;

        public CalculatorPageModel(IEnergyCalculationService energyCalculationService,
            IExerciseCalculationService exerciseCalculationService,
            IProfileRepository profileRepo,
            IExerciseRepository exerciseRepo,
            ITinyMessengerHub messengerHub,
            IKeyboardService keyboardService)
        {
            _energyCalculationService = energyCalculationService;
            _exerciseCalculationService = exerciseCalculationService;
            _profileRepo = profileRepo;
            _exerciseRepo = exerciseRepo;
            _messengerHub = messengerHub;
            _keyboardService = keyboardService;

            // Both the purchase subscription and AdTextOptions are set up only when Plus is not
            // bought at construction, so for a Plus user AdTextOptions stays null; it is read only
            // through RotatePlusAds, which InitAsync calls under the same setting check.
            if (!Helpers.Settings.HasPurchasedPlus)
            {
                // Recalculates so the Plus-only profile check in Recalculate takes effect at once,
                // then unsubscribes so the handler runs for the first message only.
                _purchasedPlusMessageToken = _messengerHub.Subscribe<PlusPurchasedMessage>(async message =>
                {
                    await Recalculate();
                    _messengerHub.Unsubscribe<PlusPurchasedMessage>(_purchasedPlusMessageToken);
                });

                AdTextOptions = new[]
                {
                    AppText.RotatingPlusAd01,
                    AppText.RotatingPlusAd02,
                    AppText.RotatingPlusAd03,
                    AppText.RotatingPlusAd04,
                    AppText.RotatingPlusAd05,
                    AppText.RotatingPlusAd06,
                    AppText.RotatingPlusAd07,
                    AppText.RotatingPlusAd08,
                    AppText.RotatingPlusAd09,
                    AppText.RotatingPlusAd10
                };
            }

            // Messages may be published from any thread, so the property is set on the main
            // thread; its setter then raises the change and starts a recalculation.
            _updateConversionDirectionMessageToken = _messengerHub.Subscribe<ConversionDirectionUpdateMessage>(message =>
            {
                Device.BeginInvokeOnMainThread(()=>
                {
                    ConversionDirection = message.Direction;
                });
            });
        }

        string _resultText;
        public string ResultText
        {
            get { return _resultText; }
            set
            {
                // Every bindable setter here returns early on an equal value so bindings get no
                // redundant PropertyChanged; static string.Equals compares null and null as equal
                // without throwing.
                if (string.Equals(_resultText, value))
                {
                    return;
                }
                _resultText = value;
                RaisePropertyChanged();
            }
        }


        string _foodIcon;
        public string FoodIcon
        {
            get { return _foodIcon; }
            set
            {
                if (string.Equals(_foodIcon, value))
                {
                    return;
                }
                _foodIcon = value;
                RaisePropertyChanged();
            }
        }

        string _foodText;
        public string FoodText
        {
            get { return _foodText; }
            set
            {
                if (string.Equals(_foodText, value))
                {
                    return;
                }
                _foodText = value;
                RaisePropertyChanged();
            }
        }

        string _foodDescriptionText;
        public string FoodDescriptionText
        {
            get { return _foodDescriptionText; }
            set
            {
                if (string.Equals(_foodDescriptionText, value))
                {
                    return;
                }
                _foodDescriptionText = value;
                RaisePropertyChanged();
            }
        }


        bool _tapForMoreVisible;
        public bool IsTapForMoreVisible
        {
            get { return _tapForMoreVisible; }
            set
            {
                if (_tapForMoreVisible == value)
                {
                    return;
                }
                _tapForMoreVisible = value;
                RaisePropertyChanged();
            }
        }

        string _exerciseIcon;
        public string ExerciseIcon
        {
            get { return _exerciseIcon; }
            set
            {
                if (string.Equals(_exerciseIcon, value))
                {
                    return;
                }
                _exerciseIcon = value;
                RaisePropertyChanged();
            }
        }

        string _exerciseText;
        public string ExerciseText
        {
            get { return _exerciseText; }
            set
            {
                if (string.Equals(_exerciseText, value))
                {
                    return;
                }
                _exerciseText = value;
                RaisePropertyChanged();
            }
        }

        string _exerciseDescriptionText;
        public string ExerciseDescriptionText
        {
            get { return _exerciseDescriptionText; }
            set
            {
                if (string.Equals(_exerciseDescriptionText, value))
                {
                    return;
                }
                _exerciseDescriptionText = value;
                RaisePropertyChanged();
            }
        }


        bool _tapForMoreExerciseVisible;
        public bool IsTapForMoreExerciseVisible
        {
            get { return _tapForMoreExerciseVisible; }
            set
            {
                if (_tapForMoreExerciseVisible == value)
                {
                    return;
                }
                _tapForMoreExerciseVisible = value;
                RaisePropertyChanged();
            }
        }

        bool _willPromptPurchasePlusAd;
        public bool WillPromptPurchasePlusAd
        {
            get { return _willPromptPurchasePlusAd; }
            set
            {
                if (_willPromptPurchasePlusAd == value)
                {
                    return;
                }
                _willPromptPurchasePlusAd = value;
                RaisePropertyChanged();
            }
        }

        bool _showBannerAds;
        public bool ShowBannerAds
        {
            get { return _showBannerAds; }
            set
            {
                if (_showBannerAds == value)
                {
                    return;
                }
                _showBannerAds = value;
                RaisePropertyChanged();
            }
        }

        string _plusAdText;
        public string PlusAdText
        {
            get { return _plusAdText; }
            set
            {
                if (string.Equals(_plusAdText, value))
                {
                    return;
                }
                _plusAdText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// _profile stays null until InitAsync's background load finishes, or if no profile is
        /// found; _favouriteExercise is set only when the profile names one;
        /// _energyConversionResult keeps the last successful conversion for the more-info pages.
        /// </summary>
        Profile _profile;
        ExerciseItem _favouriteExercise;
        EnergyConversionResult _energyConversionResult;

        string _inputValue;
        public string InputValue
        {
            get => _inputValue;
            set
            {
                if (string.Equals(_inputValue, value))
                {
                    return;
                }
                _inputValue = value;
                RaisePropertyChanged(nameof(InputValue));
                // Recalculate is started on a thread-pool task and not awaited, so the setter
                // returns at once and the result properties are set from that background task.
                Task.Run(async () => await Recalculate());
            }
        }

        ConversionDirection _conversionDirection;
        public ConversionDirection ConversionDirection
        {
            get => _conversionDirection;
            set
            {
                if (_conversionDirection == value)
                {
                    return;
                }
                _conversionDirection = value;
                RaisePropertyChanged(nameof(ConversionDirection));
                Task.Run(async () => await Recalculate());
            }
        }

        ICommand _conversionDirectionChangedCommand;
        public ICommand ConversionDirectionChanged
        {
            // Created once on first read; the string argument from the view is turned into the
            // enum value and assigned, so the setter also triggers a recalculation.
            get => _conversionDirectionChangedCommand ?? (_conversionDirectionChangedCommand = new Command<string>(arg =>
            {
                ConversionDirection = (ConversionDirection)arg.GetEnumFromValue<ConversionDirection>();
            }));
        }

        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);

                // The direction from navigation is applied first; if no input has been entered
                // yet, the recalculation it starts only clears the result.
                if (initData is CalculatorParameters parameters)
                {
                    ConversionDirection = parameters.ConversionDirection;
                }

                // The load is not awaited by InitAsync, so the page shows before the profile
                // exists and a recalculation in the meantime passes a null _profile and favourite
                // exercise to the exercise service.
                Task.Run(async () =>
                {
                    using (new PerfTimerLogger("Load profile and exercise on calculator")) {
                        _profile = await _profileRepo.GetCurrentUserProfile();

                        if (_profile != null && !_profile.FavouriteExerciseName.IsNullOrEmpty())
                        {
                            _favouriteExercise = await _exerciseRepo.GetByName(_profile.FavouriteExerciseName);
                        }
                    }

                    // A value typed while they loaded is calculated again with them.
                    await Recalculate();

                    // Ensure favourite exercise is loaded before proceeding.  We want
                    // it loaded for later use.  Place a artificial 4 second delay here just
                    // when the app first loads up.
                    await Task.Delay(4000).ContinueWith(t =>
                    {
                    });
                }).RunForget();

                // Ad rotation starts only for users without Plus, matching the constructor branch
                // that fills AdTextOptions.
                if (!Settings.HasPurchasedPlus)
                {
                    RotatePlusAds();
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }
        }

        public async override Task ReverseInitAsync(object returnedData)
        {
            try
            {
                await base.ReverseInitAsync(returnedData);

                // Only a PurchasePlusParameters result with PurchasedPlus true hides the banners
                // and recalculates, so Plus-only behaviour applies to the value already on screen.
                if (returnedData != null && returnedData is PurchasePlusParameters &&
                    ((PurchasePlusParameters)returnedData).PurchasedPlus)
                {
                    ShowBannerAds = false;
                    await Recalculate();
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// This override is async void, so exceptions cannot reach a caller; they are caught and
        /// logged here instead.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsAppearing(sender, e);

                // Banners show only when Plus is not bought and ads are enabled in settings.
                ShowBannerAds = !Settings.HasPurchasedPlus && Settings.AdsEnabled;

                var displayedAds = await DisplayAdsIfConditionsMet();

                // The rate dialog is checked only when no purchase ad page was pushed on this
                // appearance, so the two are never pushed together.
                if (!displayedAds)
                {
                    await FreshIOC.Container.Resolve<IRateAppService>().CheckAndDisplayRateDialog();
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }
        }

        /// <summary>
        /// Has three outcomes: empty input clears the result and hides both tap-for-more links;
        /// unparseable or non-positive input shows InvalidValue; otherwise it converts, fills the
        /// food comparison and then the exercise comparison.
        /// </summary>
        async Task Recalculate()
        {
            if (InputValue.IsNullOrEmpty())
            {
                IsTapForMoreVisible = false;
                IsTapForMoreExerciseVisible = false;
                ResultText = string.Empty;
                return;
            }

            // double.TryParse uses the current culture; for example "abc", "-5" and "0" all end
            // here, since zero fails the greater-than-zero test.
            if (!double.TryParse(InputValue, out double input) || input <= 0.00)
            {
                IsTapForMoreVisible = false;
                IsTapForMoreExerciseVisible = false;
                ResultText = AppText.InvalidValue;
                return;
            }

            // Perform conversion
            var conversionResult = await _energyCalculationService.Calculate(input, ConversionDirection);

            // Stored so ShowMoreInfo and ShowMoreExercises can pass the latest conversion to the
            // next page.
            _energyConversionResult = conversionResult;

            ResultText = conversionResult.ResultText;

            // In the no-match branch FoodDescriptionText is not assigned, so it keeps whatever
            // value it held before.
            if (conversionResult.HasFoodComparisonResult)
            {
                FoodIcon = conversionResult.ComparisonFoodResult.Image;
                FoodText = conversionResult.ComparisonFoodResult.LocalisedDescription;
                FoodDescriptionText = AppText.TapForMore;
            }
            else
            {
                FoodIcon = Helpers.Constants.DefaultNoMatchingFoodIcon;
                FoodText = AppText.TapForMoreInformation;
            }

            // Both links show only for a positive result; the exercise link may still be changed
            // below.
            IsTapForMoreVisible = conversionResult.Result > 0;
            IsTapForMoreExerciseVisible = conversionResult.Result > 0;


            // For a Plus user whose profile fails IsValid, an error icon and text replace the
            // exercise calculation and the link is forced visible; users without Plus skip this
            // check and go to the exercise service.
            if (Settings.HasPurchasedPlus && !_profile.IsValid() && conversionResult.Result > 0)
            {
                ExerciseIcon = Helpers.Constants.DefaultCantCalculateExerciseIcon;
                ExerciseText = AppText.ResultTextToExerciseError;

                IsTapForMoreExerciseVisible = true;
                return;
            }

            // Get Exercise Data
            var exerciseResult = await _exerciseCalculationService.CalculateExercise(_profile, conversionResult.KiloJoules, _favouriteExercise);

            ExerciseIcon = exerciseResult.Image;
            ExerciseText = exerciseResult.ResultText;
            ExerciseDescriptionText = AppText.TapForMore;

            // Replaces the visibility set above: the exercise link follows whether the exercise
            // result is blank rather than the conversion result.
            IsTapForMoreExerciseVisible = !exerciseResult.IsBlank;
        }

        ICommand _showMoreInfo;
        public ICommand ShowMoreInfo
        {
            get => _showMoreInfo ?? (_showMoreInfo = new Command(async () =>
            {
                // Both pages get the current _profile and the last stored conversion, which is
                // still null if no valid value has been calculated yet.
                await CoreMethods.PushPageModel<MoreInfoPageModel>(new MoreInfoParameters(_profile, _energyConversionResult));
            }));
        }

        ICommand _showMoreExercises;
        public ICommand ShowMoreExercises
        {
            get => _showMoreExercises ?? (_showMoreExercises = new Command(async () =>
            {
                await CoreMethods.PushPageModel<MoreExercisesPageModel>(new MoreInfoParameters(_profile, _energyConversionResult));
            }));
        }

        ICommand _purchasePlusCommand;
        public ICommand PurchasePlusCommand
        {
            get => _purchasePlusCommand ?? (_purchasePlusCommand = new Command(async arg =>
            {
                // Pushed with true and not modal, unlike the ad path in DisplayAdsIfConditionsMet,
                // which passes ShowPurchasePlusAdParameters modally.
                await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true);
            }));
        }

        async Task<bool> DisplayAdsIfConditionsMet()
        {
            // The count rises on every appearance, including for Plus users, because it is
            // incremented before the Plus check.
            Settings.CalculatorDisplayCount += 1;
            var currentDisplayCount = Settings.CalculatorDisplayCount;

            if (Settings.HasPurchasedPlus)
            {
                return false;
            }

            Logging.Log($"Display Count: {Settings.CalculatorDisplayCount}", LogLevel.Debug);

            // Ads appear on every Nth appearance: with a frequency of 5, the fifth, tenth and
            // fifteenth appearances push the purchase page and the others return false.
            if ((currentDisplayCount % Settings.CalculatorLoadDisplayAdFrequency) == 0)
            {
                WillPromptPurchasePlusAd = true;

                // Ensure keyboard is dismissed, otherwise ad will not display correctly on iOS
                await _keyboardService.ForceDismissKeyboard();

                // Returning true after the push tells ViewIsAppearing to skip the rate dialog on
                // this appearance.
                await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(new ShowPurchasePlusAdParameters(true), modal: true);

                return true;
            }

            return false;
        }

        void RotatePlusAds()
        {
            // Sets text immediately so the ad isn't empty while waiting for the first 15-second
            // tick.
            PlusAdText = GetRandomPlusAdText();

            Task.Run(() =>
            {
                // Device.StartTimer repeats while the callback returns true; once Plus is bought
                // it returns false and stops, after one last change of the text on that tick.
                Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                {
                    PlusAdText = GetRandomPlusAdText();
                    if (Settings.HasPurchasedPlus)
                    {
                        Logging.Log("Stopping plus ads rotation", LogLevel.Debug);
                        return false;
                    }
                    return true;
                });
            }).RunForget();
        }

        readonly string[] AdTextOptions;
        readonly Random _rnd = new Random();
        /// <summary>
        /// Returns a random ad text different from the one shown; if picking throws, the exception
        /// is logged and the first ad text is returned.
        /// </summary>
        string GetRandomPlusAdText()
        {
            string text = AppText.RotatingPlusAd01;

            try
            {
                // Generate new random option
                int count = _rnd.Next(0, AdTextOptions.Length);

                text = AdTextOptions[count];
                // A repeat triggers a fresh random pick by recursion; with ten options each pick
                // repeats the shown text with a one in ten chance, so recursion stays shallow in
                // practice.
                if (PlusAdText == text)
                {
                    // Generate again if this plus text is already displayed
                    text = GetRandomPlusAdText();
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex);
            }

            return text;
        }
    }
}
