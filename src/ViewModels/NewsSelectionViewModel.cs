/*
 * Loads the news list for the signed-in student and prepares each item for display. LoadNews
 * fetches the list by the StudentID stored in settings, then sets each item's Color and Image from
 * its read status and picks the page heading.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Resx;
using IxvoVel.Views.News;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class NewsSelectionViewModel: PageViewModel
    {
        List<NewsModel> _news;
        public List<NewsModel> news
        {
            get { return _news; }
            set
            {
                if (_news != value)
                {
                    _news = value;
                    OnPropertyChanged("news");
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

        public async void LoadNews()
        {
            news = await App.newsManager.GetNewsList(IxvoVel.Helpers.Settings.StudentID);

            // An empty list sets the heading to the no-data text instead of the news title.
            if (news.Any())
            {
                foreach (NewsModel n in news)
                {
                    // Read items get the grey colour and the check image; every other status gets
                    // the darker colour and the news image.
                    if (n.Status == NewsModel.NewStatus.Read)
                    {
                        n.Color = "#ADB0B1";
                        n.Image = "check.png";
                    }
                    else
                    {
                        n.Color = "#5A5450";
                        n.Image = "news.png";
                    }
                }

                lblTitle = AppResources.lblNews;
            }
            else
            {
                lblTitle = AppResources.lblNoData;
            }
        }
    }
}
