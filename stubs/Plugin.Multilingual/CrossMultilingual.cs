// Stand-in for Plugin.Multilingual: the device's culture ("device.locale", else the process UI culture).
using System;
using System.Globalization;

namespace Plugin.Multilingual
{
    public interface IMultilingual
    {
        CultureInfo DeviceCultureInfo { get; }
        CultureInfo CurrentCultureInfo { get; }
    }

    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new DeviceMultilingual();
    }

    class DeviceMultilingual : IMultilingual
    {
        public CultureInfo DeviceCultureInfo => AppContext.GetData("device.locale") is string name
            ? new CultureInfo(name)
            : CultureInfo.CurrentUICulture;

        /// <summary>
        /// Always the device culture here; the plugin lets the app set it.
        /// </summary>
        public CultureInfo CurrentCultureInfo => DeviceCultureInfo;
    }
}
