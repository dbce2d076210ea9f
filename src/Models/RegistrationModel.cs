/*
 * Describes one device registration: ids, device model, version name and number, platform, IP
 * address, device id, tag and type. Timestamp is held as a string rather than a DateTime.
 */
using System;

namespace IxvoVel.Models
{
    public class RegistrationModel
    {
	public int RegistrationID { get; set; }
        public int UserID { get; set; }
        public string DeviceModel { get; set; }
        public string Version { get; set; }
        public string VersionNumber { get; set; }
        public string Platform { get; set; }
        public string IpAddress { get; set; }
        public string DeviceID { get; set; }
        public string Tag { get; set; }
        public string Type { get; set; }
        public string Timestamp { get; set; }
    }
}
