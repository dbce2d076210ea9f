namespace IxvoVel.ViewModels
{
    /// <summary>
    /// The game list of the prizes selection: the same games and title as GameSelection.
    /// </summary>
    public class GamePrizesSelectionViewModel : GameSelectionViewModel
    {
        /// <summary>
        /// async void, as its page calls it without waiting: the list fills in once the request
        /// finishes.
        /// </summary>
        public new async void LoadGames()
        {
            await base.LoadGames();
        }
    }
}
