/*
 * Record of one quiz answer: student, quiz, level, exercise and question ids, the answer text, a
 * correctness flag, decimal points, a string timestamp and a question count.
 */
namespace IxvoVel.Models
{
    public class StudentAnswerModel
    {
	public int StudentID { get; set; }
        public int QuizID { get; set; }
        public int LevelID { get; set; }
	public int ExerciseID { get; set; }
        public int QuestionID { get; set; }
        public string Answer { get; set; }
        public bool IsCorrect { get; set; }
        public decimal Points { get; set; }
        public string TimeStamp { get; set; }
	public int NumberOfQuestions { get; set; }
    }
}
