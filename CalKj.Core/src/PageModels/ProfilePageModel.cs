/*
 * Backs the profile list page. Each time the view appears, it loads the current user profile from
 * the repository, formats birthday, measurements and favourite exercise, and rebuilds the shared
 * PageItems list from scratch. Each row's tap pushes an edit page with the Profile object as init
 * data, and ReverseInit takes the Profile handed back when such a page pops. An upgrade section is
 * added only while Plus has not been purchased. Any exception during the rebuild is logged and
 * swallowed, since the handler is async void.
 */
using System;
using System.Collections.Generic;
using CalKj.Core.Resources;
using CalKj.Core.Attributes;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels.CellModels;
using CalKj.Core.Services.Contracts.Data;
using FreshMvvm;
using Xamarin.Forms;

namespace CalKj.Core.PageModels
{
    [AnalyticsViewName("Profile")]
    public class ProfilePageModel : BaseListViewPageModel
    {
        private readonly IProfileRepository _profileRepo;
        private readonly IExerciseRepository _exerciseRepo;
        private List<BaseCellModel> _profilePageItems;
        private Profile _profile;

        public List<BaseCellModel> ProfilePageItems
        {
            get => _profilePageItems;
            set
            {
                if (Equals(ProfilePageItems, value))
                {
                    return;
                }

                _profilePageItems = value;
                RaisePropertyChanged();
            }
        }

        public Profile Profile
        {
            get => _profile;
            set
            {
                if (Equals(_profile, value))
                {
                    return;
                }

                _profile = value;
                RaisePropertyChanged();
            }
        }


        public ProfilePageModel(IProfileRepository profileRepo, IExerciseRepository exerciseRepo)
        {
            _profileRepo = profileRepo;
            _exerciseRepo = exerciseRepo;

            WaitForAsyncInit = false;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                Logging.Log("ViewIsAppearing", LogLevel.Debug);

                base.ViewIsAppearing(sender, e);

                // Reloaded on every appearance rather than cached, so the page shows whatever the
                // repository holds at that moment, including changes made while a child page was
                // open.
                Profile = await _profileRepo.GetCurrentUserProfile();

                // Each description starts as NotSelected and is replaced only when the profile
                // holds the needed data.
                string bdayValue = AppText.NotSelected;
                if (Profile.DateOfBirth.HasValue)
                {
                    // The date of birth in full month display and the computed age fill the two
                    // placeholders of DobDetailText.
                    int theAge = Profile.DateOfBirth.Value.GetAgeFromDob();
                    bdayValue = AppText.DobDetailText.FormatWith(Profile.DateOfBirth.ToFormattedDateTime(DateTimeFormat.FullMonthDisplay), theAge);
                }

                string measurementValue = AppText.NotSelected;
                // Both weight and height are required; with either one missing, the whole row
                // reads NotSelected.
                if (Profile.Weight.HasValue && Profile.Height.HasValue)
                {
                    // Units default to kilos and centimetres and switch only when the stored unit
                    // is Imperial; a null unit also means metric. Example: weight 80 with no unit
                    // and height 70 in Imperial give (80, Kilos, 70, Inches) to the template.
                    string measurementWeightUnitOfMeasurement = AppText.Kilos;
                    if (Profile.WeightUoM.HasValue)
                    {
                        if (Profile.WeightUoM.Value == UnitOfMeasurement.Imperial)
                        {
                            measurementWeightUnitOfMeasurement = AppText.Pounds;
                        }
                    }

                    string measurementHeightUnitOfMeasurement = AppText.Centimeters;
                    if (Profile.HeightUoM.HasValue)
                    {
                        if (Profile.HeightUoM.Value == UnitOfMeasurement.Imperial)
                        {
                            measurementHeightUnitOfMeasurement = AppText.Inches;
                        }
                    }

                    measurementValue =
                        AppText.MeasurementsDetailText.FormatWith(Profile.Weight.Value, measurementWeightUnitOfMeasurement,
                            Profile.Height.Value, measurementHeightUnitOfMeasurement);
                }

                string favouriteExerciseValue = AppText.NotSelected;
                if (!string.IsNullOrEmpty(Profile.FavouriteExerciseName))
                {
                    // The stored name is used as a resource key; ResourceManager.GetString returns
                    // null when no entry matches, which leaves the description null.
                    favouriteExerciseValue = AppText.ResourceManager.GetString(Profile.FavouriteExerciseName);
                }

                // Cleared first so repeat appearances replace the rows instead of appending a
                // second copy.
                PageItems.Clear();
                // Header texts are upper-cased with the current culture.
                PageItems.Add(new GroupHeaderCellModel { Text = AppText.AboutMe.ToUpper() });
                // Every editable row follows this pattern: icon, label, formatted value, a
                // disclosure arrow, and a tap that pushes the matching edit page with the shared
                // Profile instance.
                PageItems.Add(new ImageCellModel
                {
                    Image = "gender.png",
                    Text = AppText.Gender,
                    DescriptionText = Profile.Gender.GetFromResx(AppText.NotSelected),
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<GenderPageModel>(Profile)
                });
                PageItems.Add(new ImageCellModel
                {
                    Image = "dob.png",
                    Text = AppText.DateOfBirth,
                    DescriptionText = bdayValue,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<DobPageModel>(Profile)
                });
                PageItems.Add(new ImageCellModel
                {
                    Image = "measurements.png",
                    Text = AppText.WeightAndHeight,
                    DescriptionText = measurementValue,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<MeasurementsPageModel>(Profile)
                });
                PageItems.Add(new ImageCellModel
                {
                    Image = "favexercise.png",
                    Text = AppText.FavouriteExercise,
                    DescriptionText = favouriteExerciseValue,
                    ShowDisclosure = true,
                    Tapped = async () => await CoreMethods.PushPageModel<FavouriteExercisePageModel>(Profile)
                });
                PageItems.Add(new ImageCellModel
                {
                    Image = "fitnesslevel.png",
                    Text = AppText.FitnessLevel,
                    DescriptionText = Profile.FitnessLevel.GetFromResx(AppText.NotSelected),
                    ShowDisclosure = true,
                    Tapped = async () =>
                        await CoreMethods.PushPageModel<FitnessLevelPageModel>(Profile)
                });

                // The upgrade note and row appear only for users without Plus. The row pushes the
                // ad page with a bare true, which is not a ShowPurchasePlusAdParameters, so that
                // page leaves LoadedAutomatically false and starts no cancel countdown.
                if (!Settings.HasPurchasedPlus)
                {
                    PageItems.Add(new GroupHeaderCellModel { Text = AppText.Note.ToUpper() });
                    PageItems.Add(new ImageCellModel
                    {
                        Image = "plusupgradebluegreen.png",
                        Text = AppText.ProfileUpgradeRowText,
                        DescriptionText = AppText.ProfileUpgradeRowDescription,
                        ShowDisclosure = true,
                        Tapped = async () => await CoreMethods.PushPageModel<PurchasePlusAdvertisingPageModel>(true)
                    });
                }
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        public override void ReverseInit(object returnedData)
        {
            Logging.Log("ReverseInit", LogLevel.Debug);

            base.ReverseInit(returnedData);

            // The as cast yields null when the popped page returns anything other than a Profile,
            // and that null replaces the current Profile.
            Profile = returnedData as Profile;
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            Logging.Log("ViewIsDisappearing", LogLevel.Debug);

            base.ViewIsDisappearing(sender, e);
        }
    }
}
