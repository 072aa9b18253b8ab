/*
 * Page model that shows and saves the profile's date of birth. InitAsync copies the date from
 * Profile, which Init must already have set, into DateOfBirth for binding. Each DobChanged
 * execution writes the picked date to the profile and saves it. When the page disappears after a
 * successful save, the age bracket derived from the date is sent to analytics as a user property.
 */
using System;
using System.Threading.Tasks;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Date of birth")]
    public class DobPageModel : BaseProfilePageModel
    {
        #region Private members

        private readonly IProfileRepository _profileRepo;
        private readonly IAnalyticsService _analyticsService;

        private DateTime _dob;
        private Command<DateTime> _dobChanged;
        private bool _didUpdateData;

        #endregion

        #region Constructor

        public DobPageModel(IProfileRepository profileRepo, IAnalyticsService analyticsService) : base(profileRepo)
        {
            _analyticsService = analyticsService;
        }

        #endregion

        #region Properties

        public DateTime DateOfBirth
        {
            get => _dob;
            set
            {
                if (Equals(_dob, value))
                {
                    return;
                }

                _dob = value;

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

                // Profiles with no stored date get a fixed default for display only; nothing is
                // written to the profile until the user picks a date.
                if (Profile.DateOfBirth == null)
                {
                    DateOfBirth = new DateTime(1990, 07, 15);
                    return;
                }
            
                DateOfBirth = Profile.DateOfBirth.Value;
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created on first access and cached, so bindings always get the same Command instance;
        /// the async lambda runs DobChangedAsync without the command awaiting it.
        /// </summary>
        public Command<DateTime> DobChanged => _dobChanged ?? (_dobChanged = new Command<DateTime>(async arg => await DobChangedAsync(arg)));

        async Task DobChangedAsync(DateTime date)
        {
            try
            {
                Profile.DateOfBirth = date;

                await ProfileRepo.InsertOrUpdate(Profile);

                // Set only after the save succeeds; a failed save leaves the flag false and skips
                // the analytics update.
                _didUpdateData = true;
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion

        #region Page events

        protected async override void ViewIsDisappearing(object sender, EventArgs e)
        {
            try
            {
                base.ViewIsDisappearing(sender, e);

                if (_didUpdateData)
                {
                    // DateOfBirth.Value is present here because the flag is set only after
                    // DobChangedAsync has assigned a date to the profile.
                    var ageBracket = Profile.DateOfBirth.Value.GetAgeBracketFromDob();
                    Logging.Log($"Age bracket: {ageBracket}", LogLevel.Debug);
                    await _analyticsService.SetUserProperty(AnalyticsUserProperties.AgeBracket, ageBracket);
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
