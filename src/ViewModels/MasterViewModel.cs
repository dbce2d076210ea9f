/*
 * Supplies the side menu: its title, the logout text and the entries that lead to the app's main
 * pages. Each MasterPageItem pairs a resource title and an icon file name with TargetType, the
 * page type that the entry opens. The entries are built once in the constructor, and they are
 * listed in the order they are added.
 */
using IxvoVel.Models;
using IxvoVel.Resx;
using IxvoVel.Views.News;
using IxvoVel.Views.Survey;
using IxvoVel.Views.User;
using System.Collections.Generic;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class MasterViewModel: PageViewModel
    {
        string _lblLogout;
        public string lblLogout
        {
            get { return _lblLogout; }
            set
            {
                if (_lblLogout != value)
                {
                    _lblLogout = value;
                    OnPropertyChanged("lblLogout");
                }
            }
        }

        List<MasterPageItem> _masterPageItems;
        public List<MasterPageItem> masterPageItems
        {
            get { return _masterPageItems; }
            set
            {
                if (_masterPageItems != value)
                {
                    _masterPageItems = value;
                    OnPropertyChanged("masterPageItems");
                }
            }
        }

        public MasterViewModel()
        {
            Title = AppResources.lblMenu;

            lblLogout = AppResources.lblLogout;

            // The list is assigned first and then filled. A plain List does not notify on Add, so
            // the only change notification is the one raised by this assignment, before any item
            // exists.
            masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.lblSurveys,
                IconSource = "icon_survey.png",
                TargetType = typeof(SurveySelection)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.lblNews,
                IconSource = "icon_news.png",
                TargetType = typeof(NewsSelection)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.lblGame,
                IconSource = "icon_gamepad.png",
                TargetType = typeof(Views.GameMenu)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.lblProfile,
                IconSource = "icon_settings.png",
                TargetType = typeof(Profile)
            });
        }
    }
}
