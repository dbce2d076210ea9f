namespace IxvoVel.Models
{
    /// <summary>
    /// A message a student sends from the contact form.
    /// </summary>
    public class ContactModel
    {
        public int StudentID { get; set; }
        public string Message { get; set; }
    }
}
