/*
 * One student's decimal result for a level, with its own id and a timestamp kept as a string.
 */
namespace IxvoVel.Models
{
    public class StudentLevelResultModel
    {
        public int StudentLevelResultID { get; set; }
        public int StudentID { get; set; }
        public int LevelID { get; set; }
        public decimal Result { get; set; }
        public string Timestamp { get; set; }
    }

}
