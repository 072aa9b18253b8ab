using System;
using System.IO;
using Device;
using Xamarin.Forms;

// One stand-in phone at a time: the app's platform and libraries are process-wide.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CalKj.Tests
{
    static class Phones
    {
        public static string NewDataDir() =>
            Path.Combine(Path.GetTempPath(), "calkj-test-" + Guid.NewGuid().ToString("N"));

        // Starts the app on a phone; offline unless a test needs the network.
        public static Phone Start(string dataDir = null, string locale = null, bool offline = true)
        {
            var phone = new Phone(dataDir ?? NewDataDir(), locale, offline);
            phone.Start();
            return phone;
        }

        // The text of a named element on the shown screen, e.g. Label#ResultLabel "..." gives ...
        public static string Text(this Phone phone, string name)
        {
            foreach (var line in phone.Screen().Split('\n'))
            {
                var trimmed = line.Trim();
                if (trimmed.Contains("#" + name + " \""))
                {
                    var start = trimmed.IndexOf('"') + 1;
                    return trimmed.Substring(start, trimmed.IndexOf('"', start) - start);
                }
            }
            return null;
        }

        public static string Preferences(this Phone phone) =>
            File.ReadAllText(Path.Combine(phone.DataDir, "shared_prefs", "CalKj.xml"));

        public static T PageModel<T>(this Phone phone) where T : class =>
            phone.Invoke(() => (Xamarin.Forms.Application.Current.MainPage as MasterDetailPage)?.Detail is NavigationPage nav
                ? nav.CurrentPage.BindingContext as T : null);
    }
}
