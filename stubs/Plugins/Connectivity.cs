// Stand-in for the Plugin.Connectivity package: the device's network state. It reads connected
// until the phone stand-in (or a test) switches it off.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
