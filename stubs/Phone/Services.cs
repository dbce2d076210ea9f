// Stand-in for the DependencyService implementations a platform head of the app registers:
// IAudio (plays nothing, but keeps and reports what is playing), IIPAddressManager (this
// machine's address) and IInfoService (package, version and screen of the phone).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using IxvoVel.Helpers;
using Xamarin.Forms;

namespace IxvoVel.Phone
{
    public class Audio : IAudio
    {
        public static Action<string> Report = Console.WriteLine;

        string playing;

        public void PlayAudioFile(string fileName, bool loop)
        {
            playing = fileName;
            Report("audio: playing " + fileName + (loop ? " (loop)" : ""));
        }

        public void PlayerStop() => Halt("stopped");

        public void PlayerPause() => Halt("paused");

        public bool PlayerHasSound() => playing != null;

        void Halt(string how)
        {
            if (playing != null)
                Report("audio: " + how + " " + playing);
            playing = null;
        }
    }

    public class IPAddressManager : IIPAddressManager
    {
        public string GetIPAddress()
        {
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address != null ? address.Address.ToString() : "127.0.0.1";
        }
    }

    public class InfoService : IInfoService
    {
        public string PackageName => "com.ixvovel.app";
        public string AppVersionName => "1.0";
        public string AppVersionCode => "1";
        public string DeviceScreenWidth => Device.Info.PixelScreenSize.Width.ToString();
        public string DeviceScreenHeight => Device.Info.PixelScreenSize.Height.ToString();
    }
}
