/*
 * Shows a list of surveys and lets the user read a survey's description, start it, or view its
 * results. The constructor builds the whole page in code. Each row comes from a template whose
 * bindings read properties of a list item, and the list is bound to "surveys" on the page's
 * BindingContext. OnAppearing sets a new SurveySelectionViewModel as that context and reveals the
 * list after a short wait. The three commands share the activity indicator and the _userTapped
 * flag. The start and results commands check connectivity, then either show NoNetworkConnection
 * modally or fetch data through App.surveyManager and push a bound page.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Renders;
using IxvoVel.Resx;
using IxvoVel.ViewModels;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.Views.Survey
{
    public partial class SurveySelection : ContentPage
    {
        /// <summary>
        /// Spinner placed in the same grid cell as the content so it draws over it. It runs from
        /// construction until OnAppearing hides it, and the commands show it again while they work.
        /// </summary>
        private ActivityIndicator activity;
        /// <summary>
        /// Shared guard for all three commands. Each command sets it before its first await and
        /// clears it at its end, so a tap on any button is ignored while another command is still
        /// running.
        /// </summary>
        bool _userTapped = false;
        /// <summary>
        /// Holds the survey list. It starts hidden and is shown only once OnAppearing has set the
        /// BindingContext and waited.
        /// </summary>
        private StackLayout layoutMain;
        public SurveySelection()
        {
            InitializeComponent();

            Title = AppResources.titleSurvey;

            //define colors
            Color semiTransparentColor = new Color(0, 0, 0, 0.5);

            //Activity indicator
            activity = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };

            // The factory runs once for each row the ListView creates. The string paths in the
            // bindings below resolve against that row's item, so the item type must expose
            // properties with exactly these names.
            DataTemplate itemTemplate = new DataTemplate(() =>
            {
                StackLayout row = new StackLayout
                {
                    Padding = 8,
                    Margin = new Thickness(2, 2, 2, 2),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Each survey item supplies its own row background through its Color property.
                row.SetBinding(StackLayout.BackgroundColorProperty, "Color");

                StackLayout firstLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                StackLayout dateLayout = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };
                StackLayout row3 = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.CenterAndExpand };

                Label lblSurveyTitle = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Color.White };
                lblSurveyTitle.SetBinding(Label.TextProperty, "SurveyTitle");

                Image clockImage = new Image { Source = Constants.clockImage, WidthRequest = 22, HeightRequest = 22 };

                Label lblStartDate = new Label { TextColor = Color.White, FontSize = 13 };
                lblStartDate.SetBinding(Label.TextProperty, "StartDate");

                Label lblSeparator = new Label { Text = " - ", TextColor = Color.White, FontSize = 13 };

                Label lblEndDate = new Label { TextColor = Color.White, FontSize = 13 };
                lblEndDate.SetBinding(Label.TextProperty, "EndDate");
                
                firstLayout.Children.Add(lblSurveyTitle);
                dateLayout.Children.Add(clockImage);
                dateLayout.Children.Add(lblStartDate);
                dateLayout.Children.Add(lblSeparator);
                dateLayout.Children.Add(lblEndDate);

                Label lblExplainSurvey = new Label
                {
                    Text = AppResources.lblSurveyThankYou,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    FontSize = 13
                };
                // The item's lblExplain value becomes the label's text, and lblExplainVisible
                // decides whether the label is shown at all.
                lblExplainSurvey.SetBinding(Label.TextProperty, "lblExplain");
                lblExplainSurvey.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "lblExplainVisible");
                row3.Children.Add(lblExplainSurvey);

                // OnInfoClick is read once per row here, and its getter builds a new Command on
                // every read. Each row therefore gets its own instance, but all instances share
                // _userTapped and the activity indicator.
                Xamarin.Forms.Button btnInfo = new Xamarin.Forms.Button
                {
                    Image = (FileImageSource)Constants.infoImage,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 26,
                    WidthRequest = 26,
                    BackgroundColor = Color.Transparent,
                    Command = OnInfoClick,
                    Margin = new Thickness(8, 0, 0, 0)
                };
                // The description bound here is what OnInfoClick receives as obj and shows in its
                // alert.
                btnInfo.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, "SurveyDescription");
                btnInfo.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "InfoVisible"); 
                firstLayout.Children.Add(btnInfo);

                Xamarin.Forms.Button btnResults = new Xamarin.Forms.Button
                {
                    Text = AppResources.lblViewResults,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 40,
                    WidthRequest = 200,
                    TextColor = Color.White,
                    BackgroundColor = semiTransparentColor,
                    Command = OnResultClick,
                    FontSize = 13,
                    BorderWidth = 1
                };
                // The results command receives the survey's ID and passes it to
                // GetSurveyStatisticsFromID.
                btnResults.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, "SurveyID");
                btnResults.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ResultsVisible");
                row3.Children.Add(btnResults);

                Xamarin.Forms.Button btnStartSurvey = new Xamarin.Forms.Button
                {
                    Text = AppResources.btnStartSurvey,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 40,
                    WidthRequest = 220,
                    TextColor = Color.White,
                    BackgroundColor = semiTransparentColor,
                    Command = OnStartClick,
                    FontSize = 13,
                    BorderWidth = 1
                };
                // The start command receives the same SurveyID and uses it to fetch the next
                // question.
                btnStartSurvey.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, "SurveyID");
                btnStartSurvey.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "StartVisible");
                row3.Children.Add(btnStartSurvey);

                StackLayout main = new StackLayout();
                main.Children.Add(firstLayout);
                main.Children.Add(dateLayout);
                main.Children.Add(row3);

                // The 80-wide image sits in the fixed 85-wide second column, which leaves a small
                // gap beside the star-sized text column.
                Image SurveyImage = new Image { HeightRequest = 100, WidthRequest = 80 };
                SurveyImage.SetBinding(Image.SourceProperty, "Image");

                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 85 });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                grid.Children.Add(main, 0, 0);
                grid.Children.Add(SurveyImage, 1, 0);
                row.Children.Add(grid);

                return new CustomCell { View = row };
            });

            //Surveys ListView
            ListView surveysListView = new ListView
            {
                ItemTemplate = itemTemplate,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };

            // The list stays empty until OnAppearing sets a BindingContext that exposes "surveys".
            surveysListView.SetBinding(ListView.ItemsSourceProperty, "surveys");
            surveysListView.BackgroundColor = Color.Transparent;

            // Subscribe to events
            surveysListView.ItemTapped += (sender, e) =>
            {
                // Setting SelectedItem to null can raise a further tap or selection event with no
                // item, so that case returns early.
                if (e.Item == null) return;

                ((ListView)sender).SelectedItem = null; // Deselect
                return;
            };

            // On tablets the list gets a fixed width, so it does not stretch across the whole
            // screen.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                surveysListView.WidthRequest = Constants.tabletWidth;
                
            }

            //default visible false, clicked on view survey
            layoutMain = new StackLayout
            {
                IsVisible = false
            };

            layoutMain.VerticalOptions = LayoutOptions.FillAndExpand;
            layoutMain.HorizontalOptions = LayoutOptions.Center;

            layoutMain.Children.Add(surveysListView);

            Label title = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            title.SetBinding(Label.TextProperty, "lblTitle");

            StackLayout header = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            header.Children.Add(title);

            var template = new Image
            {
                Source = Constants.greyBackground,
                Aspect = Aspect.AspectFill
            };

            // The background image and the content stack are both constrained to the parent's full
            // width and height. They overlap exactly, and the stack, added second, draws on top.
            RelativeLayout relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(template,
                                         Constraint.Constant(0),
                                         Constraint.Constant(0),
                                         Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                         Constraint.RelativeToParent((parent) => { return parent.Height; }));
            relativeLayout.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    header,
                    layoutMain
                },
                Spacing = 10
            },
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; }));

            Grid mainLayout = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };

            mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Both children share cell (0,0). The activity indicator is added after the content,
            // so it renders above it.
            mainLayout.Children.Add(relativeLayout, 0, 0);   //row and col for layout
            mainLayout.Children.Add(activity, 0, 0);
            
            Content = mainLayout;
        }

        /// <summary>
        /// OnAppearing runs every time the page is shown, including on return from a pushed page.
        /// Each time it creates a new view model and reloads the surveys.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Define variables
            Color semiTransparentColor = new Color(0, 0, 0, 0.5);

            // The && short-circuits, so PlayerHasSound is queried only when sound is enabled in
            // Settings. Audio that is still playing is stopped when this page appears.
            if (Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
            {
                DependencyService.Get<IAudio>().PlayerStop();
            }

            SurveySelectionViewModel viewModel = new SurveySelectionViewModel();
            viewModel.LoadSurveys();

            // Assigning the view model here makes the list and the header title bind to its
            // "surveys" and "lblTitle" properties.
            BindingContext = viewModel;

            // Simulate a delay to give data binings time to complete
            await Task.Delay(500);

            // After the 500 ms wait the spinner is hidden and the list is revealed in one step, so
            // the user does not see the list while it is still filling.
            activity.IsRunning = false;
            activity.IsVisible = false;   
            layoutMain.IsVisible = true;
        }

        /// <summary>
        /// Shows the tapped survey's description in an alert.
        /// </summary>
        public Command OnInfoClick
        {
            get
            {
                return new Command(async (obj) =>
                {
                    if(_userTapped == true) { return;  } //Return if the user has already tapped on the the link

                    // The flag is set before the first await, so a second tap during the delay or
                    // while the alert is open returns at the guard above.
                    _userTapped = true;

                    activity.IsRunning = true;
                    activity.IsVisible = true;

                    // The spinner stays visible for one second before the alert appears.
                    await Task.Delay(1000);

                    activity.IsRunning = false;
                    activity.IsVisible = false;

                    await DisplayAlert(AppResources.lblInformation, obj.ToString(), "OK");
                    // The flag is cleared only after the user dismisses the alert.
                    _userTapped = false;
                });
            }
        }

        /// <summary>
        /// Opens the next question of the chosen survey, or the no-network page when the device is
        /// offline.
        /// </summary>
        public Command OnStartClick
        {
            get
            {
                return new Command(async (obj) =>
                {
                    if(_userTapped == true) { return;  } //Return if the user has already tapped on the the link
                    
                    _userTapped = true;

                    // The offline branch shows the spinner for 500 ms, then presents
                    // NoNetworkConnection modally instead of pushing it onto the navigation stack.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        // Display inidcator and remove and replace contents
                        activity.IsRunning = true;
                        activity.IsVisible = true;

                        // Simulate a delay to give data binings time to complete
                        await Task.Delay(500);

                        activity.IsRunning = false;
                        activity.IsVisible = false;

                        await Navigation.PushModalAsync(new NoNetworkConnection());

                    }
                    else
                    {
                        // Display inidcator and remove and replace contents
                        activity.IsRunning = true;
                        activity.IsVisible = true;

                        SurveyQuestion questionPage = new SurveyQuestion();
                        SurveyQuestionModel question = new SurveyQuestionModel();

                        // The survey ID from the row and Settings.StudentID select the next
                        // question. The returned model becomes the question page's BindingContext
                        // before the page is pushed.
                        question = await App.surveyManager.GetNextQuestion(obj.ToString(), Settings.StudentID);
                        
                        questionPage.BindingContext = question;

                        // The spinner stays up for an extra 1.5 seconds after the fetch, then the
                        // question page is pushed.
                        await Task.Delay(1500);

                        await Navigation.PushAsync(questionPage);
                    }

                    // Both branches reach this cleanup, which hides the spinner and releases the
                    // tap guard. Because it runs after the awaited push, a new tap is accepted
                    // only once navigation has finished.
                    activity.IsRunning = false;
                    activity.IsVisible = false;
                    _userTapped = false;
                });
            }
        }

        /// <summary>
        /// Opens the statistics page for the chosen survey, or the no-network page when the device
        /// is offline.
        /// </summary>
        public Command OnResultClick
        {
            get
            {
                return new Command(async (obj) =>
                {
                    if (_userTapped == true) { return; } //Return if the user has already tapped on the the link

                    _userTapped = true;

                    // The offline handling matches OnStartClick: a 500 ms spinner, then a modal
                    // NoNetworkConnection page.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        // Display inidcator and remove and replace contents
                        activity.IsRunning = true;
                        activity.IsVisible = true;

                        // Simulate a delay to give data binings time to complete
                        await Task.Delay(500);

                        activity.IsRunning = false;
                        activity.IsVisible = false;

                        await Navigation.PushModalAsync(new NoNetworkConnection());
                    }
                    else
                    {
                        // Display inidcator and remove and replace contents
                        activity.IsRunning = true;
                        activity.IsVisible = true;

                        SurveyStatistics statisticsPage = new SurveyStatistics();

                        // The statistics for the survey ID are fetched as a list, and that list
                        // itself becomes the statistics page's BindingContext.
                        IList <Models.SurveyStatisticsModel> answers = await App.surveyManager.GetSurveyStatisticsFromID(obj.ToString());

                        statisticsPage.BindingContext = answers;

                        await Task.Delay(1500);

                        await Navigation.PushAsync(statisticsPage);
                    }

                    // The shared cleanup after either branch hides the spinner and clears
                    // _userTapped, which lets the row buttons respond again.
                    activity.IsRunning = false;
                    activity.IsVisible = false;
                    _userTapped = false;
                });
            }
        }
    }
}
