/*
 * Read-only string properties for package name, app version name and code, and screen width and
 * height.
 */
namespace IxvoVel.Helpers
{
    public interface IInfoService
    {
        string PackageName { get; }
        string AppVersionName { get; }
        string AppVersionCode { get; }
        string DeviceScreenWidth { get; }
        string DeviceScreenHeight { get; }
    }
}
