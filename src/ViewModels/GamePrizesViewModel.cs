using IxvoVel.Models;
using IxvoVel.Resx;
using System.Collections.Generic;
using System.Linq;

namespace IxvoVel.ViewModels
{
    /// <summary>
    /// Prize list model of one game: each prize with the image from the service and, once someone
    /// holds its place, the winner's row.
    /// </summary>
    public class GamePrizesViewModel : PageViewModel
    {
        List<GamePrizeModel> _prizes;
        public List<GamePrizeModel> prizes
        {
            get { return _prizes; }
            set
            {
                if (_prizes != value)
                {
                    _prizes = value;
                    OnPropertyChanged("prizes");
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

        bool _titleVisible;
        public bool titleVisible
        {
            get { return _titleVisible; }
            set
            {
                if (_titleVisible != value)
                {
                    _titleVisible = value;
                    OnPropertyChanged("titleVisible");
                }
            }
        }

        string _lblGeneralPrize;
        public string lblGeneralPrize
        {
            get { return _lblGeneralPrize; }
            set
            {
                if (_lblGeneralPrize != value)
                {
                    _lblGeneralPrize = value;
                    OnPropertyChanged("lblGeneralPrize");
                }
            }
        }

        bool _generalPrizeVisible;
        public bool generalPrizeVisible
        {
            get { return _generalPrizeVisible; }
            set
            {
                if (_generalPrizeVisible != value)
                {
                    _generalPrizeVisible = value;
                    OnPropertyChanged("generalPrizeVisible");
                }
            }
        }

        /// <summary>
        /// async void: the caller cannot await it, so the list fills in once the request finishes.
        /// </summary>
        public async void LoadPrizes(string gameID)
        {
            var list = await App.gameManager.GetGamePrizes(gameID);

            foreach (GamePrizeModel p in list)
            {
                p.PrizeImage = Constants.BaseUri + "Images/" + p.PrizeImage;
                p.HeroImage = "hero_toolbar_" + p.WinnerImage + ".png";
                p.RowVisible = p.WinnerID != 0;
            }

            prizes = list;

            // With no prizes the title gives way to the no-data text below the empty list.
            titleVisible = list.Any();
            lblTitle = AppResources.lblPrizes;
            generalPrizeVisible = !list.Any();
            lblGeneralPrize = AppResources.lblNoData;
        }
    }
}
