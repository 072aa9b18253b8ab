/*
 * Stores app preferences as strings in a single private Android SharedPreferences file. Typed
 * values go through strings in both directions: they are saved with ToString and read back with
 * the TypeDescriptor converter for the requested type. The instance methods delegate to two static
 * helpers, which catch and log storage errors, so callers can read or write settings without an
 * instance. Clear wipes the whole file.
 */
using Android.App;
using Android.Content;
using CalKj.Core;
using CalKj.Core.Services.Contracts;
using CalKj.Droid.Services;
using System.ComponentModel;

namespace CalKj.Droid.Services
{
    public class AppSettingsService_Android : IAppSettingsService
    {
        /// <summary>
        /// Every method here opens the SharedPreferences file with this name, so changing it would
        /// hide all settings saved earlier.
        /// </summary>
        private const string StorageKeyName = "CalKj";

        public void SaveAppPreference(string preferenceKey, string preferenceValue)
        {
            AppSettingsService_Android.SaveAppPreferenceStatic(preferenceKey, preferenceValue);
        }

        public string GetAppPreference(string preferenceKey)
        {
            return AppSettingsService_Android.GetAppPreferenceStatic(preferenceKey);
        }

        public T GetAppPreference<T>(string preferenceKey)
        {
            // Falls back to default(T), which is 0 for int, false for bool and null for reference
            // types.
            return GetAppPreference<T>(preferenceKey, default(T));
        }

        public T GetAppPreference<T>(string preferenceKey, T defaultValue)
        {
            string preference = AppSettingsService_Android.GetAppPreferenceStatic(preferenceKey);
            // A missing key comes back from the static reader as an empty string, so missing,
            // empty and unreadable entries all return the default.
            if (string.IsNullOrEmpty(preference))
                return defaultValue;
            try
            {
                // The converter parses the stored text for T, so "42" becomes 42 for int. Text it
                // cannot parse, such as "abc" for int, throws, and the catch returns the default
                // instead.
                var converter = TypeDescriptor.GetConverter(typeof(T));
                return (T)converter.ConvertFrom(preference);
            }
            catch
            {
                return defaultValue;
            }
        }

        public void SaveAppPreference<T>(string preferenceKey, T preferenceValue)
        {
            // Values are stored as their ToString output, so the typed getter can read one back
            // only if T's TypeDescriptor converter can parse that text. A null value is passed on
            // as null.
            AppSettingsService_Android.SaveAppPreferenceStatic(preferenceKey, (preferenceValue != null ? preferenceValue.ToString() : null));
        }

        public static void SaveAppPreferenceStatic(string preferenceKey, string preferenceValue)
        {
            try
            {
                var sharedPref = Android.App.Application.Context.GetSharedPreferences(
                    StorageKeyName, FileCreationMode.Private);
                var sharedPrefEditor = sharedPref.Edit();
                sharedPrefEditor.PutString(preferenceKey, preferenceValue);
                // Commit writes the change synchronously before returning.
                sharedPrefEditor.Commit();
            }
            catch (System.Exception ex)
            {
                Logging.LogError(ex);
            }
        }

        public static string GetAppPreferenceStatic(string preferenceKey)
        {
            try
            {
                var sharedPref = Android.App.Application.Context.GetSharedPreferences(
                    StorageKeyName, FileCreationMode.Private);

                // An absent key returns the empty string, not null.
                return sharedPref.GetString(preferenceKey, "");
            }
            catch (System.Exception ex)
            {
                Logging.LogError(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Removes every key in the file, and unlike the static helpers it does not catch errors.
        /// </summary>
        public void Clear()
        {
            var sharedPref = Android.App.Application.Context.GetSharedPreferences(
                StorageKeyName, FileCreationMode.Private);

            var sharedPrefEditor = sharedPref.Edit();
            sharedPrefEditor.Clear();
            sharedPrefEditor.Commit();
        }
    }
}
