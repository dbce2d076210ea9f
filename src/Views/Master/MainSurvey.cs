namespace IxvoVel.Views.Master
{
    /// <summary>
    /// The main page with the survey list as its detail, shown when a survey has been completed.
    /// </summary>
    public class MainSurvey : MainPage
    {
        public MainSurvey() : base(new Survey.SurveySelection())
        {
        }
    }
}
