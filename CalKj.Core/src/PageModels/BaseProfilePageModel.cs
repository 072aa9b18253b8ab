/*
 * Base for page models that edit one Profile passed in as navigation data. Init rejects null or
 * non-Profile data with an exception, stores the Profile through the notifying property, then runs
 * the base Init, logging its errors instead of rethrowing them. Subclasses read Profile and save
 * their changes through ProfileRepo.
 */
using System;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Data;

namespace CalKj.Core.PageModels
{
    public class BaseProfilePageModel : BasePageModel
    {
        #region private members

        protected readonly IProfileRepository ProfileRepo;

        private Profile _profile;

        #endregion

        #region constructor

        public BaseProfilePageModel(IProfileRepository profileRepo)
        {
            ProfileRepo = profileRepo;
        }

        #endregion

        #region properties

        public Profile Profile
        {
            get => _profile; 
            set
            {
                // Skips notification when the new value Equals the current one, so reassigning the
                // same profile raises no PropertyChanged.
                if (Equals(_profile, value))
                {
                    return;
                }

                _profile = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region overrides

        public override void Init(object initData)
        {
            if (initData == null)
            {
                throw new ArgumentNullException(nameof(initData));
            }

            if (!(initData is Profile))
            {
                throw new ArgumentException($"Expected {nameof(initData)} to be of type {typeof(Profile)}");
            }

            Profile = initData as Profile;

            try
            {
                base.Init(initData);
            }
            catch (Exception e)
            {
                Logging.LogError(e);
            }
        }

        #endregion
    }
}
