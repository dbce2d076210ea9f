/*
 * Profile form of a student: it repeats StudentModel's identity and appearance fields and adds
 * group and subgroup names as text, but lacks Mappings, GroupID and TempPassword.
 */
namespace IxvoVel.Models
{
    public class StudentProfileModel
    {
        public int StudentID { get; set; }
        public string PinNumber { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string HairColor { get; set; }
        public int HeroImage { get; set; }
        public string GroupName { get; set; }
        public string SubGroupsName { get; set; }
    }

}
