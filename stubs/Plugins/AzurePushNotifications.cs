// Stand-in for the Plugin.AzurePushNotifications package: no push service is reached. A
// registration is only accepted.
namespace Plugin.AzurePushNotifications
{
    public static class PushNotificationCredentials
    {
        public static string[] Tags { get; set; }
        public static string GoogleApiSenderId { get; set; }
        public static string AzureNotificationHubName { get; set; }
        public static string AzureListenConnectionString { get; set; }
    }

    public class AzurePushNotifications
    {
        public void RegisterForAzurePushNotification()
        {
        }
    }

    public static class CrossAzurePushNotifications
    {
        public static AzurePushNotifications Current { get; } = new AzurePushNotifications();
    }
}
