/*
 * Credential pair carrying the same two values that Settings stores as PinNumber and Password.
 */
namespace IxvoVel.Models
{
    public class StudentLoginModel
    {
        public string PinNumber { get; set; }
        public string Password { get; set; }
    }
}
