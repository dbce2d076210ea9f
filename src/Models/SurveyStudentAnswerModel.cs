/*
 * A student's answer to one survey question, keyed by student, survey, survey exercise and
 * question ids, with the answer text and a string timestamp.
 */
namespace IxvoVel.Models
{
    public class SurveyStudentAnswerModel
    {
        public int SurveyStudentAnswerID { get; set; }
        public int StudentID { get; set; }
        public int SurveyID { get; set; }
        public int SurveyExerciseID { get; set; }
        public int QuestionID { get; set; }
        public string Answer { get; set; }
        public string TimeStamp { get; set; }
    }
}
