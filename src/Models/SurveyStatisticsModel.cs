/*
 * Answer counts for a survey question. NumberOfAnswers and TotalAnswers are ints, so a percentage
 * needs decimal math, because integer division makes 3/12 equal 0.
 */
namespace IxvoVel.Models
{
    public class SurveyStatisticsModel
    {
        public int SurveyID { get; set; }
        public int QuestionID { get; set; }
        public int SurveyExerciseID { get; set; }
        public int AnswerID { get; set; }
        public string Answer { get; set; }
        public string Question { get; set; }
        public int NumberOfAnswers { get; set; }
        public int TotalAnswers { get; set; }
    }

}
