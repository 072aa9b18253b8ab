/*
 * Reads the installed package's version data from the Android package manager and reports the app
 * version in three forms. Each method looks up package info for the app's own package name with no
 * extra flags and wraps the answer in a completed task. Two of the methods log failures and return
 * an empty string, but the short-version method lets lookup exceptions reach the caller.
 */
using System.Threading.Tasks;
using CalKj.Core.Services.Contracts;
using CalKj.Droid.Services;
using CalKj.Core;
using Android.Content;
using System;

namespace CalKj.Droid.Services
{
    public class AppService_Android : IAppService
    {
        private Context _context;

        public AppService_Android(Context context)
        {
            _context = context;
        }

        public Task<string> GetAppVersion()
        {
            try
            {
                var info = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
                // VersionCode is the integer build number, so build 42 yields "42".
                return Task.FromResult(info.VersionCode.ToString());
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                return Task.FromResult(string.Empty);
            }
        }

        public Task<string> GetShortAppVersion()
        {
            // Unlike the other two methods, this one has no try/catch, so a failed lookup throws
            // to the caller.
            return Task.FromResult(_context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionName);
        }

        public Task<string> GetFormattedAppVersion()
        {
            try
            {
                var info = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
                // A null version name becomes empty, so the build suffix is still produced, giving
                // " (build 42)".
                string version = info.VersionName ?? "";
                // For example, version name "1.2.3" with code 42 gives "1.2.3 (build 42)".
                version += $" (build {info.VersionCode})";
                return Task.FromResult(version);
            }
            catch (Exception ex)
            {
                Logging.LogError(ex);
                return Task.FromResult(string.Empty);
            }
        }
    }
}
