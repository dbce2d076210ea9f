namespace IxvoVel.Models
{
    /// <summary>
    /// One news item and whether the student has read it. Color and Image are set on the device
    /// from the status.
    /// </summary>
    public class NewsModel
    {
        public int NewID { get; set; }
        public string NewTitle { get; set; }
        public string NewDescription { get; set; }
        public string SentDate { get; set; }
        public NewStatus Status { get; set; }

        public string Color { get; set; }
        public string Image { get; set; }

        public enum NewStatus
        {
            Sent,
            Read
        }
    }
}
