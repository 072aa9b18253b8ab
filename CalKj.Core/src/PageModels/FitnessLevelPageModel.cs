/*
 * Page model for choosing the profile's fitness level. InitAsync mirrors Profile.FitnessLevel into
 * the bindable FitnessLevel property, leaving it null when there is no profile. The
 * FitnessLevelSelected command turns its string parameter into a FitnessLevel, stores it on the
 * profile and saves it. If a save succeeded, the level is reported to analytics when the page
 * disappears.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Fitness level")]
    public class FitnessLevelPageModel : BaseProfilePageModel
    {
        #region Private members

	    private FitnessLevel? _fitnessLevel;
	    private readonly IAnalyticsService _analyticsService;
	    private bool _didUpdateData;

        private ICommand _fitnessLevelSelectedCommand;

        #endregion

        #region Properties

        public FitnessLevel? FitnessLevel
        {
            get => _fitnessLevel;
            set
            {
                // Compares through the getter, which returns the same backing field, so assigning
                // an equal value raises no notification.
                if (Equals(FitnessLevel, value))
                {
                    return;
                }

                _fitnessLevel = value;

                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public FitnessLevelPageModel(IProfileRepository profileRepo, IAnalyticsService analyticsService) : base(profileRepo)
        {
			_analyticsService = analyticsService;
	    }

	    #endregion

        #region Overrides

		public override async Task InitAsync(object initData)
		{
			try
			{
				await base.InitAsync(initData);

				FitnessLevel = Profile?.FitnessLevel;
			}
			catch (Exception e)
			{
				Logging.LogError(e);
			}
        }

        #endregion

        #region Commands

        /// <summary>
        /// Built on first access and reused; its string parameter is passed straight to
        /// FitnessLevelSelectedAsync.
        /// </summary>
        public ICommand FitnessLevelSelected => _fitnessLevelSelectedCommand ??
                                                (_fitnessLevelSelectedCommand =
                                                    new Command<string>(async arg => 
                                                        await FitnessLevelSelectedAsync(arg)));

        private async Task FitnessLevelSelectedAsync(string fitnessLevel)
        {
	        try
	        {
				// The result of GetEnumFromValue is cast to FitnessLevel; any exception here or in
				// the save is logged and leaves _didUpdateData false.
				var level = (FitnessLevel) fitnessLevel.GetEnumFromValue<FitnessLevel>();

				// Only the profile is changed; the bindable FitnessLevel property keeps the value
				// it got in InitAsync.
				Profile.FitnessLevel = level;

				await ProfileRepo.InsertOrUpdate(Profile);

				_didUpdateData = true;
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
					await _analyticsService.SetUserProperty(AnalyticsUserProperties.FitnessLevel, Profile.FitnessLevel.ToString());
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
