/*
 * Loads the student's games and fills in each GameModel's display fields in place from its Status.
 * Each card gets a colour, Start and Winners buttons, an info button and an explanation note. The
 * page title is set at the end. GamePrizesSelectionViewModel and GameResultsSelectionViewModel
 * reuse this through base.LoadGames.
 */
using IxvoVel.Models;
using IxvoVel.Resx;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoVel.ViewModels
{
    /// <summary>
    /// Game list model: loads the student's games and sets colour and which buttons or notes each
    /// card shows, the way SurveySelectionViewModel does for surveys.
    /// </summary>
    public class GameSelectionViewModel : PageViewModel
    {
        List<GameModel> _games;
        public List<GameModel> games
        {
            get { return _games; }
            set
            {
                if (_games != value)
                {
                    _games = value;
                    OnPropertyChanged("games");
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

        public async Task LoadGames()
        {
            // The list is assigned, and PropertyChanged raised, before the loop below sets the
            // display fields on the same objects.
            games = await App.gameManager.GetGamesList(IxvoVel.Helpers.Settings.StudentID);

            // An empty result, including the empty list GetGamesList returns on failure, takes the
            // no-data title.
            if (games.Any())
            {
                foreach (GameModel g in games)
                {
                    // A null or empty description both hide the info button.
                    g.InfoVisible = !string.IsNullOrEmpty(g.GameDescription);

                    // A running game can be played; a completed or ended one shows its winners
                    // instead, and one not open yet only says so.
                    if (g.Status == GameModel.GameStatus.Available)
                    {
                        // Only Available games show Start; every other status hides it.
                        g.Color = "#DF0000";
                        g.StartVisible = true;
                        g.WinnersVisible = false;
                        g.lblExplainVisible = false;
                    }
                    else if (g.Status == GameModel.GameStatus.Completed || g.Status == GameModel.GameStatus.Expired)
                    {
                        // Completed and Expired share one look, with the winners button instead of
                        // Start.
                        g.Color = "#3B5589";
                        g.StartVisible = false;
                        g.WinnersVisible = true;
                        g.lblExplainVisible = false;
                    }
                    else
                    {
                        // This branch covers None, Locked and LockedbyDate; all three get the grey
                        // colour and the locked-by-date note.
                        g.Color = "#868D85";
                        g.StartVisible = false;
                        g.WinnersVisible = false;
                        g.lblExplainVisible = true;
                        g.lblExplain = AppResources.lblLockedbyDate;
                    }
                }

                lblTitle = AppResources.lblGameSelection;
            }
            else
            {
                // With no games the title itself becomes the no-data text.
                lblTitle = AppResources.lblNoData;
            }
        }
    }
}
