namespace IxvoVel.Models
{
    /// <summary>
    /// One level of a game for a student. Image is set on the device from the status.
    /// </summary>
    public class LevelModel
    {
        public int LevelID { get; set; }
        public string LevelName { get; set; }
        public LevelStatus Status { get; set; }

        public string Image { get; set; }

        public enum LevelStatus
        {
            None,
            Completed,
            Available,
            Locked,
            Expired
        }
    }
}
