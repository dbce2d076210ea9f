namespace IxvoVel.Models
{
    /// <summary>
    /// A game (quiz) as the student sees it. StartDate and EndDate are strings; the Visible flags
    /// and Color are set on the device from the status, as for SurveyModel.
    /// </summary>
    public class GameModel
    {
        public int QuizID { get; set; }
        public string GameName { get; set; }
        public string GameDescription { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public GameStatus Status { get; set; }

        public string Color { get; set; }
        public bool StartVisible { get; set; }
        public bool WinnersVisible { get; set; }
        public bool InfoVisible { get; set; }
        public bool lblExplainVisible { get; set; }
        public string lblExplain { get; set; }

        /// <summary>
        /// None is the first member (value 0), so a GameModel whose Status was never set reads as
        /// None.
        /// </summary>
        public enum GameStatus
        {
            None,
            Completed,
            Available,
            Locked,
            LockedbyDate,
            Expired
        }
    }
}
