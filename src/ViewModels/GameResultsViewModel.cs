using IxvoVel.Models;
using IxvoVel.Resx;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoVel.ViewModels
{
    /// <summary>
    /// Scoreboard model: the ranked students of one game, with the signed-in student's own row
    /// highlighted and their place shown above the list.
    /// </summary>
    public class GameResultsViewModel : PageViewModel
    {
        List<WinnerModel> _candidates;
        public List<WinnerModel> candidates
        {
            get { return _candidates; }
            set
            {
                if (_candidates != value)
                {
                    _candidates = value;
                    OnPropertyChanged("candidates");
                }
            }
        }

        string _lblTitle;
        public string lblTitle
        {
            get { return _lblTitle; }
            set
            {
                if (_lblTitle != value)
                {
                    _lblTitle = value;
                    OnPropertyChanged("lblTitle");
                }
            }
        }

        string _lblPosition;
        public string lblPosition
        {
            get { return _lblPosition; }
            set
            {
                if (_lblPosition != value)
                {
                    _lblPosition = value;
                    OnPropertyChanged("lblPosition");
                }
            }
        }

        bool _positionVisible;
        public bool positionVisible
        {
            get { return _positionVisible; }
            set
            {
                if (_positionVisible != value)
                {
                    _positionVisible = value;
                    OnPropertyChanged("positionVisible");
                }
            }
        }

        public async Task LoadData(string gameID)
        {
            var list = await App.gameManager.GetGameResults(gameID);
            WinnerModel own = null;

            foreach (WinnerModel w in list)
            {
                // Each row shows its place as "1.", the winner's hero on their hair colour, and the
                // student's own row in another colour.
                w.LabelPosition = w.Position + ".";
                w.Image = "hero_toolbar_" + w.WinnerImage + ".png";
                if (w.WinnerID.ToString() == IxvoVel.Helpers.Settings.StudentID)
                {
                    w.BgColor = "#DF0000";
                    own = w;
                }
                else
                {
                    w.BgColor = "#3F6678";
                }
            }

            candidates = list;
            lblTitle = list.Any() ? AppResources.lblScoreBoard : AppResources.lblNoData;

            // For example "#MARIA: 2." when the student holds the second place.
            positionVisible = own != null;
            lblPosition = own != null ? "#" + own.UserName + ": " + own.LabelPosition : string.Empty;
        }
    }
}
