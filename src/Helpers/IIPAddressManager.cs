/*
 * Contract for a single call that returns an IP address as a string.
 */
namespace IxvoVel.Helpers
{

    public interface IIPAddressManager
    {
        string GetIPAddress();
    }
}
