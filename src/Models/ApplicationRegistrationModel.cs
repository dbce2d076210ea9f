namespace IxvoVel.Models
{
    /// <summary>
    /// A request for an account, made by e-mail in the language of the app.
    /// </summary>
    public class ApplicationRegistrationModel
    {
        public string Email { get; set; }
        public int LanguageID { get; set; }
    }
}
