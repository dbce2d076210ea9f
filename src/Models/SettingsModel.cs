/*
 * Plain data holder for one setting row: id, label, title, description and an enabled flag.
 */
namespace IxvoVel.Models
{
    public class SettingsModel
    {
        public int SettingsID { get; set; }
        public string Label { get; set; }
        public bool IsEnabled { get; set; }
	public string Description { get; set; }
        public string Title { get; set; }
    }
}
