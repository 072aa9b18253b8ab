/*
 * Page model for a detail screen that describes one energy conversion result in several ways: as a
 * food comparison, a share of daily intake, an equivalent body weight and an exercise. InitAsync
 * checks the navigation parameters, stores the profile and result in fields, looks up the
 * favourite exercise by name if the profile has one, then fills the bound properties. The
 * daily-share and weight figures are replaced by "??" placeholders while Settings.HasPurchasedPlus
 * is false. The two commands push further pages, one of them reusing the stored profile and
 * result. ReverseInitAsync replays InitAsync with the saved parameters when a returning page
 * reports a purchase, so the values are worked out again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Calculator more info")]
    public class MoreInfoPageModel : BasePageModel
    {
        /// <summary>
        /// Services and repositories come in through the constructor and are never reassigned.
        /// </summary>
        private readonly IEnergyCalculationService _energyCalculationService;
        private readonly IExerciseCalculationService _exerciseCalculationService;
        private readonly IProfileRepository _profileRepo;
        private readonly IExerciseRepository _exerciseRepo;
        private readonly IEnergyToWeightService _energyToWeightService;


        /// <summary>
        /// Backing fields for the bound properties below; each setter writes its field and raises a
        /// change notice.
        /// </summary>
        private string _inputResultText;
        private string _dailyResultText;
        private string _weightResultText;
        private double _dailyIntakePercentage;
        private string _foodIcon;
        private string _foodText;
        private string _foodDescriptionText;
        private string _exerciseIcon;
        private string _exerciseText;
        private string _exerciseDescriptionText;
        private string _purchasePlusPromptText;

        private bool _showPurchasePlus;

        private bool _isTapForMoreExerciseVisible;

        /// <summary>
        /// Set by InitAsync and read later by the ShowMoreExercises command; they stay null until
        /// InitAsync has run.
        /// </summary>
        private Profile _profile;
        private ExerciseItem _favouriteExercise;
        private EnergyConversionResult _energyConversionResult;

        private ICommand _showMoreExercises;
        private ICommand _purchasePlusCommand;
        /// <summary>
        /// Kept so that ReverseInitAsync can rerun InitAsync with the same input.
        /// </summary>
        private MoreInfoParameters _moreInfoParameters;

        public MoreInfoPageModel(IEnergyCalculationService energyCalculationService,
            IExerciseCalculationService exerciseCalculationService, IProfileRepository profileRepo,
            IExerciseRepository exerciseRepo, IEnergyToWeightService energyToWeightService)
        {
            _energyCalculationService = energyCalculationService;
            _exerciseCalculationService = exerciseCalculationService;
            _profileRepo = profileRepo;
            _exerciseRepo = exerciseRepo;
            _energyToWeightService = energyToWeightService;
        }

        /// <summary>
        /// Like the other setters, this returns early when the value is unchanged, so bindings are
        /// not told of a change that did not happen; string.Equals compares by value and treats two
        /// nulls as equal.
        /// </summary>
        public string InputResultText
        {
            get => _inputResultText;
            set
            {
                if (string.Equals(_inputResultText, value))
                    return;

                _inputResultText = value;
                RaisePropertyChanged();
            }
        }

        public string DailyResultText
        {
            get => _dailyResultText;
            set
            {
                if (string.Equals(_dailyResultText, value))
                    return;

                _dailyResultText = value;
                RaisePropertyChanged();
            }
        }

        public string WeightResultText
        {
            get => _weightResultText;
            set
            {
                if (string.Equals(_weightResultText, value))
                    return;

                _weightResultText = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Exact double comparison; in the Plus branch the value is always rounded to a whole
        /// number first.
        /// </summary>
        public double DailyIntakePercentage
        {
            get => _dailyIntakePercentage;
            set
            {
                if (_dailyIntakePercentage == value)
                    return;

                _dailyIntakePercentage = value;
                RaisePropertyChanged();
            }
        }

        public string FoodIcon
        {
            get => _foodIcon;
            set
            {
                if (string.Equals(_foodIcon, value))
                    return;

                _foodIcon = value;
                RaisePropertyChanged();
            }
        }

        public string FoodText
        {
            get => _foodText;
            set
            {
                if (string.Equals(_foodText, value))
                    return;

                _foodText = value;
                RaisePropertyChanged();
            }
        }

        public string FoodDescriptionText
        {
            get => _foodDescriptionText;
            set
            {
                if (string.Equals(_foodDescriptionText, value))
                    return;

                _foodDescriptionText = value;
                RaisePropertyChanged();
            }
        }

        public string ExerciseIcon
        {
            get => _exerciseIcon;
            set
            {
                if (string.Equals(_exerciseIcon, value))
                    return;

                _exerciseIcon = value;
                RaisePropertyChanged();
            }
        }

        public string ExerciseText
        {
            get => _exerciseText;
            set
            {
                if (string.Equals(_exerciseText, value))
                    return;

                _exerciseText = value;
                RaisePropertyChanged();
            }
        }

        public string ExerciseDescriptionText
        {
            get => _exerciseDescriptionText;
            set
            {
                if (string.Equals(_exerciseDescriptionText, value))
                    return;

                _exerciseDescriptionText = value;
                RaisePropertyChanged();
            }
        }

        public string PurchasePlusPromptText
        {
            get => _purchasePlusPromptText;
            set
            {
                // The == operator on strings compares by value, the same as string.Equals in the
                // other setters.
                if (_purchasePlusPromptText == value)
                    return;

                _purchasePlusPromptText = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowPurchasePlus
        {
            get => _showPurchasePlus;
            set
            {
                if (_showPurchasePlus == value)
                    return;

                _showPurchasePlus = value;
                RaisePropertyChanged();
            }
        }

        public bool IsTapForMoreExerciseVisible
        {
            get => _isTapForMoreExerciseVisible;
            set
            {
                if (_isTapForMoreExerciseVisible == value)
                    return;

                _isTapForMoreExerciseVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The command is created on first access and cached through ??, so every read returns the
        /// same instance; it sends a new parameters object built from the current profile and
        /// result.
        /// </summary>
        public ICommand ShowMoreExercises => _showMoreExercises ??
                                            (_showMoreExercises = new Command(async () =>
                                            {
                                                await CoreMethods.PushPageModel<MoreExercisesPageModel>(
                                                    new MoreInfoParameters(_profile, _energyConversionResult));
                                            }));


        /// <summary>
        /// Pushes the purchase page with true as its init data; the purchase outcome returns
        /// through ReverseInitAsync.
        /// </summary>
        public ICommand PurchasePlusCommand => _purchasePlusCommand ??
                                               (_purchasePlusCommand = new Command(async arg =>
                                               {
                                                   await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(
                                               true);
                                               }));

        public override async Task InitAsync(object initData)
        {
            // These checks run before the try block, so bad arguments reach the caller, while
            // failures after this point are only logged.
            if (initData == null)
                throw new ArgumentNullException(nameof(initData));

            if (!(initData is MoreInfoParameters))
                throw new ArgumentException(
                $"Expected {nameof(initData)} to be of type {typeof(MoreInfoParameters)}");


            // The type check above means this cast cannot yield null.
            var parameters = initData as MoreInfoParameters;

            if (parameters.Profile == null)
            {
                throw new ArgumentNullException(nameof(parameters.Profile));
            }

            if (parameters.EnergyConversionResult == null)
            {
                throw new ArgumentNullException(nameof(parameters.EnergyConversionResult));
            }


            // Stored before the try block so that a later replay from ReverseInitAsync still has
            // the parameters even if a step below throws.
            _moreInfoParameters = parameters;

            try
            {
                await base.InitAsync(initData);

                _energyConversionResult = parameters.EnergyConversionResult;


                _profile = parameters.Profile;

                // If _profile were null, the ?. chain gives null and ?? turns it into false;
                // because Profile was checked above, in practice the lookup depends only on the
                // favourite exercise name.
                if (!_profile?.FavouriteExerciseName.IsNullOrEmpty() ?? false)
                {
                    _favouriteExercise = await _exerciseRepo.GetByName(_profile.FavouriteExerciseName);
                }

                // calculate energy result
                InputResultText = parameters.EnergyConversionResult.ResultText;
                // Without a food comparison, FoodIcon and FoodText are not touched, so on a replay
                // they keep whatever they held before.
                IsTapForMoreExerciseVisible = _energyConversionResult.HasFoodComparisonResult;
                if (_energyConversionResult.HasFoodComparisonResult)
                {
                    FoodIcon = _energyConversionResult.ComparisonFoodResult.Image;
                    FoodText = _energyConversionResult.ComparisonFoodResult.LocalisedDescription;
                }

                // PurchasePlusPromptText is only assigned when the prompt is shown; otherwise it
                // keeps its earlier value.
                ShowPurchasePlus = !Settings.HasPurchasedPlus;
                if (ShowPurchasePlus)
                {
                    PurchasePlusPromptText = AppText.PurchasePlusMoreInfoPrompt;
                }

                if (!Settings.HasPurchasedPlus)
                {
                    // Placeholders stand in for the figures until Plus is purchased; the weight
                    // template still gets a value, just not a number.
                    DailyResultText = "?? %";
                    WeightResultText = AppText.WeightGramsDisplay.FormatWith("??");
                }
                else
                {
                    // Divides the energy by 8700 kJ as the daily reference and scales it to a
                    // percentage. For example, a KiloJoules of 2175.0 gives 0.25, then 25, shown
                    // as "25%". Math.Round with no mode rounds halves to even, so 12.5 becomes 12.
                    DailyIntakePercentage = Math.Round(_energyConversionResult.KiloJoules / 8700 * 100, 0);
                    DailyResultText = $"{DailyIntakePercentage}%";

                    // The service's gram figure is rounded to whole grams before it goes into the
                    // display template.
                    var weightInGrams = _energyToWeightService.CalculateGrams(_energyConversionResult.KiloJoules);
                    WeightResultText = AppText.WeightGramsDisplay.FormatWith(Math.Round(weightInGrams, 0));
                }

                // The error icon and text appear only for Plus users whose profile fails IsValid
                // while the result is positive. In every other case the exercise service
                // calculates a result, and _favouriteExercise may still be null if no name was set
                // or none was found.
                if (Settings.HasPurchasedPlus && !_profile.IsValid() && _energyConversionResult.Result > 0)
                {
                    ExerciseIcon = Helpers.Constants.DefaultCantCalculateExerciseIcon;
                    ExerciseText = AppText.ResultTextToExerciseError;
                }
                else
                {
                    var resultExercise = await _exerciseCalculationService.CalculateExercise(
                                             _profile,
                                             _energyConversionResult.KiloJoules,
                                             _favouriteExercise);

                    ExerciseIcon = resultExercise.Image;
                    ExerciseText = resultExercise.ResultText;
                }
            }
            catch (Exception ex)
            {
                // Any failure after validation is logged and swallowed, so properties set before
                // the failure keep their new values and the page stays open.
                Logging.LogError(ex);
            }
        }

        /// <summary>
        /// Runs when a page pushed from here returns data; errors are logged rather than thrown, as
        /// in InitAsync.
        /// </summary>
        public override async Task ReverseInitAsync(object returnedData)
        {
            try
            {
                await base.ReverseInitAsync(returnedData);

                // Only a PurchasePlusParameters with PurchasedPlus set triggers a replay.
                // InitAsync then reads Settings.HasPurchasedPlus again, which decides whether the
                // real figures replace the placeholders. The replay also calls base.InitAsync a
                // second time.
                if (returnedData != null && returnedData is PurchasePlusParameters && (returnedData as PurchasePlusParameters).PurchasedPlus)
                {
                    await InitAsync(_moreInfoParameters);
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }

        }


    }
}
