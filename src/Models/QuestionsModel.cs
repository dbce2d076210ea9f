namespace IxvoVel.Models
{
    /// <summary>
    /// A question text with the texts of its answers.
    /// </summary>
    public class QuestionsModel
    {
        public string Question { get; set; }
        public string[] Answers { get; set; }

        public QuestionsModel(string question, string[] answers)
        {
            Question = question;
            Answers = answers;
        }
    }
}
