namespace IxvoVel.Models
{
    /// <summary>
    /// One prize as PrizePage shows it; PrizeImage is a file name under the service's Images/.
    /// </summary>
    public class PrizeModel
    {
        public int PrizeID { get; set; }
        public string PrizeTitle { get; set; }
        public string PrizeImage { get; set; }
        public string PrizeDescription { get; set; }
    }
}
