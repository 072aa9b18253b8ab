/*
 * Lets the user edit gender, weight, height, their units, date of birth and favourite exercise on
 * the current user's profile. InitAsync loads the profile from the repository and sets any missing
 * unit to Metric. It then copies the values into bound properties and subscribes to
 * "FavouriteExercise" messages. After that, each command or text change writes to the profile and
 * saves it at once. Changes to gender, measurements and birth date set _didUpdateData, which makes
 * ViewIsDisappearing send gender, weight category and age bracket to analytics.
 */
namespace CalKj.Core.PageModels
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using CalKj.Core.Attributes;
    using CalKj.Core.Extensions;
    using CalKj.Core.Helpers;
    using CalKj.Core.Models;
    using CalKj.Core.Services.Contracts;
    using CalKj.Core.Services.Contracts.Calculators;
    using CalKj.Core.Services.Contracts.Data;
    using FreshMvvm;
    using FreshMvvm.Popups;
    using Syncfusion.SfPicker.XForms;
    using Xamarin.Forms;

    [AnalyticsViewName(viewName: nameof(NewProfilePageModel))]
    public class NewProfilePageModel : BasePageModel
    {
        #region Fields

        private readonly IProfileRepository _profileRepo;
        private readonly IBodyInfoService _bodyInfoService;
        private readonly IAnalyticsService _analyticsService;
        private string _height = string.Empty;
        private string _weight = string.Empty;
        private UnitOfMeasurement? _weightUoM;
        private UnitOfMeasurement? _heightUoM;
        /// <summary>
        /// Loaded in InitAsync. Every handler below dereferences it, so if it is null their
        /// exceptions are only logged.
        /// </summary>
        private Profile _profile = default(Profile);
        private Gender? _gender;
        private string _favouriteExercise;
        /// <summary>
        /// Holds the age in whole years as text, built by DateToAge. The date itself is kept in Dob
        /// and on the profile.
        /// </summary>
        private string _dateOfBirth = string.Empty;
        private DateTime _dob;
        private DateTime _maximumDate;
        private bool _hasPlusButton;
        /// <summary>
        /// Only ever set to true: by a parsed measurement, a saved gender or a saved birth date.
        /// </summary>
        private bool _didUpdateData = false;
        private ICommand _genderSelectedCommand;
        private ICommand _weightUoMChangedCommand;
        private ICommand _heightUoMChangedCommand;
        private ICommand _exerciseSelectedCommand;
        private ICommand _dobChanged;
        private ICommand _plusButtonCommand;

        #endregion

        #region Constructors

        public NewProfilePageModel(
            IProfileRepository profileRepo,
            IAnalyticsService analyticsService,
            IBodyInfoService bodyInfoService)
        {
            _profileRepo = profileRepo;
            _analyticsService = analyticsService;
            _bodyInfoService = bodyInfoService;
        }

        #endregion

        #region Properties

        public UnitOfMeasurement? WeightUoM
        {
            get => _weightUoM;
            set
            {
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

        public string Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    _height = value;
                    this.RaisePropertyChanged();
                    // The setter returns at once while parsing and saving run on the thread pool.
                    // The lambda reads _height when the task runs.
                    Task.Run(() => MeasurementChangedAsync(_height, MeasurementField.Height));
                }
            }
        }

        public string Weight
        {
            get => _weight;
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    this.RaisePropertyChanged();
                    Task.Run(() => MeasurementChangedAsync(_weight, MeasurementField.Weight));
                }
            }
        }

        public Profile Profile
        {
            get => _profile;
            set
            {
                if (Equals(_profile, value))
                    return;

                _profile = value;
                RaisePropertyChanged();
            }
        }

        public Gender? Gender
        {
            get => _gender;
            set
            {
                if (Gender == value)
                    return;

                _gender = value;
                RaisePropertyChanged();
            }
        }

        public string FavouriteExercise
        {
            get => _favouriteExercise;
            set
            {
                if (string.Equals(_favouriteExercise, value, StringComparison.Ordinal))
                    return;

                _favouriteExercise = value;
                RaisePropertyChanged();
            }
        }

        public string DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                if (string.Equals(_dateOfBirth, value, StringComparison.Ordinal))
                    return;

                _dateOfBirth = value;
                RaisePropertyChanged();
            }
        }

        public DateTime Dob
        {
            get => _dob;
            set
            {
                if (DateTime.Equals(_dob, value))
                    return;

                _dob = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MaximumDate
        {
            get => _maximumDate;
            set
            {
                if (DateTime.Equals(_maximumDate, value))
                    return;

                _maximumDate = value;
                RaisePropertyChanged();
            }
        }

        public bool HasPlusButton
        {
            get => _hasPlusButton;
            set
            {
                if (_hasPlusButton == value)
                    return;

                _hasPlusButton = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each command is built on first access and cached in its field, so the binding gets the
        /// same instance every time.
        /// </summary>
        public ICommand GenderSelected => _genderSelectedCommand ?? (_genderSelectedCommand =
            new Command<string>(async (arg) => await GenderSelectedAsync(arg)));

        public ICommand WeightUoMChanged => _weightUoMChangedCommand ?? (_weightUoMChangedCommand =
            new Command<string>(async (arg) => await UoMChangedAsync(arg, MeasurementField.Weight)));

        public ICommand HeightUoMChanged => _heightUoMChangedCommand ?? (_heightUoMChangedCommand =
            new Command<string>(async (arg) => await UoMChangedAsync(arg, MeasurementField.Height)));

        /// <summary>
        /// A non-generic Command, so the argument is ignored.
        /// </summary>
        public ICommand ExerciseSelected => _exerciseSelectedCommand ?? (_exerciseSelectedCommand =
            new Command(async (arg) => await ExerciseSelectedAsync()));

        /// <summary>
        /// Takes the picker's raw event arguments as object, and DobChangedAsync casts them.
        /// </summary>
        public ICommand DobChanged => _dobChanged ?? (_dobChanged =
            new Command<object>(async (arg) => await DobChangedAsync(arg)));

        public ICommand PlusButton => _plusButtonCommand ?? (_plusButtonCommand =
            new Command(async (arg) => await PlusButtonAsync()));

        #endregion

        #region Methods

        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);
                // Profile must be loaded before InitDefaults and the copies below. Gender is
                // copied only here, so later selections change Profile.Gender without updating
                // this property.
                Profile = await _profileRepo.GetCurrentUserProfile();
                Gender = Profile?.Gender;
                await InitDefaults();

                // These assignments go through the setters, so each stored value is parsed back,
                // saved again and sets _didUpdateData.
                if (Profile.Weight != null) Weight = Profile.Weight.Value.ToString();
                if (Profile.Height != null) Height = Profile.Height.Value.ToString();
                WeightUoM = Profile?.WeightUoM;
                HeightUoM = Profile?.HeightUoM;

                if (Profile.DateOfBirth != null)
                {
                    DateOfBirth = DateToAge(Profile.DateOfBirth.Value);
                    Dob = Profile.DateOfBirth.Value;
                }
                else
                {
                    // With no stored birth date, the picker starts 25 years before now and
                    // DateOfBirth stays empty.
                    Dob = DateTime.Now.AddYears(-25);
                }

                FavouriteExercise = Profile?.FavouriteExerciseName;
                // Set to the current moment on each InitAsync call.
                MaximumDate = DateTime.Now;

                // The string in the message replaces FavouriteExercise only. This handler neither
                // changes nor saves the profile.
                MessagingCenter.Subscribe<object, string>(this, "FavouriteExercise", async (sender, arg) =>
                {
                    FavouriteExercise = arg;
                });
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsAppearing(sender, e);

                // The two checks are exact opposites, so HasPlusButton ends up as the inverse of
                // HasPurchasedPlus. Errors here are logged only at Debug level.
                if (!Settings.HasPurchasedPlus)
                {
                    HasPlusButton = true;
                    return;
                }

                if (Settings.HasPurchasedPlus)
                {
                    HasPlusButton = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.Log(LogLevel.Debug);
            }
        }

        /// <summary>
        /// This is an async void handler, so this try/catch is the only place its errors are
        /// handled. When data changed, it reports three things in order: gender; then the weight
        /// category if CalculateBodyInformation returns non-null; then the age bracket if a birth
        /// date exists. An exception skips the remaining properties.
        /// </summary>
        protected override async void ViewIsDisappearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsDisappearing(sender, e);

                if (_didUpdateData)
                {
                    await _analyticsService.SetUserProperty(
                        propertyName: AnalyticsUserProperties.Gender,
                        value: Profile.Gender.ToString());

                    var info = await _bodyInfoService.CalculateBodyInformation(Profile);

                    if (info != null)
                    {
                        await _analyticsService.SetUserProperty(
                            propertyName: AnalyticsUserProperties.WeightCategory,
                            value: info.WeightCategory.ToString());
                    }

                    if (Profile.DateOfBirth != null)
                    {
                        var ageBracket = Profile.DateOfBirth.Value.GetAgeBracketFromDob();
                        $"Age bracket: {ageBracket}".Log(LogLevel.Debug);

                        await _analyticsService.SetUserProperty(
                            propertyName: AnalyticsUserProperties.AgeBracket,
                            value: ageBracket);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// _didUpdateData is set only after the save completes, so a failed conversion or save
        /// leaves it unchanged.
        /// </summary>
        private async Task GenderSelectedAsync(string gender)
        {
            try
            {
                var genderEnum = (Gender) gender.GetEnumFromValue<Gender>();
                Profile.Gender = genderEnum;
                await _profileRepo.InsertOrUpdate(Profile);
                _didUpdateData = true;
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Opens FavouriteExercisePageModel as a popup with the profile as its data.
        /// FavouriteExercise is updated here only by the "FavouriteExercise" message subscribed in
        /// InitAsync.
        /// </summary>
        private async Task ExerciseSelectedAsync()
        {
            await CoreMethods.PushPopupPageModel<FavouriteExercisePageModel>(Profile, true);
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
                await _profileRepo.InsertOrUpdate(Profile);
            }
        }

        /// <summary>
        /// Updates and saves the profile only. The WeightUoM and HeightUoM properties keep their
        /// values, and unit changes never set _didUpdateData.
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

                await _profileRepo.InsertOrUpdate(Profile);
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Empty or unparsable text clears the field to null without marking data as updated, while
        /// "80" stores 80 and marks it. The profile is saved either way, and exceptions are only
        /// logged, because the setters do not await this method.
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

                await _profileRepo.InsertOrUpdate(Profile);
            }
            catch (System.Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Expects Syncfusion SelectionChangedEventArgs whose NewValue lists the day, month and
        /// year items. Any other object makes args null, so the next line throws and the exception
        /// is logged. The joined text must match dd/MM/yyyy exactly in the invariant culture, with
        /// a two-digit day and month and a four-digit year, or ParseExact throws and nothing is
        /// saved. Dob is not updated here.
        /// </summary>
        private async Task DobChangedAsync(object obj)
        {
            try
            {
                var args = obj as Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;
                var item = GetSelectedItems(args.NewValue as ICollection);
                var date = DateTime.ParseExact(item, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                DateOfBirth = DateToAge(date);
                Profile.DateOfBirth = date;
                await _profileRepo.InsertOrUpdate(Profile);
                _didUpdateData = true;
            }
                catch (Exception ex)
            {
                ex.LogError();
            }
        }

        /// <summary>
        /// Takes the difference in calendar years and subtracts one while this year's birthday is
        /// still ahead. For example, a difference of 30 with the birthday next month gives "29",
        /// and on the birthday itself it gives "30".
        /// </summary>
        private string DateToAge(DateTime dob)
        {
            var age = DateTime.Now.Year - dob.Year;
            if (DateTime.Today < dob.Date.AddYears(age))
                age--;
            return age.ToString();
        }

        /// <summary>
        /// Appends each item's text followed by "/" and then drops the last separator, so items A,
        /// B and C give "A/B/C". A null item adds only the separator. An empty collection leaves an
        /// empty string, and Remove at index -1 then throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetSelectedItems(ICollection collection)
        {
            var selectedItems = string.Empty;

            foreach (var item in collection)
            {
                selectedItems += item?.ToString();
                selectedItems += "/";
            }

            selectedItems = selectedItems.Remove(selectedItems.Length - 1);

            return selectedItems;
        }

        /// <summary>
        /// Goes to the Plus advertising page only while Plus is not purchased; otherwise the
        /// command does nothing.
        /// </summary>
        private async Task PlusButtonAsync()
        {
            if (!Settings.HasPurchasedPlus)
                await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>();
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
