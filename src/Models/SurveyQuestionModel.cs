/*
 * One survey question with its survey, exercise and question ids, exercise type and survey title,
 * plus progress fields: CurrentQuestion, NumberOfQuestions and IsFinished.
 */
namespace IxvoVel.Models
{
    public class SurveyQuestionModel
    {
	public int SurveyID { get; set; } 
        public int SurveyExerciseID { get; set; }
        public int ExerciseType { get; set; }
        public string Question { get; set; }
        public int QuestionID { get; set; }
        public int NumberOfQuestions { get; set; }
        public int CurrentQuestion { get; set; }
        public string SurveyTitle { get; set; }
        public bool IsFinished { get; set; }
    }
}
