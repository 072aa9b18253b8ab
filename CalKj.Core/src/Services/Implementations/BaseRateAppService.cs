/*
 * Decides when to ask the user to rate the app and records the answer, keeping all progress in the
 * shared Settings store. AppStartup counts launches and sets the first reminder date.
 * CheckAndDisplayRateDialog asks ShouldPromptToRate and, if allowed, shows the subclass's dialog.
 * The response comes back through SavePromptResult or RateApp, which save it with the app version,
 * push the next reminder out and log it to analytics. AppStartup should run first: an unset
 * reminder date is DateTime.MinValue, which never blocks the date check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using FreshMvvm;
using CalKj.Core.Helpers;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Utilities;
using Xamarin.Forms;
using CalKj.Core;

namespace CalKj.Core.Services.Implementations
{
    /// <summary>
    /// All platforms should inherit from this class rather than relying upon the interface (IRateAppService)
    /// </summary>
    public abstract class BaseRateAppService : IRateAppService
    {
        protected readonly string FirstLaunchDateKey;
        protected readonly string RunCountKey;
        protected readonly string SavePromptResultKey;
        protected readonly string NextReminderDate;

        public abstract Task<PromptRateAppResult> ShowPromptRateDialog ();

        public BaseRateAppService (string appId, string appName, string appVersion, bool promptForEachNewVersion = false)
        {
            AppId = appId;
            AppName = appName;
            AppVersion = appVersion;
            PromptAgainForEachNewVersion = promptForEachNewVersion;

            // Keys are prefixed with the app id, plus the version when prompting per version:
            // AppId "abc" and version "1.2" give "abc-1.2-RunCount", otherwise "abc-RunCount".
            var appVersionPart = AppId ?? "";
            if (PromptAgainForEachNewVersion) {
                appVersionPart = AppId + "-" + AppVersion;
            }

            FirstLaunchDateKey = appVersionPart + "-FirstLaunch";
            RunCountKey = appVersionPart + "-RunCount";
            SavePromptResultKey = appVersionPart + "-SavePromptResult";
            NextReminderDate = appVersionPart + "-NextReminderDate";
        }

        public string AppId { get; set; }

        public string AppVersion { get; set; }

        public string AppName { get; set; }

        public bool PromptAgainForEachNewVersion { get; set; }

        /// <summary>
        /// Added to the current time once, at first startup, to set the earliest prompt date; the
        /// default of zero allows a prompt straight away.
        /// </summary>
        public virtual TimeSpan TimeUntilFirstPrompt { get; set; }

        /// <summary>
        /// Minimum Settings.RunCount before a prompt; the default of zero sets no launch threshold.
        /// </summary>
        public virtual int LaunchesUntilPrompt { get; set; }

        /// <summary>
        /// Pushes the next reminder this far past each saved response, whatever that response was.
        /// </summary>
        public virtual TimeSpan TimeToSnoozeReminderFor { get; set; }

        public virtual string TitleText { get; set; }

        public virtual string MessageText { get; set; }

        public virtual string RateAppText { get; set; }

        public virtual string RemindMeLaterText { get; set; }

        public virtual string DontAskAgainText { get; set; }

        /// <summary>
        /// Only records a RateApp response, with its bonus unlock and snooze; it needs AppId but
        /// does not use it further here.
        /// </summary>
        public virtual async Task RateApp ()
        {
            if (string.IsNullOrEmpty (AppId)) {
                throw new ArgumentException ("AppId must be set before calling RateApp()");
            }

            await SavePromptResult (PromptRateAppResult.RateApp);
        }

        public virtual async Task SavePromptResult (PromptRateAppResult result)
        {
            try {
                if (result == PromptRateAppResult.RateApp) {
                    Settings.RateAppBonusUnlocked = true;
                }

                Settings.LatestRatingSavePromptResult = result;
                // The stored version lets ShouldPromptToRate tell whether a saved answer belongs
                // to the running version.
                Settings.LatestRatingSavePromptResultVersion = await FreshIOC.Container.Resolve<IAppService> ().GetAppVersion ();

                // next reminder
                Settings.NextRatingReminderDate = DateUtils.CurrentDateTime ().Add (TimeToSnoozeReminderFor);

                await FreshIOC.Container.Resolve<IAnalyticsService> ().LogEvent (AnalyticsEvents.AutoPromptRateApp, new Dictionary<string, string>() { { AnalyticsParameters.AutoPromptRateResponse, result.ToString () } });
            } catch (Exception ex) {
                Logging.LogError (ex);
            }
        }

        public virtual async Task<PromptRateAppResult> CheckAndDisplayRateDialog ()
        {
            try {
                // Any exception in the check or the dialog is logged and reported as NA, the same
                // result as showing no prompt.
                if (await ShouldPromptToRate ()) {
                    Logging.Log ("Displaying rate dialog", LogLevel.Debug);
                    return await ShowPromptRateDialog ();
                }
            } catch (Exception ex) {
                Logging.LogError (ex);
            }

            return PromptRateAppResult.NA;
        }

        public virtual Task AppStartup ()
        {
            try {
                // MinValue marks a reminder date that was never set, so the first-prompt delay is
                // applied only on the first startup.
                if (Settings.NextRatingReminderDate == DateTime.MinValue) {
                    Settings.NextRatingReminderDate = DateUtils.CurrentDateTime ().Add (TimeUntilFirstPrompt);
                }
                // Counts every call, so it must run once per launch for LaunchesUntilPrompt to
                // mean launches.
                Settings.RunCount = Settings.RunCount + 1;
            } catch (Exception ex) {
                Logging.LogError (ex);
            }

            return Task.FromResult (0);
        }

        public async Task<bool> ShouldPromptToRate ()
        {
            Logging.Log (string.Format ("Settings.NextRatingReminderDate: {0}",
                Settings.NextRatingReminderDate), LogLevel.Debug);

            Logging.Log (string.Format ("LaunchesUntilPrompt: {0}",
                LaunchesUntilPrompt), LogLevel.Debug);

            Logging.Log (string.Format ("Settings.RunCount: {0}",
                Settings.RunCount), LogLevel.Debug);

            Logging.Log (string.Format ("Settings.LatestRatingSavePromptResult: {0}",
                Settings.LatestRatingSavePromptResult), LogLevel.Debug);

            // Both gates must pass: with LaunchesUntilPrompt 5 and RunCount 4 no prompt shows,
            // however late the date.
            if (DateUtils.CurrentDateTime () < Settings.NextRatingReminderDate || Settings.RunCount < LaunchesUntilPrompt) {
                return false;
            }

            var currentVersion = await FreshIOC.Container.Resolve<IAppService> ().GetAppVersion ();
            Logging.Log ("currentVersion: " + currentVersion, LogLevel.Debug);
            // In per-version mode a DontAskAgain or RateApp answer blocks only while the saved
            // version matches the running one; a new version prompts again.
            if (PromptAgainForEachNewVersion && Settings.LatestRatingSavePromptResultVersion == currentVersion) {
                if (Settings.LatestRatingSavePromptResult == PromptRateAppResult.DontAskAgain || Settings.LatestRatingSavePromptResult == PromptRateAppResult.RateApp) {
                    return false;
                }
            }

            // Otherwise either answer blocks for good; any other saved result prompts again once
            // both gates pass.
            if (!PromptAgainForEachNewVersion && (Settings.LatestRatingSavePromptResult == PromptRateAppResult.DontAskAgain || Settings.LatestRatingSavePromptResult == PromptRateAppResult.RateApp)) {
                return false;
            }
            return true;
        }
    }
}
