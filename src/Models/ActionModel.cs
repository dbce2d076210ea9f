namespace IxvoVel.Models
{
    /// <summary>
    /// One action of a user on a device, posted when the app starts: who did it, and the device,
    /// app version and screen it was done on.
    /// </summary>
    public class ActionModel
    {
        public Actions Action { get; set; }
        public Roles Role { get; set; }
        public int UserID { get; set; }
        public string IpAddress { get; set; }
        public string Id { get; set; }
        public string DeviceModel { get; set; }
        public string Version { get; set; }
        public string VersionNumber { get; set; }
        public string Platform { get; set; }
        public string Type { get; set; }
        public string AppVersion { get; set; }
        public string DeviceScreenHeight { get; set; }
        public string DeviceScreenWidth { get; set; }

        public enum Actions
        {
            Start
        }

        public enum Roles
        {
            Student
        }
    }
}
