// Stand-in for Microsoft.AppCenter.Analytics: tracked events go to the device log while AppCenter
// is started and enabled.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsActive)
                return;

            var props = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
            AppCenter.Log($"event {name}{props}");
        }
    }
}
