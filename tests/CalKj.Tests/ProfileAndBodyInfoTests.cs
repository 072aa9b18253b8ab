/*
 * Checks the profile page, the favourite exercise popup and the body information page through the
 * scripted phone, and BodyInfoService and the age helper directly. UI tests enter data with
 * phone.Run, move between pages with Open, then read values back with Phones.Text or compare label
 * colours with Marked. Values are checked after leaving the page and opening it again, so the
 * checks see what was kept and not only what is still on screen. The direct tests build a metric
 * male Profile through Calculate and block on the task's Result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using CalKj.Core.Resources;
using CalKj.Core.Services.Implementations.Calculators;
using Device;
using FreshMvvm;
using Xamarin.Forms;
using Xunit;

namespace CalKj.Tests
{
    // Profile (NewProfilePage), the favourite exercise popup, body information.
    public class ProfileAndBodyInfoTests
    {
        [Fact]
        public void ProfileSavesGenderBirthDateAndMeasurementsSendsUserPropertiesAndShowsThemAgain()
        {
            using var phone = Phones.Start();
            Open(phone, "Profile");

            Assert.Contains("Image#femaleImage femaleselected.png", phone.Run("tap femaleImage"));
            phone.Run("tap dobPicker");
            phone.Run("pick datepicker 1990-05-03");
            // Age in whole years, one less while this year's 3 May is still ahead: on 2 May 2025
            // it is 34, and on 3 May it is 35.
            var age = DateTime.Today.Year - 1990 - (DateTime.Today < new DateTime(DateTime.Today.Year, 5, 3) ? 1 : 0);
            Assert.Equal(age.ToString(), phone.Text("DateOfBirth"));
            phone.Run("type WeightEntry 70");
            phone.Run("type HeightEntry 170");

            // Leaving the profile sends the Firebase user properties; the age bracket is five
            // years wide and starts at a multiple of five, so age 34 gives 30 - 34.
            var leaving = Open(phone, "Calculator");
            Assert.Contains("Firebase user property UserGender=Female", leaving);
            Assert.Contains("Firebase user property UserWeightCategory=HealthyWeight", leaving);
            Assert.Contains($"Firebase user property UserAgeBracket={age / 5 * 5} - {age / 5 * 5 + 4}", leaving);

            var again = Open(phone, "Profile");
            Assert.Contains("Image#femaleImage femaleselected.png", again);
            // The chosen gender shows its selected image file and the other gender its plain one.
            Assert.Contains("Image#maleImage male.png", again);
            Assert.Equal(age.ToString(), phone.Text("DateOfBirth"));
            Assert.Equal("70", phone.Text("WeightEntry"));
            Assert.Equal("170", phone.Text("HeightEntry"));
        }

        [Fact]
        public void ProfileUnitsAreSavedAndMarkedTextThatIsNoNumberClearsAndPlusButtonOpensUpgrade()
        {
            using var phone = Phones.Start();
            Open(phone, "Profile");
            // Metric is marked for weight before anything is chosen.
            Assert.True(Marked(phone, "WeightUoMLabelMetric") && !Marked(phone, "WeightUoMLabelImperial"));

            phone.Run("type WeightEntry 70");
            phone.Run("type HeightEntry 170");
            phone.Run("tap WeightUoMLabelImperial");
            phone.Run("tap HeightUoMLabelImperial");
            Assert.True(Marked(phone, "HeightUoMLabelImperial") && !Marked(phone, "HeightUoMLabelMetric"));
            // Text that is no number and an empty entry both come back empty, while the chosen
            // units stay marked.
            phone.Run("type WeightEntry abc");
            phone.Run("type HeightEntry");

            Open(phone, "Calculator");
            Open(phone, "Profile");
            Assert.Equal("", phone.Text("WeightEntry"));
            Assert.Equal("", phone.Text("HeightEntry"));
            Assert.True(Marked(phone, "WeightUoMLabelImperial") && !Marked(phone, "WeightUoMLabelMetric"));
            Assert.True(Marked(phone, "HeightUoMLabelImperial") && !Marked(phone, "HeightUoMLabelMetric"));

            Assert.Contains("(PurchasePlusAdvertisingPage)", phone.Run("tap PlusButton"));
        }

        [Fact]
        public void FavouriteExercisePopupSavesTheTappedExerciseForProfileAndCalculator()
        {
            using var phone = Phones.Start();
            Open(phone, "Profile");

            var popup = phone.Run("tap FavouriteExercise");
            Assert.Contains("(FavouriteExercisePage)", popup);
            // Walking is the selected favourite at the start.
            Assert.Contains("\"Walking\" \"\" (selected)", popup);

            // Tapping an exercise closes the popup, and the profile shows its name in lower case.
            Assert.Contains("(NewProfilePage)", phone.Run("tap Cycling"));
            Assert.Equal("cycling", phone.Text("FavouriteExercise"));

            Open(phone, "Calculator");
            phone.Run("type InputValueEntry 1000");
            // The calculator then phrases its result with the favourite exercise.
            Assert.StartsWith("Cycling ", phone.Text("ExerciseLabel"));
        }

        [Fact]
        public async Task DobPageKeepsTheFirstPickedDate()
        {
            using var phone = Phones.Start();
            // The date page is pushed with an empty Profile through the current page model's
            // CoreMethods on the UI thread, and it shows 1990-07-15 for that profile.
            await phone.Invoke(() => ((FreshBasePageModel)Phones.CurrentPage().BindingContext).CoreMethods.PushPageModel<DobPageModel>(new Profile()));
            Assert.Contains("DatePicker#DateOfBirth 1990-07-15", phone.Run("screen"));

            Assert.Contains("DatePicker#DateOfBirth 1985-02-03", phone.Run("pick DateOfBirth 1985-02-03"));
        }

        [Fact]
        public void BodyInfoUnpaidShowsPlusPromptsAndThePromptOpensUpgrade()
        {
            using var phone = Phones.Start();
            Open(phone, "Body information");

            // Without Plus the single-value labels show the full prompt, BMI and ideal weight end
            // with it, and each of the five heart-rate zones shows the short prompt.
            Assert.Equal(AppText.PlusPromptBodyInfoText, phone.Text("EnergyBurnedValueLabel"));
            Assert.Equal(AppText.PlusPromptBodyInfoText, phone.Text("WeightCategoryValueLabel"));
            Assert.EndsWith(AppText.PlusPromptBodyInfoText, phone.Text("BmiValueLabel"));
            Assert.EndsWith(AppText.PlusPromptBodyInfoText, phone.Text("IdealWeightRangeValueLabel"));
            Assert.All(new[] { "Max", "Anaerobic", "IntervalTraining", "Aerobic", "WeightLoss" },
                zone => Assert.Equal(AppText.PlusPromptBodyInfoShortText, phone.Text($"HeartRate{zone}ValueLabel")));

            Assert.Contains("(PurchasePlusAdvertisingPage)", phone.Run("tap PurchaseButton"));
        }

        /// <summary>
        /// Both rows use a 28-year-old; in the first row the BMI is 80 / 1.8², about 24.69, and the
        /// ideal range is given in kg with pounds after it.
        /// </summary>
        [Theory]
        [InlineData("maleImage", "80", "Metric", "180", "7840 kJ (1874 Cal) a day", "24.6914", "Healthy weight", "65 - 81 kg (143 - 179 lb)")]
        [InlineData("femaleImage", "200", "Imperial", "65", "7108 kJ (1699 Cal) a day", "33.4252", "Obese", "54 - 68 kg (120 - 150 lb)")]
        public void BodyInfoWithPlusComesFromTheSavedProfile(string gender, string weight, string unit, string height,
            string energy, string bmi, string category, string idealRange)
        {
            using var phone = Phones.Start();
            phone.Invoke(() => Settings.HasPurchasedPlus = true);
            Open(phone, "Profile");
            phone.Run($"tap {gender}");
            phone.Run("tap dobPicker");
            phone.Run($"pick datepicker {DateTime.Today.AddYears(-28):yyyy-MM-dd}");
            phone.Run($"type WeightEntry {weight}");
            phone.Run($"type HeightEntry {height}");
            phone.Run($"tap WeightUoMLabel{unit}");
            phone.Run($"tap HeightUoMLabel{unit}");

            var screen = Open(phone, "Body information");
            Assert.DoesNotContain("PurchasePlusPrompt", screen);
            Assert.Equal(energy, phone.Text("EnergyBurnedValueLabel"));
            Assert.Equal(AppText.BmiText.Replace("{0}", bmi), phone.Text("BmiValueLabel"));
            Assert.Equal(category, phone.Text("WeightCategoryValueLabel"));
            Assert.Equal(AppText.IdealWeightRangeText.Replace("{0}", idealRange), phone.Text("IdealWeightRangeValueLabel"));
            // The heart-rate values are the same in both rows, where the age is the only input the
            // rows share.
            Assert.Equal("187", phone.Text("HeartRateMaxValueLabel"));
            Assert.Equal("151 - 168", phone.Text("HeartRateAnaerobicValueLabel"));
            Assert.Equal("133 - 150", phone.Text("HeartRateIntervalTrainingValueLabel"));
            Assert.Equal("114 - 131", phone.Text("HeartRateAerobicValueLabel"));
            Assert.Equal("95 - 112", phone.Text("HeartRateWeightLossValueLabel"));
            Assert.Matches(@"Canvas#HeartRateCanvas \d+x\d+ centre=#1976D2", screen);
        }

        [Fact]
        public void BodyInfoWithPlusAndIncompleteProfileAsksToCheckProfile()
        {
            using var phone = Phones.Start();
            // With Plus but an empty profile, the energy and category labels ask for the profile
            // to be checked, while the heart rate only reads unknown.
            phone.Invoke(() => Settings.HasPurchasedPlus = true);
            Open(phone, "Body information");

            Assert.Equal(AppText.UnknownCheckProfile, phone.Text("EnergyBurnedValueLabel"));
            Assert.Equal(AppText.UnknownCheckProfile, phone.Text("WeightCategoryValueLabel"));
            Assert.Equal(AppText.Unknown, phone.Text("HeartRateMaxValueLabel"));
        }

        // BMI bands at their edges (100 cm tall, so the BMI is the weight in kg).
        [Theory]
        [InlineData(17.9, WeightCategory.VeryUnderWeight)]
        [InlineData(18, WeightCategory.UnderWeight)]
        [InlineData(19.9, WeightCategory.UnderWeight)]
        [InlineData(20, WeightCategory.HealthyWeight)]
        [InlineData(25, WeightCategory.HealthyWeight)]
        [InlineData(25.1, WeightCategory.LittleOverWeight)]
        [InlineData(28, WeightCategory.LittleOverWeight)]
        [InlineData(28.1, WeightCategory.OverWeight)]
        [InlineData(29.9, WeightCategory.OverWeight)]
        [InlineData(30, WeightCategory.Obese)]
        public void BmiBandEdges(double kilos, WeightCategory expected)
        {
            // At 100 cm the BMI equals the kilos, so 25 is still healthy and 25.1 a little over;
            // the cast matches the float BMI.
            var info = Calculate(kilos, 100, DateTime.Today.AddYears(-28));

            Assert.Equal((float)kilos, info.BodyMassIndex);
            Assert.Equal(expected, info.WeightCategory);
        }

        // A profile without units gives no body information (no calculation), not a failed task.
        [Fact]
        public void ProfileWithoutUnitsGivesNoBodyInfo()
        {
            var profile = new Profile { Gender = Gender.Male, DateOfBirth = DateTime.Today.AddYears(-28), Weight = 80, Height = 180 };

            // Reading Result does not throw, because the task completes with null.
            Assert.Null(new BodyInfoService().CalculateBodyInformation(profile).Result);
        }

        // Whole years from the birth date: the birthday itself counts, the day before does not.
        [Theory]
        [InlineData(0, 1874)]
        [InlineData(1, 1881)]
        public void AgeFromBirthDateDrivesDailyEnergy(int daysAfterBirthday, int calories)
        {
            // Same 80 kg, 180 cm man; one day later the birthday is tomorrow, so he is 27 and the
            // daily figure goes from 1874 to 1881.
            var info = Calculate(80, 180, DateTime.Today.AddYears(-28).AddDays(daysAfterBirthday));

            Assert.Equal(calories, info.CaloriesBurnedDaily);
        }

        // A birthday today counts also when only one of the two years is a leap year.
        [Fact]
        public void BirthdayTodayCountsAcrossLeapYears()
        {
            var today = DateTime.Today;
            // Takes the first age from 20 to 27 whose birth year differs from this year in being a
            // leap year; eight years in a row hold both kinds here, so First finds one.
            var years = Enumerable.Range(20, 8).First(y => DateTime.IsLeapYear(today.Year - y) != DateTime.IsLeapYear(today.Year));

            // AddYears keeps today's day and month where it can, moving 29 February to 28
            // February, and GetAgeFromDob must count that date as a full birthday.
            Assert.Equal(years, today.AddYears(-years).GetAgeFromDob());
        }

        /// <summary>
        /// Builds a metric male profile and waits on the task's Result.
        /// </summary>
        static BodyInfo Calculate(double kilos, double cms, DateTime dob) =>
            new BodyInfoService().CalculateBodyInformation(new Profile
            {
                Gender = Gender.Male, DateOfBirth = dob, Weight = kilos, Height = cms,
                WeightUoM = UnitOfMeasurement.Metric, HeightUoM = UnitOfMeasurement.Metric,
            }).Result;

        // Opens a side-menu row; returns what the device printed.
        static string Open(Phone phone, string row)
        {
            // Each page is opened through the side menu, and the output of the tap is returned for
            // the caller to check.
            phone.Run("menu");
            return phone.Run($"tap {row}");
        }

        // A unit label is marked by the app's blue, the other one is grey.
        static bool Marked(Phone phone, string label) => phone.Invoke(() =>
            Phones.CurrentPage().FindByName<Label>(label).TextColor == (Color)Application.Current.Resources["PrimaryBlue"]);
    }
}
