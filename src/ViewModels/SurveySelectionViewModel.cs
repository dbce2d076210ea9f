/*
 * Loads the surveys for the signed-in student and sets each item's display state before the page
 * shows it. LoadSurveys fetches the list by the StudentID in settings. For each survey it decides
 * whether the info text shows, builds the image address, and sets the colour, button and
 * explanation visibility from the survey's status. The heading switches to the no-data text when
 * the list is empty.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class SurveySelectionViewModel: PageViewModel
    {
        List<SurveyModel> _surveys;
        public List<SurveyModel> surveys
        {
            get { return _surveys; }
            set
            {
                if (_surveys != value)
                {
                    _surveys = value;
                    OnPropertyChanged("surveys");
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

        public async void LoadSurveys()
        {
            surveys = await App.surveyManager.GetSurveysList(IxvoVel.Helpers.Settings.StudentID);

            if (surveys.Any())
            {
                foreach (SurveyModel s in surveys)
                {
                    // Only an empty string hides the info; a null description is not equal to ""
                    // and so shows it.
                    if(s.SurveyDescription != "")
                    {
                        s.InfoVisible = true;
                    }
                    else
                    {
                        s.InfoVisible = false;
                    }

                    // A missing image falls back to the default survey image. Otherwise the stored
                    // file name is prefixed with the server base address and the survey image
                    // path.
                    if (s.Image == null || s.Image == string.Empty)
                    {
                        s.Image = Constants.surveyImage;
                    }
                    else
                    {
                        s.Image = IxvoVel.Constants.BaseUri + IxvoVel.Constants.surveyImgPath + s.Image;
                    }
                    

                    // Completed surveys show either their results or a thank-you text, depending
                    // on ShowStats. Available ones show only the start button, and Expired and
                    // LockedbyDate ones show an explanation instead. A status outside these four
                    // leaves the item's flags and colour as they came from the manager.
                    if (s.Status == SurveyModel.SurveyStatus.Completed)
                    {
                        s.Color = "#3B5589";
                        // ShowStats decides whether a finished survey shows its results or only
                        // thanks the student.
                        if (s.ShowStats)
                        {
                            s.ResultsVisible = true;
                            s.lblExplainVisible = false;
                            s.StartVisible = false;
                        }
                        else
                        {
                            s.ResultsVisible = false;
                            s.lblExplainVisible = true;
                            s.StartVisible = false;
                            s.lblExplain = AppResources.lblSurveyThankYou;
                        }
                    }
                    else if (s.Status == SurveyModel.SurveyStatus.Available)
                    {
                        s.Color = "#DF0000";
                        s.ResultsVisible = false;
                        s.lblExplainVisible = false;
                        s.StartVisible = true;
                    }
                    else if (s.Status == SurveyModel.SurveyStatus.Expired)
                    {
                        s.Color = "#DF0000";
                        s.ResultsVisible = false;
                        s.lblExplainVisible = true;
                        s.StartVisible = false;
                        s.lblExplain = AppResources.lblSurveyExpired;
                    }
                    else if(s.Status == SurveyModel.SurveyStatus.LockedbyDate)
                    {
                        s.Color = "#868D85";
                        s.ResultsVisible = false;
                        s.lblExplainVisible = true;
                        s.StartVisible = false;
                        s.lblExplain = AppResources.lblLockedbyDate;
                    }
                }

                lblTitle = AppResources.lblSurveySelection;
            }
            else
            {
                lblTitle = AppResources.lblNoData;
            }
        }
    }
}
