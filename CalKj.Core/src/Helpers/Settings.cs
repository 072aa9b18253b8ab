/*
 * Typed static accessors over the app preference store: most properties read and write
 * IAppSettingsService under a key equal to their own name, returning a fallback when nothing is
 * stored. The service is resolved lazily from FreshIOC, so the container must have it registered
 * before any property is first touched. Values fall into general counters, user preferences,
 * remotely configured limits and rating-prompt state; two private helpers store and read values as
 * JSON strings instead.
 */
using System;
using CalKj.Core.Services.Contracts;
using FreshMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CalKj.Core.Extensions;

namespace CalKj.Core.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// ExecutionAndPublication makes concurrent first accesses share a single resolution; if
        /// resolution throws, Lazy caches that exception and rethrows it on every later access.
        /// </summary>
        static Lazy<IAppSettingsService> AppSettings = new Lazy<IAppSettingsService>(() => FreshIOC.Container.Resolve<IAppSettingsService>(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        //general
        public static void Clear() => AppSettings.Value.Clear();

        /// <summary>
        /// The key is nameof(RunCount), so renaming a property silently changes its key and the
        /// previously stored value is no longer read.
        /// </summary>
        public static int RunCount
        {
            get => AppSettings.Value.GetAppPreference<int>(nameof(RunCount), 0);
            set { AppSettings.Value.SaveAppPreference(nameof(RunCount), value); }
        }

        public static int CalculatorDisplayCount
        {
            get => AppSettings.Value.GetAppPreference<int>(nameof(CalculatorDisplayCount), 0);
            set { AppSettings.Value.SaveAppPreference(nameof(CalculatorDisplayCount), value); }
        }

        //Preferences
        public static bool HasPurchasedPlus
        {
            get => AppSettings.Value.GetAppPreference<bool>(nameof(HasPurchasedPlus), false);
            set => AppSettings.Value.SaveAppPreference(nameof(HasPurchasedPlus), value);
        }

        public static bool AllowAnonymousUsageStats
        {
            // Defaults to true, so an unset preference counts as allowed.
            get => AppSettings.Value.GetAppPreference(nameof(AllowAnonymousUsageStats), true);
            set => AppSettings.Value.SaveAppPreference(nameof(AllowAnonymousUsageStats), value);
        }

        public static bool HasRunFirstTimeSetup
        {
            get => AppSettings.Value.GetAppPreference(nameof(HasRunFirstTimeSetup), false);
            set => AppSettings.Value.SaveAppPreference(nameof(HasRunFirstTimeSetup), value);
        }


        // RemoteConfig
        public static int CalculatorLoadDisplayAdFrequency
        {
            // Remote-config values fall back to Constants defaults until something saves a value.
            get => AppSettings.Value.GetAppPreference<int>(nameof(CalculatorLoadDisplayAdFrequency), Constants.CalculatorLoadDisplayAdFrequencyDefault);
            set => AppSettings.Value.SaveAppPreference(nameof(CalculatorLoadDisplayAdFrequency), value);
        }

        public static int PurchasePlusAdEnableTimerFrequency
        {
            get => AppSettings.Value.GetAppPreference<int>(nameof(PurchasePlusAdEnableTimerFrequency), Constants.PurchasePlusAdEnableTimerFrequencyDefault);
            set => AppSettings.Value.SaveAppPreference(nameof(PurchasePlusAdEnableTimerFrequency), value);
        }

        public static double SecondsBeforeEnablingCancelOnAdScreen
        {
            get => AppSettings.Value.GetAppPreference<double>(nameof(SecondsBeforeEnablingCancelOnAdScreen), Constants.SecondsBeforeEnablingCancelOnAdScreenDefault);
            set => AppSettings.Value.SaveAppPreference(nameof(SecondsBeforeEnablingCancelOnAdScreen), value);
        }

        public static int UpdateConfigFrequencyHours
        {
            // 168 hours is 7 days.
            get => AppSettings.Value.GetAppPreference<int>(nameof(UpdateConfigFrequencyHours), 168);
            set => AppSettings.Value.SaveAppPreference(nameof(UpdateConfigFrequencyHours), value);
        }

        public static DateTime RemoteConfigLastUpdated
        {
            // Unlike FirstLaunchDate and NextRatingReminderDate, the fallback here is a fixed
            // constant date rather than DateTime.MinValue.
            get => AppSettings.Value.GetAppPreference<DateTime>(nameof(RemoteConfigLastUpdated), new DateTime(2018, 1, 1));
            set => AppSettings.Value.SaveAppPreference(nameof(RemoteConfigLastUpdated), value);
        }

        public static bool UseMockPurchasing
        {
            // Always false; the setter discards assigned values, so writes have no effect and
            // nothing is stored.
            get => false;
            set { }
        }

        public static bool TraceSQLToLog
        {
            // Same as UseMockPurchasing: a constant false with a no-op setter.
            get => false;
            set { }
        }

        public static DateTime FirstLaunchDate
        {
            // DateTime.MinValue marks not yet saved; DateExtensions.IsDefault treats it as
            // default, so ToFormattedDateTime renders it as the nullValue text.
            get => AppSettings.Value.GetAppPreference<DateTime>(nameof(FirstLaunchDate), DateTime.MinValue);
            set => AppSettings.Value.SaveAppPreference(nameof(FirstLaunchDate), value);
        }

        public static int AppRunCount
        {
            // A separate key from RunCount, so the two counters are stored independently.
            get => AppSettings.Value.GetAppPreference<int>(nameof(AppRunCount), 0);
            set => AppSettings.Value.SaveAppPreference(nameof(AppRunCount), value);
        }

        public static Services.Contracts.PromptRateAppResult LatestRatingSavePromptResult
        {
            // Reads PromptRateAppResult.NA until a result has been saved.
            get => AppSettings.Value.GetAppPreference<Services.Contracts.PromptRateAppResult>(nameof(LatestRatingSavePromptResult), Services.Contracts.PromptRateAppResult.NA);
            set => AppSettings.Value.SaveAppPreference(nameof(LatestRatingSavePromptResult), value);
        }

        public static string LatestRatingSavePromptResultVersion
        {
            // Empty string until a version is saved.
            get => AppSettings.Value.GetAppPreference<string>(nameof(LatestRatingSavePromptResultVersion), string.Empty);
            set => AppSettings.Value.SaveAppPreference(nameof(LatestRatingSavePromptResultVersion), value);
        }

        public static DateTime NextRatingReminderDate
        {
            // The MinValue fallback means any comparison with the current time finds the reminder
            // date already passed.
            get => AppSettings.Value.GetAppPreference<DateTime>(nameof(NextRatingReminderDate), DateTime.MinValue);
            set => AppSettings.Value.SaveAppPreference(nameof(NextRatingReminderDate), value);
        }

        public static bool RateAppBonusUnlocked
        {
            get => AppSettings.Value.GetAppPreference(nameof(RateAppBonusUnlocked), false);
            set => AppSettings.Value.SaveAppPreference(nameof(RateAppBonusUnlocked), value);
        }

        public static bool PromptRateEachVersion
        {
            get => AppSettings.Value.GetAppPreference(nameof(PromptRateEachVersion), false);
            set => AppSettings.Value.SaveAppPreference(nameof(PromptRateEachVersion), value);
        }

        public static int HoursUntilFirstPrompt
        {
            // 120 hours is 5 days.
            get => AppSettings.Value.GetAppPreference(nameof(HoursUntilFirstPrompt), 120);
            set => AppSettings.Value.SaveAppPreference(nameof(HoursUntilFirstPrompt), value);
        }

        public static int HoursToSnoozeReminderFor
        {
            // 72 hours is 3 days.
            get => AppSettings.Value.GetAppPreference(nameof(HoursToSnoozeReminderFor), 72);
            set => AppSettings.Value.SaveAppPreference(nameof(HoursToSnoozeReminderFor), value);
        }

        public static int LaunchesUntilPromptRate
        {
            get => AppSettings.Value.GetAppPreference(nameof(LaunchesUntilPromptRate), 5);
            set => AppSettings.Value.SaveAppPreference(nameof(LaunchesUntilPromptRate), value);
        }

        public static bool AdsEnabled
        {
            // Ads count as enabled until false is saved.
            get => AppSettings.Value.GetAppPreference(nameof(AdsEnabled), true);
            set => AppSettings.Value.SaveAppPreference(nameof(AdsEnabled), value);
        }

        public static bool LegacyUserSettingsUpgraded
        {
            get => AppSettings.Value.GetAppPreference(nameof(LegacyUserSettingsUpgraded), false);
            set => AppSettings.Value.SaveAppPreference(nameof(LegacyUserSettingsUpgraded), value);
        }

        public static bool HasPerformedOct2019Upgrade
        {
            get => AppSettings.Value.GetAppPreference(nameof(HasPerformedOct2019Upgrade), false);
            set => AppSettings.Value.SaveAppPreference(nameof(HasPerformedOct2019Upgrade), value);
        }

        private static void SetSerializedValue<T>(string key, T? value) where T : struct
        {
            // Enums are written as their member names through StringEnumConverter, and a null
            // value becomes the JSON text null.
            var jsonSettings = new JsonSerializerSettings();
            jsonSettings.Converters.Add(new StringEnumConverter());
            jsonSettings.NullValueHandling = NullValueHandling.Include;
            jsonSettings.StringEscapeHandling = StringEscapeHandling.Default;
            var json = JsonConvert.SerializeObject(value, jsonSettings);

            // The JSON string is stored under the given key through the same preference service
            // the properties use.
            AppSettings.Value.SaveAppPreference(key, json);
        }

        private static T GetSerializedValue<T>(string key, T defaultValue)
        {
            string value = AppSettings.Value.GetAppPreference(key, "");

            // Nothing stored, or an empty string, returns the caller's default without parsing.
            if (value.IsNullOrEmpty())
                return defaultValue;


            var jsonSettings = new JsonSerializerSettings();
            // StringEnumConverter here lets enum names written by SetSerializedValue be read back
            // into enum members.
            jsonSettings.Converters.Add(new StringEnumConverter { CamelCaseText = true });

            // Text that is not valid JSON for T makes DeserializeObject throw; no default is
            // substituted here.
            return JsonConvert.DeserializeObject<T>(value, jsonSettings);
        }
    }
}
