/*
 * Student account data. HairColor, HeroImage and TempPassword mirror Settings entries, but
 * HeroImage is an int here while Settings holds it as text defaulting to "0".
 */
namespace IxvoVel.Models
{
    public class StudentModel
    {
        public int StudentID { get; set; }
        public string PinNumber { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Mappings { get; set; }
	public int GroupID { get; set; }
        public string HairColor { get; set; }
        public int HeroImage { get; set; }
        public bool TempPassword { get; set; }
    }
}
