/*
 * Page model for a popup list where the user picks a favourite exercise. InitAsync requires a
 * Profile as navigation data, builds one ImageCellModel per enabled exercise with the exercise
 * name as CommandParameter, and preselects the profile's current favourite. Setting SelectedItem
 * starts ExerciseSelected without awaiting it. That method saves the new name to the profile,
 * broadcasts it through MessagingCenter and closes the popup. When the page disappears after a
 * save, the favourite is sent to analytics.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.PageModels.CellModels;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using FreshMvvm;
using FreshMvvm.Popups;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Favourite exercise")]
    public class FavouriteExercisePageModel : BaseListViewPageModel
    {
        #region Private members

        private readonly IProfileRepository _profileRepo;
        private readonly IExerciseRepository _exerciseRepo;
        private readonly IAnalyticsService _analyticsService;

        private string _favouriteExercise;
        private bool _didUpdateData;

        /// <summary>
        /// Taken from the navigation data; this class does not derive from BaseProfilePageModel, so
        /// it holds its own reference to the profile.
        /// </summary>
        private Models.Profile _profile;
        private ImageCellModel _selectedItem;

        #endregion

        #region Constructor

        public FavouriteExercisePageModel(
            IProfileRepository profileRepo, 
            IExerciseRepository exerciseRepo,
            IAnalyticsService analyticsService)
        {
            _profileRepo = profileRepo;
            _exerciseRepo = exerciseRepo;
            _analyticsService = analyticsService;
        }

        #endregion

        #region Properties

        public string FavouriteExercise
        {
            get => _favouriteExercise;
            set
            {
                if (string.Equals(_favouriteExercise, value))
                {
                    return;
                }

                _favouriteExercise = value;

                RaisePropertyChanged();
            }
        }

        public ImageCellModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // A null value is ignored, so the selection cannot be cleared through the setter;
                // each non-null new item both notifies and starts the save-and-close flow.
                if (Equals(_selectedItem, value)) return;

                if (value != null)
                {
                    _selectedItem = value;
                    RaisePropertyChanged();

                    // The returned task is handed to RunForget rather than awaited, since a setter
                    // cannot await; ExerciseSelected logs its own errors.
                    ExerciseSelected(value.CommandParameter as string).RunForget();
                }
            }
        }

        #endregion

        #region Overrides

        public override void Init(object initData)
        {
            try
            {
                base.Init(initData);
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        public override async Task InitAsync(object initData)
        {
            // Validation runs outside the try block, so bad navigation data throws to the caller
            // instead of being logged.
            if (initData == null)
            {
                throw new ArgumentNullException(nameof(initData));
            }

            if (!(initData is Models.Profile))
            {
                throw new ArgumentException($"Expected {nameof(initData)} to be of type {typeof(Models.Profile)}");
            }

            _profile = initData as Models.Profile;

            try
            {
                await base.InitAsync(initData);

                var exercises = await _exerciseRepo.GetEnabledExercises();

                PageItems = new ObservableCollection<BaseCellModel>();

                foreach (var exercise in exercises)
                {
                    PageItems.Add(new ImageCellModel
                    {
                        Text = exercise.LocalisedDescription,
                        Image = exercise.Image,
                        CommandParameter = exercise.Name
                    });
                }

                // The favourite is looked up by name, then matched case-insensitively against each
                // cell's CommandParameter; with no match, FirstOrDefault gives null, which the
                // SelectedItem setter ignores.
                if (!_profile.FavouriteExerciseName.IsNullOrEmpty())
                {
                    var favouriteExercise = await _exerciseRepo.GetByName(_profile.FavouriteExerciseName);
                    FavouriteExercise = favouriteExercise.Name;

                    // Setting SelectedItem here also calls ExerciseSelected; when the stored name
                    // equals the cell's name exactly, that call returns early without saving or
                    // closing the popup.
                    SelectedItem = PageItems.FirstOrDefault(i
                        => ((ImageCellModel) i).CommandParameter.ToString().EqualsIgnoreCase(FavouriteExercise)) as ImageCellModel;
                }
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region Commands

        async Task ExerciseSelected(string exercise)
        {
            try
            {
                // Picking the stored favourite again (a case-sensitive match) returns without
                // saving, messaging or closing.
                if (!_profile.FavouriteExerciseName.IsNullOrEmpty() 
                    && _profile.FavouriteExerciseName.Equals(exercise))
                {
                    return;
                }

                _profile.FavouriteExerciseName = exercise;

                await _profileRepo.InsertOrUpdate(_profile);

                FavouriteExercise = exercise;
                _didUpdateData = true;

                // Subscribers to the "FavouriteExercise" message receive the new name, or an empty
                // string if it is null.
                MessagingCenter.Send<object, string>(this, "FavouriteExercise", FavouriteExercise ?? "");

                await CoreMethods.PopPopupPageModel();
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region Page

		protected override async void ViewIsDisappearing(object sender, EventArgs e)
		{
			try
			{
				base.ViewIsDisappearing(sender, e);

				if (_didUpdateData)
				{
					await _analyticsService.SetUserProperty(AnalyticsUserProperties.FavouriteExercise, _profile.FavouriteExerciseName);
				}
			}
			catch (Exception ex)
			{
				Logging.LogError(ex);
			}
		}

        #endregion
    }
}
