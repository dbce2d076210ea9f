namespace IxvoVel.Models
{
    /// <summary>
    /// A prize of a game with the student who holds its place. HeroImage and RowVisible are set on
    /// the device; RowVisible hides the winner part of a prize that nobody holds yet.
    /// </summary>
    public class GamePrizeModel
    {
        public int PrizeID { get; set; }
        public string PrizeName { get; set; }
        public string PrizeImage { get; set; }
        public int WinnerID { get; set; }
        public string WinnerFullName { get; set; }
        public string UserName { get; set; }
        public int WinnerImage { get; set; }
        public string WinnerHairColor { get; set; }
        public string Score { get; set; }

        public string HeroImage { get; set; }
        public bool RowVisible { get; set; }
    }
}
