/*
 * Holds the dashboard's captions and unread-news count for binding. LoadNews sets the three tile
 * captions from the resource strings. It then awaits the student's news from App.newsManager and
 * derives the count text and its visibility. Every setter raises PropertyChanged under the
 * property's own name, and only when the value changes.
 */
using IxvoVel.Models;
using IxvoVel.Resx;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoVel.ViewModels
{
    /// <summary>
    /// Dashboard model: the tile captions and the number of news items the student has not read.
    /// </summary>
    public class DashboardViewModel : PageViewModel
    {
        /// <summary>
        /// Each label follows the same backing field and compare-then-notify pattern.
        /// </summary>
        string _lblNews;
        public string lblNews
        {
            get { return _lblNews; }
            set
            {
                // Setting the same text again, for example on a second LoadNews call, raises no
                // event.
                if (_lblNews != value)
                {
                    _lblNews = value;
                    OnPropertyChanged("lblNews");
                }
            }
        }

        string _lblSurveys;
        public string lblSurveys
        {
            get { return _lblSurveys; }
            set
            {
                if (_lblSurveys != value)
                {
                    _lblSurveys = value;
                    OnPropertyChanged("lblSurveys");
                }
            }
        }

        string _lblGames;
        public string lblGames
        {
            get { return _lblGames; }
            set
            {
                if (_lblGames != value)
                {
                    _lblGames = value;
                    OnPropertyChanged("lblGames");
                }
            }
        }

        string _lblUnreadNews;
        public string lblUnreadNews
        {
            get { return _lblUnreadNews; }
            set
            {
                if (_lblUnreadNews != value)
                {
                    _lblUnreadNews = value;
                    OnPropertyChanged("lblUnreadNews");
                }
            }
        }

        /// <summary>
        /// Kept apart from the text, so the count can be hidden while its label still holds a
        /// value.
        /// </summary>
        bool _lblUnreadNewsVisible;
        public bool lblUnreadNewsVisible
        {
            get { return _lblUnreadNewsVisible; }
            set
            {
                if (_lblUnreadNewsVisible != value)
                {
                    _lblUnreadNewsVisible = value;
                    OnPropertyChanged("lblUnreadNewsVisible");
                }
            }
        }

        /// <summary>
        /// Sets the captions and counts the items still in Sent state, e.g. two unread items show
        /// "(2)" beside the news caption; with none the count is hidden.
        /// </summary>
        public async Task LoadNews()
        {
            // The captions are set before the await, so they are in place while the news request
            // is still pending.
            lblNews = AppResources.lblNews;
            lblSurveys = AppResources.lblSurveys;
            lblGames = AppResources.lblGame;

            var news = await App.newsManager.GetNewsList(IxvoVel.Helpers.Settings.StudentID);
            // Only items still in the Sent state count; Read items do not.
            int unread = news.Count(n => n.Status == NewsModel.NewStatus.Sent);

            // The int is turned into text by concatenation, for example 12 unread gives "(12)".
            lblUnreadNews = "(" + unread + ")";
            lblUnreadNewsVisible = unread > 0;
        }
    }
}
