/*
 * Drives the app on a phone from Phones.Start, typing into and tapping its controls by name, and
 * checks the texts, images, colours and pages that the calculators and their follow-on pages show.
 * Each test starts its own phone in a using declaration, so it is disposed when the test ends.
 * Unpaid runs expect "??" placeholders and purchase buttons. MakePlus turns the app Plus and
 * stores a profile through the IoC container before the Plus checks, and conversions follow 1 Cal
 * = 4.184 kJ.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.PageModels;
using CalKj.Core.Services.Contracts.Data;
using Device;
using FreshMvvm;
using Xamarin.Forms;
using Xunit;

namespace CalKj.Tests
{
    public class CalculatorTests
    {
        [Fact]
        public void CalculatorConvertsComparesAndSwitchesDirection()
        {
            using var phone = Phones.Start();

            phone.Run("type InputValueEntry 1000");
            // 1000 / 4.184 = 239.006, shown with two decimals as 239.01.
            Assert.Equal("1000.00 kJ = 239.01 Cal", phone.Text("ResultLabel"));
            Assert.Equal("2 large apples", phone.Text("FoodLabel"));
            Assert.Contains("Image#FoodIconImage apples_two.png", phone.Screen());
            Assert.Equal("Walking for ?? minutes", phone.Text("ExerciseLabel"));
            // In the kJ direction the kJ label carries PrimaryBlue and the Cal label PrimaryWhite;
            // the call without keys reads the labels' actual backgrounds.
            Assert.Equal(ToggleColours(phone, "PrimaryBlue", "PrimaryWhite"), ToggleColours(phone));

            // Tapping the Cal label switches direction: 1000 Cal × 4.184 = 4184.00 kJ, and the
            // food and the colours change with it.
            phone.Run("tap FromCaloriesLabel");
            Assert.Equal("1000.00 Cal = 4184.00 kJ", phone.Text("ResultLabel"));
            Assert.Equal("Loaf of bread", phone.Text("FoodLabel"));
            Assert.Equal(ToggleColours(phone, "PrimaryWhite", "PrimaryBlue"), ToggleColours(phone));

            // Tapping the kJ label switches back to the first result.
            phone.Run("tap FromKiloJoulesLabel");
            Assert.Equal("1000.00 kJ = 239.01 Cal", phone.Text("ResultLabel"));
        }

        /// <summary>
        /// Zero, negatives and non-numbers give "Invalid value", and an empty entry clears the
        /// result; typing 1000 first shows the rows, so each case proves they are hidden again.
        /// </summary>
        [Theory]
        [InlineData("abc", "Invalid value")]
        [InlineData("0", "Invalid value")]
        [InlineData("-5", "Invalid value")]
        [InlineData("", "")]
        public void CalculatorRejectsValuesNotAboveZeroAndHidesRows(string input, string result)
        {
            using var phone = Phones.Start();
            phone.Run("type InputValueEntry 1000");

            var screen = phone.Run("type InputValueEntry " + input);

            Assert.Equal(result, phone.Text("ResultLabel"));
            // Only the screen text from its last "---" on is checked, so rows in earlier parts of
            // the returned text don't count.
            Assert.DoesNotContain("FoodLabel", screen.Substring(screen.LastIndexOf("---")));
            Assert.DoesNotContain("ExerciseLabel", screen.Substring(screen.LastIndexOf("---")));
        }

        [Fact]
        public void FoodRowOpensMoreInfoAndExerciseRowOpensMoreExercisesUnpaid()
        {
            using var phone = Phones.Start();
            phone.Run("type InputValueEntry 1000");

            // While unpaid, More info repeats the conversion but leaves daily share, weight and
            // exercise as "??" and offers a purchase button.
            var info = phone.Run("tap FoodRow");
            Assert.Contains("(MoreInfoPage)", info);
            Assert.Equal("1000.00 kJ = 239.01 Cal", phone.Text("InputResultLabel"));
            Assert.Equal("2 large apples", phone.Text("FoodLabel"));
            Assert.Equal("?? %", phone.Text("DailyResultLabel"));
            Assert.Equal("?? g", phone.Text("WeightResultLabel"));
            Assert.Equal("Walking for ?? minutes", phone.Text("ExerciseLabel"));
            Assert.Contains("Button#PurchaseButton", info);

            // The unpaid exercise list shows placeholder minutes and no Taekwondo entry.
            var more = phone.Run("tap ExerciseRow");
            Assert.Contains("(MoreExercisesPage)", more);
            Assert.Contains("  \"Running for ?? minutes\"", more);
            Assert.DoesNotContain("Taekwondo", more);
            Assert.Contains("Button#PurchaseButton", more);

            // Two backs undo the two pushes, and the exercise row must still open More exercises
            // afterwards.
            phone.Run("back");
            phone.Run("back");
            Assert.Contains("(MoreExercisesPage)", phone.Run("tap ExerciseRow"));
        }

        /// <summary>
        /// Daily share is measured against 8700 kJ: 1000 kJ is 11.49%, shown as 11%, 8700 is 100%
        /// and 17400 is 200%. Grams grow in step (270 g at 8700, twice that at 17400), and the
        /// circle turns #E51414 from 100% on.
        /// </summary>
        [Theory]
        [InlineData("1000", "11%", "31 g", "#80E514")]
        [InlineData("8700", "100%", "270 g", "#E51414")]
        [InlineData("17400", "200%", "540 g", "#E51414")]
        public void MoreInfoPlusShowsDailyIntakeAndGramsWithCircleColour(string kj, string daily, string grams, string colour)
        {
            using var phone = Phones.Start();
            MakePlus(phone, 100);
            phone.Run("type InputValueEntry " + kj);

            var info = phone.Run("tap FoodRow");

            Assert.Equal(daily, phone.Text("DailyResultLabel"));
            Assert.Equal(grams, phone.Text("WeightResultLabel"));
            // Compares the last canvas line of the screen, with the circle drawn at 100x100.
            Assert.Equal($"Canvas#DailyIntakeCanvas 100x100 centre={colour}", info.Split('\n').Last(l => l.StartsWith("Canvas#DailyIntakeCanvas")));
            // A Plus run shows no purchase button.
            Assert.DoesNotContain("PurchaseButton", info);
        }

        // Walking (0.0278 Cal per lb per minute) at 100 lb burns 2.78 Cal a minute.
        [Theory]
        [InlineData("5", "Walking for under a minute")]
        [InlineData("12", "Walking for 1 minute")]
        [InlineData("500", "Walking for 43 minutes")]
        [InlineData("1395", "Walking for 2 hours")]
        [InlineData("1000", "Walking for 1 hour 26 minutes")]
        [InlineData("2000", "Walking for 2 hours 52 minutes")]
        public void PlusExerciseMinutesFollowEachBranch(string kj, string exercise)
        {
            // At 2.78 Cal a minute: 5 kJ = 1.20 Cal is 0.43 min, under a minute; 12 kJ = 2.87 Cal
            // is 1.03 min; 500 kJ = 119.50 Cal is 42.99, shown as 43; 1395 kJ is 119.93, shown as
            // 2 hours; 1000 kJ is 85.97, so 1 hour 26; 2000 kJ is 171.95, so 2 hours 52.
            using var phone = Phones.Start();
            MakePlus(phone, 100);

            phone.Run("type InputValueEntry " + kj);

            Assert.Equal(exercise, phone.Text("ExerciseLabel"));
        }

        [Fact]
        public void PlusMoreExercisesAreOrderedByMinutes()
        {
            using var phone = Phones.Start();
            MakePlus(phone, 100);
            phone.Run("type InputValueEntry 1000");

            var more = phone.Run("tap ExerciseRow");

            // Karate (29 min) comes before walking (86 min), which comes before yoga (121 min), so
            // the list runs from the fewest minutes up.
            Assert.True(more.IndexOf("\"Karate for 29 minutes\"") < more.IndexOf("\"Walking for 1 hour 26 minutes\""));
            Assert.True(more.IndexOf("\"Walking for 1 hour 26 minutes\"") < more.IndexOf("\"Yoga for 2 hours 1 minutes\""));
        }

        [Fact]
        public void PlusProfileWithoutWeightShowsIncompleteProfileTexts()
        {
            using var phone = Phones.Start();
            // With no weight, a Plus profile can't give exercise times: the calculator and More
            // info show "Not available", and the exercise calculator asks for a complete profile.
            MakePlus(phone, null);

            phone.Run("type InputValueEntry 1000");
            Assert.Equal("Not available", phone.Text("ExerciseLabel"));
            phone.Run("tap FoodRow");
            Assert.Equal("Not available", phone.Text("ExerciseLabel"));

            phone.Run("menu");
            var exercises = phone.Run("tap Exercise calculator");
            Assert.Contains("  \"Walking\" \"Please ensure profile is complete\"", exercises);
        }

        [Fact]
        public void ExerciseToEnergyListsFavouriteFirstWithEnergyOfMinutes()
        {
            using var phone = Phones.Start();
            phone.Run("menu");
            var unpaid = phone.Run("tap Exercise calculator");
            // The exercise calculator opens with 10 minutes already in the entry.
            Assert.Equal("10", phone.Text("InputValueEntry"));
            // Walking comes first, followed by Running, and while unpaid its energy is hidden.
            Assert.Contains("List#ExercisesListView\n  \"Walking\" \"?? - Get plus to reveal\"\n  \"Running\"", unpaid);

            // Zero minutes gives an invalid value, seen here on the Rugby row.
            Assert.Contains("  \"Rugby\" \"Rugby = Invalid value\"", phone.Run("type InputValueEntry 0"));

            MakePlus(phone, 100);
            phone.Run("menu");
            // 10 min × 2.78 Cal = 27.80 Cal, and × 4.184 that is 116.32 kJ; switching to Cal shows
            // 27.80, and 20 minutes doubles it to 55.60.
            Assert.Contains("  \"Walking\" \"116.32 kJs\"", phone.Run("tap Exercise calculator"));
            Assert.Contains("  \"Walking\" \"27.80 Cal\"", phone.Run("tap FromCaloriesLabel"));
            Assert.Contains("  \"Walking\" \"55.60 Cal\"", phone.Run("type InputValueEntry 20"));

            // Its hidden food row's command opens More info with the conversion of the typed value.
            phone.Invoke(() => ((ExerciseToEnergyCalculatorPageModel)Phones.CurrentPage().BindingContext).ShowMoreInfo.Execute(null));
            Assert.Contains("(MoreInfoPage)", phone.Run("screen"));
            // 20 Cal × 4.184 = 83.68 kJ.
            Assert.Equal("20.00 Cal = 83.68 kJ", phone.Text("InputResultLabel"));
        }

        [Fact]
        public void RotatingPlusAdvertChangesWhileUnpaid()
        {
            using var phone = Phones.Start();
            var first = phone.Text("PlusAdLabel");
            Assert.StartsWith("CalKj Plus:", first);

            // After the wait, the label must still advertise Plus, but with a different text.
            phone.Run("wait 16");

            Assert.StartsWith("CalKj Plus:", phone.Text("PlusAdLabel"));
            Assert.NotEqual(first, phone.Text("PlusAdLabel"));
        }

        [Fact]
        public void BannerAdLoadsOnBothCalculatorsWhileUnpaid()
        {
            // The only test that passes offline: false; the ad must load on the calculator and
            // again on the exercise calculator, both in the log and on screen.
            using var phone = Phones.Start(offline: false);
            Assert.Contains("AD loaded", phone.Log);
            Assert.Contains("Ad#AdControl loaded", phone.Screen());

            phone.Run("menu");
            var exercises = phone.Run("tap Exercise calculator");
            Assert.Contains("AD loaded", exercises);
            Assert.Contains("Ad#AdControl loaded", exercises);
        }

        /// <summary>
        /// The first case hides the ad through Plus with ads still enabled, the second by turning
        /// ads off while unpaid.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void BannerAdHiddenWhenPlusOrAdsDisabled(bool plus, bool adsEnabled)
        {
            using var phone = Phones.Start();
            // The flags are set inside phone.Invoke, then each calculator is opened from the menu
            // and checked.
            phone.Invoke(() => { Settings.HasPurchasedPlus = plus; Settings.AdsEnabled = adsEnabled; });

            phone.Run("menu");
            Assert.DoesNotContain("Ad#AdControl", phone.Run("tap Calculator"));
            phone.Run("menu");
            Assert.DoesNotContain("Ad#AdControl", phone.Run("tap Exercise calculator"));
        }

        // Test code alone makes the app Plus; the profile weighs the given pounds (null: no weight).
        static void MakePlus(Phone phone, double? pounds)
        {
            // Sets the Plus flag inside phone.Invoke, then edits the stored profile through the
            // container's IProfileRepository.
            phone.Invoke(() => Settings.HasPurchasedPlus = true);
            var repo = FreshIOC.Container.Resolve<IProfileRepository>();
            // Task.Run with .Result here, and .Wait() below, block the test until the repository
            // calls finish.
            var profile = Task.Run(() => repo.GetCurrentUserProfile()).Result;
            profile.Gender = Gender.Male;
            profile.DateOfBirth = new DateTime(1990, 1, 1);
            profile.Height = 180;
            // Height is stored in metric units but weight in imperial, so the given pounds go in
            // as they are.
            profile.HeightUoM = UnitOfMeasurement.Metric;
            profile.Weight = pounds;
            profile.WeightUoM = UnitOfMeasurement.Imperial;
            Task.Run(() => repo.InsertOrUpdate(profile)).Wait();
            // Ends on the Calculator page opened from the menu, where the callers go on typing.
            phone.Run("menu");
            phone.Run("tap Calculator");
        }

        /// <summary>
        /// Given two resource keys, returns those application colours; given none, returns the
        /// backgrounds of the current page's two direction labels, in the same "kJ Cal" order, so
        /// the two strings compare.
        /// </summary>
        static string ToggleColours(Phone phone, string kj = null, string calories = null) => phone.Invoke(() =>
        {
            var page = Phones.CurrentPage();
            Color Resource(string key) => (Color)Application.Current.Resources[key];
            return kj != null
                ? $"{Resource(kj)} {Resource(calories)}"
                : $"{page.FindByName<Label>("FromKiloJoulesLabel").BackgroundColor} {page.FindByName<Label>("FromCaloriesLabel").BackgroundColor}";
        });
    }
}
