namespace IxvoVel.Models
{
    /// <summary>
    /// Ranking entry. GameResults is decimal while Score and Position are strings, and the hero
    /// image appears as both int and string. LabelPosition, Image and BgColor are set on the device
    /// for the scoreboard row.
    /// </summary>
    public class WinnerModel
    {
        public int ID { get; set; }
        public int WinnerID { get; set; }
        public string WinnerFullName { get; set; }
        public int WinnerImage { get; set; }
        public string WinnerHairColor { get; set; }
        public string UserName { get; set; }
        public decimal GameResults { get; set; }
        public string FinalTimestamp { get; set; }
        public string Position { get; set; }
        public string HeroImage { get; set; }
        public string Score { get; set; }

        public string LabelPosition { get; set; }
        public string Image { get; set; }
        public string BgColor { get; set; }
    }
}
