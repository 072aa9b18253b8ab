// Stand-in for Firebase.Analytics' FirebaseAnalytics: logged events and user properties go to the
// device log.
using System;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    /// <summary>
    /// Events and user properties only print to the device log or console, not Firebase.
    /// </summary>
    public sealed class FirebaseAnalytics
    {
        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();

        public void LogEvent(string name, Bundle parameters)
        {
            var props = parameters == null ? "" : " {" + string.Join(", ", parameters.KeySet().Select(k => $"{k}={parameters.GetString(k)}")) + "}";
            Log($"event {name}{props}");
        }

        public void SetUserProperty(string name, string value) => Log($"user property {name}={value}");

        static void Log(string line) => (AppContext.GetData("device.log") as Action<string> ?? Console.WriteLine)("log: Firebase " + line);
    }
}
