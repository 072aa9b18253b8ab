/*
 * Lets the user edit weight, height and their units on the profile that BaseProfilePageModel
 * provides. InitAsync sets any missing unit to Metric and then copies the profile values into the
 * bound properties. After that, every text change to Weight or Height is parsed on a background
 * task and saved to the profile through ProfileRepo, and every unit picked through the two
 * commands is saved the same way. A successful parse sets _didUpdateData, which makes
 * ViewIsDisappearing report the weight category to analytics.
 */
namespace CalKj.Core.PageModels
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CalKj.Core.Attributes;
    using CalKj.Core.Extensions;
    using CalKj.Core.Helpers;
    using CalKj.Core.Models;
    using CalKj.Core.Services.Contracts;
    using CalKj.Core.Services.Contracts.Calculators;
    using CalKj.Core.Services.Contracts.Data;
    using Xamarin.Forms;

    [AnalyticsViewName(viewName: "Measurements")]
    public class MeasurementsPageModel : BaseProfilePageModel
    {
        #region Fields

        private readonly IAnalyticsService _analyticsService;
        private readonly IBodyInfoService _bodyInfoService;
        /// <summary>
        /// Only ever set to true, and only when a measurement parses, so once set it holds for
        /// every later disappearance.
        /// </summary>
        private bool _didUpdateData = false;
        /// <summary>
        /// Starts empty so that assigning a loaded value in InitAsync counts as a change and runs
        /// the save path in the setter.
        /// </summary>
        private string _weight = string.Empty;
        private string _height = string.Empty;
        private UnitOfMeasurement? _weightUoM;
        private UnitOfMeasurement? _heightUoM;
        private ICommand _weightUoMChangedCommand;
        private ICommand _heightUoMChangedCommand;

        #endregion

        #region Constructors

        public MeasurementsPageModel(
            IProfileRepository profileRepo,
            IAnalyticsService analyticsService,
            IBodyInfoService bodyInfoService) : base(profileRepo)
        {
            _analyticsService = analyticsService;
            _bodyInfoService = bodyInfoService;
        }

        #endregion

        #region Properties

        public string Weight
        {
            get => _weight;
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    this.RaisePropertyChanged();
                    // The setter returns at once while parsing and saving run on the thread pool.
                    // The lambda reads _weight when the task runs, not when the value was set.
                    Task.Run(() => MeasurementChangedAsync(_weight, MeasurementField.Weight));
                }
            }
        }

        public string Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    _height = value;
                    this.RaisePropertyChanged();
                    Task.Run(() => MeasurementChangedAsync(_height, MeasurementField.Height));
                }
            }
        }

        public UnitOfMeasurement? WeightUoM
        {
            get => _weightUoM;
            set
            {
                // Changing the unit here only updates the bound value; the profile is changed by
                // UoMChangedAsync through the command.
                if (WeightUoM == value)
                    return;

                _weightUoM = value;
                RaisePropertyChanged();
            }
        }

        public UnitOfMeasurement? HeightUoM
        {
            get => _heightUoM;
            set
            {
                if (HeightUoM == value)
                    return;

                _heightUoM = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);
                // InitDefaults runs before the units are copied out, so a profile without units
                // shows Metric rather than null.
                await InitDefaults();

                // Assigning through the setters parses each stored value back and saves it again,
                // which also sets _didUpdateData. For example, a stored 72.5 becomes "72.5" and is
                // saved again as 72.5.
                if (Profile.Weight != null) Weight = Profile.Weight.Value.ToString();
                WeightUoM = Profile?.WeightUoM;

                if (Profile.Height != null) Height = Profile.Height.Value.ToString();
                HeightUoM = Profile?.HeightUoM;
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Uses double.TryParse with the current culture. Empty or unparsable text such as "abc"
        /// clears the field to null, while "72.5" stores 72.5. The profile is saved in both cases.
        /// Exceptions are only logged, because the setters do not await this method.
        /// </summary>
        private async Task MeasurementChangedAsync(string newValue, MeasurementField field)
        {
            try
            {
                if (newValue.IsNullOrEmpty() || !(double.TryParse(newValue, out double result)))
                {
                    if (field == MeasurementField.Weight) Profile.Weight = null;
                    if (field == MeasurementField.Height) Profile.Height = null;
                }
                else
                {
                    if (field == MeasurementField.Weight) Profile.Weight = result;
                    if (field == MeasurementField.Height) Profile.Height = result;
                    _didUpdateData = true;
                }

                await ProfileRepo.InsertOrUpdate(Profile);
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Built on first access and cached in the field, so the binding gets the same command
        /// instance every time.
        /// </summary>
        public ICommand WeightUoMChanged => _weightUoMChangedCommand ?? (_weightUoMChangedCommand =
            new Command<string>(async (arg) => await UoMChangedAsync(arg, MeasurementField.Weight)));

        public ICommand HeightUoMChanged => _heightUoMChangedCommand ?? (_heightUoMChangedCommand =
            new Command<string>(async (arg) => await UoMChangedAsync(arg, MeasurementField.Height)));

        /// <summary>
        /// The argument is converted with GetEnumFromValue and stored on the profile for the given
        /// field, then saved. An exception from the conversion or the save is logged, and unit
        /// changes never set _didUpdateData.
        /// </summary>
        private async Task UoMChangedAsync(string heightUoM, MeasurementField field)
        {
            try
            {
                var uom = (UnitOfMeasurement) heightUoM.GetEnumFromValue<UnitOfMeasurement>();

                if (field == MeasurementField.Weight)
                    Profile.WeightUoM = uom;
                if (field == MeasurementField.Height)
                    Profile.HeightUoM = uom;

                await ProfileRepo.InsertOrUpdate(Profile);
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Sets a missing weight or height unit to Metric and saves at most once, and only when a
        /// unit was filled.
        /// </summary>
        private async Task InitDefaults()
        {
            var updateProfile = false;

            if (Profile.WeightUoM == null)
            {
                Profile.WeightUoM = UnitOfMeasurement.Metric;
                updateProfile = true;
            }

            if (Profile.HeightUoM == null)
            {
                Profile.HeightUoM = UnitOfMeasurement.Metric;
                updateProfile = true;
            }

            if (updateProfile)
            {
                await ProfileRepo.InsertOrUpdate(Profile);
            }
        }

        /// <summary>
        /// This is an async void handler, so this try/catch is the only place its errors are
        /// handled. Body information is computed only after a parsed measurement, and a null result
        /// skips the WeightCategory property.
        /// </summary>
        protected override async void ViewIsDisappearing(object sender, System.EventArgs e)
        {
            try
            {
                base.ViewIsDisappearing(sender, e);

                if (_didUpdateData)
                {
                    var info = await _bodyInfoService.CalculateBodyInformation(Profile);

                    if (info != null)
                    {
                        await _analyticsService.SetUserProperty(
                            propertyName: AnalyticsUserProperties.WeightCategory,
                            value: info.WeightCategory.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        #endregion

        #region Nested types

        private enum MeasurementField
        {
            Weight = 1,
            Height = 2,
            Waistline = 3,
        }

        #endregion
    }
}
