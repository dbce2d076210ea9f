namespace IxvoVel.Models
{
    /// <summary>
    /// One answer offered for a game question. IsSelected is set on the device by the switch of a
    /// multiple choice question.
    /// </summary>
    public class CurrentQuestionAnswersModel
    {
        public int AnswerID { get; set; }
        public string Answer { get; set; }
        public bool IsSelected { get; set; }
    }
}
