namespace IxvoVel.Models
{
    /// <summary>
    /// The result of a finished level for a student; Status rates it.
    /// </summary>
    public class LevelResultsPageModel
    {
        public string LevelName { get; set; }
        public int CorrectAnswers { get; set; }
        public int InCorrectAnswers { get; set; }
        public int NumberOfQuestions { get; set; }
        public decimal Result { get; set; }
        public ResultStatus Status { get; set; }

        /// <summary>
        /// None is the first member (value 0), so a model that was never filled rates as None.
        /// </summary>
        public enum ResultStatus
        {
            None,
            Excellent,
            Good,
            Average
        }
    }
}
