// Stand-in for the Plugin.DeviceInfo package: the values of this machine, with the platform
// taken from Xamarin.Forms' Device.RuntimePlatform.
using System;
using System.IO;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public class DeviceInfo
    {
        public string Id => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        /// <summary>
        /// Gives this machine's name, while the plugin gives the device's hardware model.
        /// </summary>
        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.VersionString;

        public Version VersionNumber => Environment.OSVersion.Version;

        public Platform Platform => Enum.TryParse(Xamarin.Forms.Device.RuntimePlatform, out Platform platform) ? platform : Platform.Unknown;
    }

    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }
}
