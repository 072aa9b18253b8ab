// Stand-in for Microsoft.AppCenter: Start and SetEnabledAsync; while started and enabled, its
// services report to the device log.
using System;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static bool _started;
        static bool _enabled = true;

        internal static bool IsActive => _started && _enabled;

        public static void Start(string appSecret, params Type[] services)
        {
            _started = true;
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        internal static void Log(string line)
            => (AppContext.GetData("device.log") as Action<string> ?? Console.WriteLine)("log: AppCenter " + line);
    }
}
