/*
 * A survey as listed on the device. It combines survey data (id, start and end dates as strings,
 * title, description, image, status, decimal result, ShowStats) with display state: a color, three
 * visibility flags and an explanation label with its own visibility flag.
 */
namespace IxvoVel.Models
{
    public class SurveyModel
    {
        public int SurveyID { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public bool IsEnabled { get; set; }
        public string Image { get; set; }
        public string SurveyTitle { get; set; }
        public string SurveyDescription { get; set; }
        public SurveyStatus Status { get; set; }
        public decimal Result { get; set; }
        public bool ShowStats { get; set; }

        public string Color { get; set; }
        public bool StartVisible { get; set; }
        public bool ResultsVisible { get; set; }
        public bool InfoVisible { get; set; }
        public bool lblExplainVisible { get; set; }
        public string lblExplain { get; set; }
        /// <summary>
        /// None is the first member and so has value 0, which makes it the Status of a newly
        /// created instance until something assigns another value.
        /// </summary>
        public enum SurveyStatus
        {
            None,
            Completed,
            Available,
            Locked,
            LockedbyDate,
            Expired
        }
    }
}
