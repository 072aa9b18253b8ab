// Stand-in for Plugin.Connectivity: the device's network state (connected unless "device.offline").
using System;

namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();
    }

    class DeviceConnectivity : IConnectivity
    {
        public bool IsConnected => !(AppContext.GetData("device.offline") is bool offline && offline);
    }
}
