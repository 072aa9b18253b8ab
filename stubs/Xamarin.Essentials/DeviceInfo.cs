// Stand-in for Xamarin.Essentials' DeviceInfo: the stand-in phone, an Android phone whose maker and
// model come from "device.manufacturer" and "device.model".
using System;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Virtual
    }

    public enum DevicePlatform
    {
        Android
    }

    public enum DeviceIdiom
    {
        Phone,
        Tablet
    }

    public static class DeviceInfo
    {
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Manufacturer => AppContext.GetData("device.manufacturer") as string ?? "Stand-in";
        public static string Model => AppContext.GetData("device.model") as string ?? "Phone";
    }
}
