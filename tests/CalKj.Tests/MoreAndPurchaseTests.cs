/*
 * Drives the app on a scripted phone from Phones.Start and checks what the More page leads to: the
 * share and mail intents, the store rating link and the bonus exercises it unlocks, the about,
 * terms and privacy texts, restoring and buying Plus, the usage-statistics switch, the purchase
 * advertising page with its countdown, the rating prompt and the database export. Each test reads
 * what phone.Run prints (intents, alerts, HUD messages, log lines, screen dumps) and reads or
 * writes Settings through phone.Invoke so that the access runs on the phone's UI thread. Tests
 * that need a paid store put PayingStore into the process-wide CrossInAppBilling.Current and
 * restore a new InAppBillingImplementation in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Implementations;
using FreshMvvm;
using Plugin.InAppBilling;
using SQLite;
using Xunit;

namespace CalKj.Tests
{
    // The More page, Purchase Plus, the rating prompt and the database export.
    public class MoreAndPurchaseTests
    {
        /// <summary>
        /// Starts a phone with a new data directory and opens More from the side menu; the caller
        /// owns the returned phone and disposes it.
        /// </summary>
        static Device.Phone OpenMore()
        {
            var phone = Phones.Start();
            phone.Run("menu");
            phone.Run("tap More");
            return phone;
        }

        [Fact]
        public void GetSocialFeedbackAndSupportOpenShareSheetAndEmails()
        {
            using var phone = OpenMore();

            // Run returns what the device printed for that one action, so each intent is checked
            // on the output of its own tap.
            Assert.Contains("INTENT android.intent.action.SEND type=text/plain extras={android.intent.extra.TEXT=\"https://goo.gl/uId3TZ\"}", phone.Run("tap Get social"));
            var feedback = phone.Run("tap Feedback");
            Assert.Contains("data=mailto:feedback@example.com", feedback);
            Assert.Contains("SUBJECT=\"CalKj feedback\"", feedback);
            // The mail body carries the app version and the device platform, joined by the escaped
            // newline the device prints.
            Assert.Contains("CalKj Version 1.0 (build 1)\\nVirtual, Android", feedback);
            // Support opens a further page, and the contact mail comes from tapping ContactUs on
            // it.
            phone.Run("tap Support");
            Assert.Contains("data=mailto:info@support.example", phone.Run("tap ContactUs"));
        }

        [Fact]
        public void RateAppOpensStorePageAndUnlocksBonusExercises()
        {
            using var phone = OpenMore();

            // Opening the store page from Rate app is enough to unlock the bonus exercises, which
            // are then looked for in the exercise calculator's list.
            Assert.Contains("INTENT android.intent.action.VIEW data=market://details?id=com.example.app", phone.Run("tap Rate app"));
            phone.Run("menu");
            var exercises = phone.Run("tap Exercise calculator");
            Assert.Contains("\"Taekwondo\"", exercises);
            Assert.Contains("\"Aerobic dancing\"", exercises);
        }

        [Fact]
        public void AboutTermsAndPrivacyShowTheirTexts()
        {
            using var phone = OpenMore();
            var year = DateTime.Now.Year;

            phone.Run("tap About the app");
            Assert.Equal("Version 1.0 (build 1)", phone.Text("VersionInfoText"));
            Assert.Equal($"© 2016 - {year}", phone.Text("CopyrightText"));
            Assert.StartsWith("Built with", phone.Text("CreditsText"));
            phone.Run("back");
            phone.Run("tap Terms of use");
            Assert.StartsWith($"© {year} CalKj.", phone.Text("TermsOfUseText"));
            phone.Run("back");
            phone.Run("tap Privacy policy");
            Assert.StartsWith("CalKj Privacy Policy", phone.Text("PrivacyPolicyText"));
        }

        [Fact]
        public void RestorePurchasesUnpaidShowsErrorThenPayingStoreActivatesPlus()
        {
            using var phone = OpenMore();

            // With the default store there is no paid purchase, so restore reports an error and
            // Plus stays off.
            Assert.Contains("HUD error \"No purchases to restore\"", phone.Run("tap Restore purchases"));
            Assert.DoesNotContain("Plus activated", phone.Screen());
            try
            {
                // The billing instance is process-wide, so the finally block puts a new default
                // one back and later tests see an unpaid store again.
                CrossInAppBilling.Current = new PayingStore();
                var screen = phone.Run("tap Restore purchases");
                Assert.Contains("HUD success \"Purchases restored\"", screen);
                Assert.Contains("\"Plus activated\"", screen);
                Assert.True(phone.Invoke(() => Settings.HasPurchasedPlus));
            }
            finally
            {
                CrossInAppBilling.Current = new InAppBillingImplementation();
            }
        }

        [Fact]
        public void AnonymousUsageSwitchIsSavedLoggedAndKeepsAppCenterOffNextStart()
        {
            // Both launches share this data directory, so the preference written by the switch is
            // still there on the second start.
            var dir = Phones.NewDataDir();
            using (var phone = Phones.Start(dir))
            {
                phone.Run("menu");
                phone.Run("tap More");
                var toggled = phone.Run("toggle Anonymous usage statistics");
                // Turning the switch off logs one more Firebase event, and the preference file
                // holds the value as the string False.
                Assert.Contains("log: Firebase event DisabledAnalytics", toggled);
                Assert.Contains("Switch off", toggled);
                Assert.Contains("<string name=\"AllowAnonymousUsageStats\">False</string>", phone.Preferences());
            }
            using (var phone = Phones.Start(dir))
            {
                phone.Run("menu");
                phone.Run("tap More");
                // On the second launch Firebase screen views are still logged, but no AppCenter
                // line appears.
                Assert.Contains("log: Firebase event ScreenView {ScreenName=More}", phone.Log);
                Assert.DoesNotContain("log: AppCenter", phone.Log);
            }
        }

        [Fact]
        public void PurchasePlusShowsPriceAlertsWhenUnpaidAndNotRightNowCloses()
        {
            using var phone = OpenMore();

            phone.Run("tap Upgrade to CalKj Plus");
            Assert.Contains("Button#PurchasePlusButton \"Upgrade for $2.99\"", phone.Screen());
            // With the default store the purchase fails: the tap is logged, an Error alert
            // appears, and after OK the advertising page stays open with Plus still unpaid.
            var tapped = phone.Run("tap PurchasePlusButton");
            Assert.Contains("log: Firebase event TappedPurchasePlus", tapped);
            Assert.Contains("ALERT \"Error\"", tapped);
            phone.Run("tap OK");
            Assert.Contains("(PurchasePlusAdvertisingPage)", phone.Screen());
            Assert.False(phone.Invoke(() => Settings.HasPurchasedPlus));
            Assert.Contains("(MorePage)", phone.Run("tap Not right now"));
        }

        [Fact]
        public void CalculatorDisplaysOpenPurchasePlusAndEveryTimerFrequencyCountsDown()
        {
            using var phone = Phones.Start();
            // The app starts on the calculator, which counts as its first display; with these
            // values the advertising page comes on the second display without a countdown and on
            // the fourth with a two-second disabled cancel button.
            phone.Invoke(() =>
            {
                Settings.CalculatorLoadDisplayAdFrequency = 2;
                Settings.PurchasePlusAdEnableTimerFrequency = 4;
                Settings.SecondsBeforeEnablingCancelOnAdScreen = 2;
            });

            phone.Run("menu");
            var second = phone.Run("tap Calculator");
            Assert.Contains("(PurchasePlusAdvertisingPage)", second);
            Assert.DoesNotContain("(disabled)", second);
            Assert.Contains("(CalculatorPage)", phone.Run("tap Not right now")); // third display
            phone.Run("menu");
            var fourth = phone.Run("tap Calculator");
            // The cancel button shows the seconds left and stays disabled while they run.
            Assert.Contains("Button#CancelButton \"Not right now (2)\" (disabled)", fourth);
            // Back is ignored during the countdown, so the advertising page is still shown.
            Assert.Contains("(PurchasePlusAdvertisingPage)", phone.Run("back"));
            // After 3.5 seconds, more than the two set, the button is enabled without a count and
            // back closes the page.
            var counted = phone.Run("wait 3.5");
            Assert.Contains("Button#CancelButton \"Not right now\"", counted);
            Assert.DoesNotContain("(disabled)", counted);
            Assert.Contains("(CalculatorPage)", phone.Run("back"));
        }

        [Fact]
        public void PayingStorePurchaseSetsPlusClosesAndCalculatorRecalculates()
        {
            using var phone = Phones.Start();
            phone.Run("type InputValueEntry 1000");
            // With 1000 entered and no Plus, the exercise line hides the minutes behind question
            // marks.
            Assert.Equal("Walking for ?? minutes", phone.Text("ExerciseLabel"));
            phone.Run("tap PlusAdLabel");
            try
            {
                CrossInAppBilling.Current = new PayingStore();
                // The paying store returns a Purchased item, so the page closes to the calculator
                // with a success message.
                var bought = phone.Run("tap PurchasePlusButton");
                Assert.Contains("HUD success \"Thank you! CalKj Plus is active.", bought);
                Assert.Contains("(CalculatorPage)", bought);
            }
            finally
            {
                CrossInAppBilling.Current = new InAppBillingImplementation();
            }
            Assert.True(phone.Invoke(() => Settings.HasPurchasedPlus));
            // The label changes from the question marks to Not available, showing the calculator
            // recalculated once Plus was set.
            Assert.Equal("Not available", phone.Text("ExerciseLabel"));
        }

        [Theory]
        [InlineData("Rate now", "market://details?id=com.example.app")]
        [InlineData("Remind me later", null)]
        [InlineData("Don't ask again", null)]
        public void RatePromptShowsOnCalculatorAndEachButtonActs(string button, string intent)
        {
            using var phone = Phones.Start();
            // Five launches and a reminder date an hour in the past make the prompt due when the
            // calculator opens.
            phone.Invoke(() =>
            {
                Settings.RunCount = 5;
                Settings.NextRatingReminderDate = DateTime.Now.AddHours(-1);
            });
            phone.Run("menu");
            var shown = phone.Run("tap Calculator");
            Assert.Contains("DIALOG \"Rate this app\"", shown);
            Assert.Contains("[\"Don't ask again\", \"Remind me later\", \"Rate now\"]", shown);

            var tapped = phone.Run("tap " + button);
            // Only Rate now opens the store page; the other two answers send no intent.
            if (intent != null)
                Assert.Contains("INTENT android.intent.action.VIEW data=" + intent, tapped);
            // Only Rate now unlocks the bonus, and every answer moves the next reminder to about
            // 72 hours ahead, checked with an hour's margin each way.
            Assert.Equal(button == "Rate now", phone.Invoke(() => Settings.RateAppBonusUnlocked));
            var next = phone.Invoke(() => Settings.NextRatingReminderDate);
            Assert.InRange(next, DateTime.Now.AddHours(71), DateTime.Now.AddHours(73));
            // Moving the date back into the past leaves only the stored answer in the way: just
            // Remind me later lets the dialog show again.
            phone.Invoke(() => Settings.NextRatingReminderDate = DateTime.Now.AddHours(-1));
            phone.Run("menu");
            var again = phone.Run("tap Calculator");
            Assert.Equal(button == "Remind me later", again.Contains("DIALOG"));
        }

        [Fact]
        public async Task RatePromptLeftWithBackAnswersNothing()
        {
            using var phone = Phones.Start();
            var service = FreshIOC.Container.Resolve<IRateAppService>();
            phone.Invoke(() =>
            {
                Settings.RunCount = 5;
                Settings.NextRatingReminderDate = DateTime.Now.AddHours(-1);
            });
            // The dialog task is started on the UI thread and not awaited, so the test can press
            // back while it is open.
            var answer = phone.Invoke(() => service.CheckAndDisplayRateDialog());
            Assert.Contains("DIALOG \"Rate this app\"", phone.Run("screen"));

            phone.Run("back");

            // Leaving with back answers no button, and the pending task must end with NA within
            // five seconds.
            Assert.Equal(PromptRateAppResult.NA, await answer.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        /// <summary>
        /// Five launches with a past date prompt; four launches are too few; a future date blocks;
        /// of the stored answers only RemindMeLater allows another prompt.
        /// </summary>
        [Theory]
        [InlineData(5, -1, PromptRateAppResult.NA, true)]
        [InlineData(4, -1, PromptRateAppResult.NA, false)]
        [InlineData(9, 1, PromptRateAppResult.NA, false)]
        [InlineData(9, -1, PromptRateAppResult.RemindMeLater, true)]
        [InlineData(9, -1, PromptRateAppResult.RateApp, false)]
        [InlineData(9, -1, PromptRateAppResult.DontAskAgain, false)]
        public async Task ShouldPromptToRateNeedsLaunchesPassedDateAndNoFinalAnswer(int runCount, int hoursToReminder, PromptRateAppResult last, bool expected)
        {
            using var phone = Phones.Start();
            var service = (BaseRateAppService)FreshIOC.Container.Resolve<IRateAppService>();
            phone.Invoke(() =>
            {
                Settings.RunCount = runCount;
                Settings.NextRatingReminderDate = DateTime.Now.AddHours(hoursToReminder);
                Settings.LatestRatingSavePromptResult = last;
            });

            // LaunchesUntilPrompt is five, so a RunCount of 5 is the lowest that qualifies.
            Assert.Equal(5, service.LaunchesUntilPrompt);
            Assert.Equal(expected, await phone.Invoke(() => service.ShouldPromptToRate()));
        }

        [Fact]
        public async Task ExportDatabaseZipsUserDatabaseAndOpensShareSheet()
        {
            using var phone = Phones.Start();

            Assert.True(await phone.Invoke(() => FreshIOC.Container.Resolve<IExportService>().ExportDatabase()));

            var documents = Path.Combine(phone.DataDir, "Documents");
            // Exactly one zip with the CalKjDatabase_ prefix must be in DbExport, and the
            // temporary folder must be gone afterwards.
            var zip = Directory.GetFiles(Path.Combine(documents, "DbExport"), "CalKjDatabase_*.zip").Single();
            Assert.False(Directory.Exists(Path.Combine(documents, "DbExportTemp")));
            var unzipped = Path.Combine(phone.DataDir, "unzipped");
            // The archive is unpacked and opened with SQLite to show it holds the database with
            // more than ten exercise rows.
            ZipFile.ExtractToDirectory(zip, unzipped);
            using (var db = new SQLiteConnection(Path.Combine(unzipped, "calkj.db")))
                Assert.True(db.ExecuteScalar<int>("select count(*) from ExerciseItem") > 10);
            // The share sheet gets the zip's file URI as its stream, under a Send chooser.
            Assert.Contains($"INTENT android.intent.action.SEND type=application/zip extras={{android.intent.extra.STREAM=file://{zip}}} chooser=\"Send\"", phone.Log);
        }
    }
}
