/*
 * Page model for choosing the profile's gender. InitAsync copies Profile.Gender into the bindable
 * Gender property, or null when no profile is set. The GenderSelected command converts its string
 * parameter to a Gender, assigns it to the profile and saves through ProfileRepo. After a
 * successful save, the value is reported to analytics as a user property when the page disappears.
 */
using CalKj.Core.Attributes;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Gender")]
    public class GenderPageModel : BaseProfilePageModel
    {
        #region Private members

        private readonly IAnalyticsService _analyticsService;

        private Gender? _gender;
		private bool _didUpdateData;

		private ICommand _genderSelectedCommand;

        #endregion

        #region Constructor

        public GenderPageModel(IProfileRepository profileRepo, IAnalyticsService analyticsService) : base(profileRepo)
        {
            _analyticsService = analyticsService;
        }

        #endregion

        #region Properties

        public Gender? Gender
        {
            get => _gender;
            set
            {
                // Reads the current value through the getter; an equal value returns before
                // notifying.
                if (Equals(Gender, value))
                {
                    return;
                }

                _gender = value;

                RaisePropertyChanged();
            }
        }

        #endregion

        #region Overrides

        public override async Task InitAsync(object initData)
        {
            try
            {
                await base.InitAsync(initData);

                Gender = Profile?.Gender;
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Lazily created and cached, so every binding sees one command instance.
        /// </summary>
        public ICommand GenderSelected => _genderSelectedCommand 
                                          ?? (_genderSelectedCommand 
                                              = new Command<string>(async arg
                                                  => await GenderSelectedAsync(arg)));

        private async Task GenderSelectedAsync(string gender)
        {
	        try
	        {
				// The converted value is cast to Gender; errors from the conversion or the save
				// are logged, and the flag below then stays false.
				var selectGender = (Gender) gender.GetEnumFromValue<Gender>();

		        // The bindable Gender property is not refreshed here; only the profile changes.
		        Profile.Gender = selectGender;

				await ProfileRepo.InsertOrUpdate(Profile);

				_didUpdateData = true;
			}
	        catch (Exception e)
	        {
				Logging.LogError(e);
	        }
        }

        #endregion

        #region Page lifecycle

        protected override async void ViewIsDisappearing(object sender, EventArgs e)
        {
	        try
	        {
				base.ViewIsDisappearing(sender, e);

				if (_didUpdateData)
				{
					// ToString() gives the enum member name that is stored as the user property
					// value.
					await _analyticsService.SetUserProperty(AnalyticsUserProperties.Gender, Profile.Gender.ToString());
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
