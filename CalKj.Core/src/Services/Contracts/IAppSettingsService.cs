/*
 * Key-value app preference store with string and generic overloads, where one generic getter also
 * takes a default value to fall back on.
 */
namespace CalKj.Core.Services.Contracts
{
    public interface IAppSettingsService
    {
        void SaveAppPreference(string preferenceKey, string preferenceValue);

        string GetAppPreference(string preferenceKey);

        T GetAppPreference<T>(string preferenceKey);

        T GetAppPreference<T>(string preferenceKey, T defaultValue);

        void SaveAppPreference<T>(string preferenceKey, T preferenceValue);
        void Clear();
    }
}
