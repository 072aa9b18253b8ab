/*
 * Small helpers that read an embedded resource as text from the assembly that holds App, and
 * return the free app name from the resource strings.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using CalKj.Core;

namespace CalKj.Core.Utilities
{
    public static class GeneralUtils
    {
        public static string ReadAllTextFromEmbeddedResource (string file)
        {
            var assembly = typeof(App).GetTypeInfo ().Assembly;
            // file must be the full manifest resource name.
            var stream = assembly.GetManifestResourceStream (file);
            using (var reader = new System.IO.StreamReader (stream)) {
                return reader.ReadToEnd ();
            }
        }

        public static string GetAppName ()
        {
            return Resources.AppText.AppNameFree;
        }
    }
}
