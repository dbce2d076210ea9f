/*
 * One answer option of a survey question, with an optional image. IsSelected and HasImage are
 * plain flags, set separately from Answer and Image.
 */
namespace IxvoVel.Models
{
    public class SurveyQuestionAnswersModel
    {
        public int QuestionID { get; set; }
        public int ExerciseType { get; set; }
        public int AnswerID { get; set; }
        public string Answer { get; set; }
        public string Image { get; set; }
        public bool IsSelected { get; set; }
        public bool HasImage { get; set; }
    }
}
