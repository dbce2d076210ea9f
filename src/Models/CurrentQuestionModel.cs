namespace IxvoVel.Models
{
    /// <summary>
    /// The next question of a level for a student, with its place in the level. IsFinished is set
    /// once every question of the level has been answered.
    /// </summary>
    public class CurrentQuestionModel
    {
        public int QuizID { get; set; }
        public int LevelID { get; set; }
        public string LevelTitle { get; set; }
        public int ExerciseID { get; set; }
        public int ExerciseType { get; set; }
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public int NumberOfQuestions { get; set; }
        public int CurrentQuestion { get; set; }
        public bool IsFinished { get; set; }
    }
}
