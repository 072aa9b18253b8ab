/*
 * Lists, for each enabled exercise, the calculation service's result text and image for the
 * kilojoules of an earlier calculator result, sorted by exercise time in minutes. InitAsync
 * requires a MoreInfoParameters that carries a profile and an energy conversion result. It stores
 * that object and builds the list by calculating the exercises one at a time. When the purchase
 * page reports a purchase, ReverseInitAsync calls RefreshAfterPurchase, which rebuilds the list
 * from the stored parameters. Prompt visibility follows the Plus flag in Settings, and errors
 * after argument validation are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.PageModels.CellModels;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Calculator more exercises")]
    public class MoreExercisesPageModel : BasePageModel
    {
        private readonly IEnergyCalculationService _energyCalculationService;
        private readonly IExerciseCalculationService _exerciseCalculationService;
        private readonly IProfileRepository _profileRepo;
        private readonly IExerciseRepository _exerciseRepo;
        private ObservableCollection<ExerciseCellModel> _exercises;
        private string _inputResultText;
        private string _purchasePlusPromptText;
        private bool _showPurchasePlus;
        private ICommand _purchasePlusCommand;
        /// <summary>
        /// Set in InitAsync so RefreshAfterPurchase can recalculate with the same profile and
        /// kilojoules; it stays null if the argument checks in InitAsync throw.
        /// </summary>
        private MoreInfoParameters _moreInfoParameters;

        public MoreExercisesPageModel(IEnergyCalculationService energyCalculationService,
            IExerciseCalculationService exerciseCalculationService, IProfileRepository profileRepo, IExerciseRepository exerciseRepo)
        {
            _energyCalculationService = energyCalculationService;
            _exerciseCalculationService = exerciseCalculationService;
            _profileRepo = profileRepo;
            _exerciseRepo = exerciseRepo;
        }

        public ObservableCollection<ExerciseCellModel> Exercises
        {
            get => _exercises;

            // object.Equals compares the collection references here, so assigning a new collection
            // always raises the notice, even when its contents are the same.
            set { if (Equals(Exercises, value)) return; _exercises = value; RaisePropertyChanged(); }
        }

        public string InputResultText
        {
            get => _inputResultText;

            set { if (string.Equals(_inputResultText, value, StringComparison.Ordinal)) return; _inputResultText = value; RaisePropertyChanged(); }
        }

        public string PurchasePlusPromptText
        {
            get => _purchasePlusPromptText;
            set { if (string.Equals(_purchasePlusPromptText, value, StringComparison.Ordinal)) return; _purchasePlusPromptText = value; RaisePropertyChanged(); }
        }

        public bool ShowPurchasePlus
        {
            get => _showPurchasePlus;
            set { if (_showPurchasePlus == value) return; _showPurchasePlus = value; RaisePropertyChanged(); }
        }

        public ICommand PurchasePlusCommand => _purchasePlusCommand ?? (_purchasePlusCommand = new Command(async () =>
        {
            await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true);
        }));

        /// <summary>
        /// The argument checks sit outside the try block, so a null or wrongly typed initData, or
        /// one missing its profile or conversion result, throws to the caller instead of being
        /// logged.
        /// </summary>
        public override async Task InitAsync(object initData)
        {
            if (initData == null)
            {
                throw new ArgumentNullException(nameof(initData));
            }

            if (!(initData is MoreInfoParameters))
            {
                throw new ArgumentException($"Expected {nameof(initData)} to be of type {typeof(MoreInfoParameters)}");
            }

            var parameters = initData as MoreInfoParameters;

            if (parameters.Profile == null)
            {
                throw new ArgumentNullException(nameof(parameters.Profile));
            }

            if (parameters.EnergyConversionResult == null)
            {
                throw new ArgumentNullException(nameof(parameters.EnergyConversionResult));
            }

            _moreInfoParameters = parameters;

            try
            {
                await base.InitAsync(initData);

                InputResultText = parameters.EnergyConversionResult.ResultText;

                ShowPurchasePlus = !Settings.HasPurchasedPlus;

                // ShowPurchasePlus was just set from the Plus flag, so the prompt text is assigned
                // only when Plus has not been purchased; otherwise it keeps its previous value.
                if (ShowPurchasePlus)
                {
                    PurchasePlusPromptText = AppText.PurchasePlusMoreExercisesPrompt;
                }

                var enabledCalculatorExercises = await _exerciseRepo.GetEnabledExercises();
                var exerciseModels = new List<ExerciseCellModel>();

                // Each exercise is calculated in turn, and each call is awaited before the next
                // one starts; all calls use the same profile and kilojoule amount.
                foreach (var exercise in enabledCalculatorExercises)
                {
                    var calculatedExercise = await _exerciseCalculationService.CalculateExercise(parameters.Profile,
                        parameters.EnergyConversionResult.KiloJoules, exercise);

                    exerciseModels.Add(new ExerciseCellModel
                    {
                        ExerciseTimeInMinutes = exercise.TimeExercisingInMinutes,
                        Text = calculatedExercise.ResultText,
                        Image = ImageSource.FromFile(calculatedExercise.Image)
                    });
                }

                // The list is sorted ascending by minutes once all results are collected, so
                // exercises of 45, 10 and 30 minutes appear as 10, 30 and 45.
                Exercises = new ObservableCollection<ExerciseCellModel>(
                    exerciseModels.OrderBy(x => x.ExerciseTimeInMinutes).ToList());
            }
            catch (Exception ex)
            {
                // A failure in any single exercise calculation drops the whole list update,
                // because Exercises is assigned only after the loop finishes.
                Logging.LogError(ex);
            }
        }

        public override async Task ReverseInitAsync(object returnedData)
        {
            try
            {
                await base.ReverseInitAsync(returnedData);

                // Rebuilds the list only when the returned data is a PurchasePlusParameters with
                // PurchasedPlus set.
                if (returnedData != null && returnedData is PurchasePlusParameters &&
                    (returnedData as PurchasePlusParameters).PurchasedPlus)
                    await RefreshAfterPurchase();
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        /// <summary>
        /// Recomputes the list from the parameters stored during InitAsync; only the prompt's
        /// visibility is updated here, not its text.
        /// </summary>
        private async Task RefreshAfterPurchase()
        {
            ShowPurchasePlus = !Settings.HasPurchasedPlus;

            var enabledCalculatorExercises = await _exerciseRepo.GetEnabledExercises();

            // Clears the bound collection in place, so the list shows empty while the new results
            // are calculated, before a new collection replaces it below.
            Exercises.Clear();

            var exerciseModels = new List<ExerciseCellModel>();

            foreach (var exercise in enabledCalculatorExercises)
            {
                var calculatedExercise = await _exerciseCalculationService.CalculateExercise(_moreInfoParameters.Profile,
                    _moreInfoParameters.EnergyConversionResult.KiloJoules, exercise);

                exerciseModels.Add(new ExerciseCellModel
                {
                    ExerciseTimeInMinutes = calculatedExercise.TimeExercisingInMinutes,
                    Text = calculatedExercise.ResultText,
                    Image = calculatedExercise.Image
                });
            }

            // Assigns a new collection, sorted by minutes in the same way as in InitAsync.
            Exercises = new ObservableCollection<ExerciseCellModel>(
                exerciseModels.OrderBy(x => x.ExerciseTimeInMinutes).ToList());
        }
    }
}
