/*
 * Shows one quiz question with its answers, lets the student pick them, posts the answer, then
 * moves on to the next question or to the level results. OnAppearing casts the BindingContext to a
 * CurrentQuestionModel, so whoever pushes this page must set that first. If the model says the
 * level is finished, it jumps to the results; otherwise it fetches the answers and builds the
 * whole layout in code. OnButtonSubmitClicked reads the shared question, answers and studentAnswer
 * fields that the layout's list views fill in. It posts the answer and replaces this page with a
 * results page or a fresh Question page. The activity indicator and the _userTapped flag are
 * shared between the layout and the submit handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using IxvoVel.Renders;
using IxvoVel.Helpers;
using IxvoVel.Models;
using Plugin.Connectivity;
namespace IxvoVel.Views.Game
{   
    public partial class Question : ContentPage
    {
        /// <summary>
        /// Spinner laid over the page content in the same grid cell; the submit handler shows it
        /// while it waits on the network.
        /// </summary>
        ActivityIndicator activity;
        /// <summary>
        /// Re-entry guard for submit: set when the handler starts and cleared only at its end, so
        /// taps while calls are pending are ignored.
        /// </summary>
        bool _userTapped;
        int noOfAnswers;
        /// <summary>
        /// Replaced in OnAppearing by the BindingContext cast; the submit handler later reads its
        /// IDs and counters.
        /// </summary>
        CurrentQuestionModel question = new CurrentQuestionModel();
        /// <summary>
        /// The same list objects are the ItemsSource of the answer list, so multiple-choice
        /// switches write IsSelected straight into these items, and submit reads them back.
        /// </summary>
        List<CurrentQuestionAnswersModel> answers = new List<CurrentQuestionAnswersModel>();
        /// <summary>
        /// For single choice, this holds the last tapped answer ID; for multiple choice, it is
        /// rebuilt at submit. Empty means nothing chosen.
        /// </summary>
        string studentAnswer = string.Empty;

        public Question()
        {
            InitializeComponent();

            // Built here rather than in OnAppearing so it already exists when the layout adds it;
            // it starts hidden and not running.
            activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center };
        }

        /// <summary>
        /// An async void override: the page shows before the awaited fetches finish, and Content
        /// stays unset until the layout is assigned at the end.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Any audio still playing is stopped when the question appears, but only if sound is
            // enabled in settings.
            if (Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
            {
                DependencyService.Get<IAudio>().PlayerStop();
            }
            // The first arrow sits under the header. The second sits under the answers and uses a
            // separate image on Android.
            var imgArrowDown1 = new Image { WidthRequest = 14, HeightRequest = 14, HorizontalOptions=LayoutOptions.Center, VerticalOptions=LayoutOptions.End, Source = "arrowDown.png" };
            var imgArrowDown2 = new Image { WidthRequest = 14, HeightRequest = 14, HorizontalOptions=LayoutOptions.Center, VerticalOptions=LayoutOptions.End, };
            if (Device.OS == TargetPlatform.Android) {
                imgArrowDown2.Source = "arrowDownBlack.png";
            } else {
                imgArrowDown2.Source = "arrowDown.png";
            }

            // A BindingContext of another type throws InvalidCastException here; a null one makes
            // the next line throw.
            question = (CurrentQuestionModel)this.BindingContext;

            // A finished level goes straight to results. If the results fetch returns null, the
            // code falls through and builds the question page instead.
            if(question.IsFinished==true)
            {
                var resultsPage = new LevelResults();

                var resultsPageModel = new LevelResultsPageModel();
                resultsPageModel = await App.questionManager.GetLevelResults(question.LevelID.ToString(), Helpers.Settings.StudentID);

                if (resultsPageModel != null)
                {
                    resultsPage.BindingContext = resultsPageModel;
                    await this.Navigation.PushAsync(resultsPage);
                    // Removing this page after the push means Back from the results does not
                    // return to the question.
                    this.Navigation.RemovePage(this);
                    return;
                }
            }
            
            // Built once: on a later appearance, as after the no-network page, the chosen
            // answers stay on screen.
            if (Content != null)
                return;
            // Answers are fetched by exercise type and question ID; their count is written into
            // the explanation text.
            this.answers = await App.questionManager.GetNextQuestionAnswers(question.ExerciseType, question.QuestionID);
            noOfAnswers = answers.Count;

            var cvAnswers = new StackLayout();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                cvAnswers.WidthRequest = Constants.tabletWidth;
            }

            var lblExplain = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment=TextAlignment.Center, FontSize=13 };

            // Type 1 is single choice, type 2 multiple choice. Any other type gets no answer list,
            // so studentAnswer stays empty and submit only shows the no-selection alert.
            if (question.ExerciseType == 1)
            {
                lblExplain.Text = Resx.AppResources.lblExplainScPart1 + " " + noOfAnswers.ToString() + " " + Resx.AppResources.lblExplainScPart2;

                // The factory runs once per row: a grey Frame holding a label bound to the item's
                // Answer text.
                var answerTemplate = new DataTemplate(() =>
                {
                    var bkgGradient = new Frame { Padding = 8 };

                    var stackLayout = new StackLayout { Padding = 4 };
                    var label = new Label { VerticalOptions = LayoutOptions.FillAndExpand, FontSize = 13 };
                    label.SetBinding(Label.TextProperty, "Answer");

                    bkgGradient.BackgroundColor = Color.FromHex("#636466");
                    label.TextColor = Color.FromHex("#F7F7F7");

                    // Android frames get a shadow and an even margin; other platforms get no
                    // shadow and a smaller bottom margin.
                    if (Device.OS == TargetPlatform.Android)
                    {
                        bkgGradient.HasShadow = true;
                        bkgGradient.Margin = new Thickness(2,2,2,2);
                    }
                    else {
                        bkgGradient.HasShadow = false;
                        bkgGradient.Margin = new Thickness(0,2,0,1);
                    }
                    stackLayout.Children.Add(label);
                    bkgGradient.Content = stackLayout;
                    return new CustomCell { View = bkgGradient };
                });

                var lvSingleChoice = new ListView { ItemsSource = answers, ItemTemplate = answerTemplate, HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None };
                lvSingleChoice.BackgroundColor = Color.Transparent;
                // Each tap overwrites studentAnswer, so the last tapped row wins. The ListView's
                // own selection highlight shows the current choice.
                lvSingleChoice.ItemTapped += (sender, args) =>
                {
                    var viewModel = args.Item as CurrentQuestionAnswersModel;
                    studentAnswer = viewModel.AnswerID.ToString();
                };
                cvAnswers.Children.Add(lvSingleChoice);

            }
            else if (question.ExerciseType == 2)
            {
                lblExplain.Text = Resx.AppResources.lblExplainMcPart1 + " " + noOfAnswers.ToString() + " " + Resx.AppResources.lblExplainMcPart2;

                // Each row pairs a Switch with the answer label. The switch binds IsSelected, and
                // Switch.IsToggled binds two-way by default, so toggling updates the item in
                // answers.
                var answerTemplate = new DataTemplate(() =>
                {
                    var bkgGradient = new Frame { Padding = 8 };

                    var stackLayout = new StackLayout { Padding = 2 };

                    var label = new Label { VerticalOptions = LayoutOptions.Center, FontSize = 13 };
                    label.SetBinding(Label.TextProperty, "Answer");

                    bkgGradient.BackgroundColor = Color.FromHex("#636466");
                    label.TextColor = Color.FromHex("#F7F7F7");

                    if (Device.OS == TargetPlatform.Android)
                    {
                        bkgGradient.HasShadow = true;
                        bkgGradient.Margin = new Thickness(1,3,1,3);
                    }
                    else {
                        bkgGradient.HasShadow = false;
                        bkgGradient.Margin = new Thickness(0,3,0,1);
                    }

                    // The switch goes in the first auto column and the label in the second, with 8
                    // units between them.
                    Grid checkBoxGrid = new Grid { ColumnSpacing = 8, ColumnDefinitions = {
                            new ColumnDefinition { Width = new GridLength (0, GridUnitType.Auto) },
                            new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) }
                        }
                    };

                    Switch switchChkBox = new Switch { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };

                    switchChkBox.SetBinding(Switch.IsToggledProperty, "IsSelected");

                    checkBoxGrid.Children.Add(switchChkBox);
                    checkBoxGrid.Children.Add(label, 1, 0);

                    stackLayout.Children.Add(checkBoxGrid);
                    bkgGradient.Content = stackLayout;

                    return new CustomCell { View = bkgGradient};
                });

                var lvMultipleChoice = new ListView { ItemsSource = answers, ItemTemplate = answerTemplate, HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None };
                lvMultipleChoice.BackgroundColor = Color.Transparent;
                // Tapping a row clears the selection highlight, so the switches are the only
                // visible record of the choices.
                lvMultipleChoice.ItemTapped += (sender, e) =>
                {
                    if (e.Item == null)
                        return;
                    ((ListView)sender).SelectedItem = null;
                };
                cvAnswers.Children.Add(lvMultipleChoice);
            }

            // The header shows the level title on the left and a 48x48 image on the right, in two
            // equal star columns.
            var lblLevelTitle = new Label { Text = question.LevelTitle, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            var levelTitleContent = new ContentView { Content = lblLevelTitle, Margin=new Thickness(2,0,0,0), HorizontalOptions = LayoutOptions.Start};

            var einsteinImg = new Image { HeightRequest = 48, WidthRequest = 48, Source = Constants.einsteinImg, HorizontalOptions = LayoutOptions.End };
            var levelTitleStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            levelTitleStack.Children.Add(levelTitleContent);
            levelTitleStack.Children.Add(einsteinImg);
           
            var gridHeader = new Grid { ColumnSpacing = 8, RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }},
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            gridHeader.Children.Add(levelTitleContent, 0, 0);
            gridHeader.Children.Add(einsteinImg, 1, 0);

            // The question text sits under the header inside a scroll view of fixed height 270, so
            // long questions scroll within it.
            var lblQuestion = new Label { Text = question.Question, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = Color.White, FontSize = 13 };
            var headerStackLayout = new StackLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Center, Padding = 2, Children = { gridHeader, new StackLayout { Padding = 1, Children = { lblQuestion } } } };

            // On tablets, both the answers and the header are capped at Constants.tabletWidth.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                headerStackLayout.WidthRequest = Constants.tabletWidth;
            }

            var scrollTop = new ScrollView { BackgroundColor = Color.FromHex("#38346B"), HeightRequest = 270 };
            scrollTop.Content = headerStackLayout;

            // The submit control is an image with a tap gesture that is wired to
            // OnButtonSubmitClicked.
            var imgSubmitButton = new Image { WidthRequest = 60, HeightRequest = 60, HorizontalOptions = LayoutOptions.EndAndExpand, Source = Constants.submitButton };
            var tapSubmitGesture = new TapGestureRecognizer();
            tapSubmitGesture.Tapped += OnButtonSubmitClicked;
            imgSubmitButton.GestureRecognizers.Add(tapSubmitGesture);

            var imgControlLeft = new Image { Source = "ctrl_left.png", WidthRequest = 78, HeightRequest = 40, HorizontalOptions = LayoutOptions.Center };
            var imgControlRight = new Image { Source = "ctrl_right.png", WidthRequest = 78, HeightRequest = 40, HorizontalOptions = LayoutOptions.Center };
            // The hero image name comes from settings, so for example a HeroImage of "2" gives
            // "hero_box_2.png". The background is the HairColor hex string.
            var imgStatusBar = new Image { Source = "hero_box_" + Settings.HeroImage+ ".png", BackgroundColor=Color.FromHex(Settings.HairColor), HeightRequest = 40, VerticalOptions=LayoutOptions.FillAndExpand  };
            var imgStatusBarLabel = new Label { Text = "#" + Settings.UserName, VerticalOptions = LayoutOptions.Center, FontSize = 13 };
            // Shows progress as current over total, for example "3/10".
            var lblNoOfQuestions = new Label { Text = question.CurrentQuestion.ToString() + "/" + question.NumberOfQuestions.ToString(), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 13 };

            var statusBarStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { imgStatusBar, imgStatusBarLabel }};

            // The first star column takes the remaining width for the status bar. The four auto
            // columns size to the arrows, the counter and the submit image.
            var gridBottomBar = new Grid
            {
                ColumnSpacing = 8,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) },
                }
            };

            gridBottomBar.Children.Add(statusBarStackLayout, 0, 0);
            gridBottomBar.Children.Add(imgControlLeft, 1, 0);
            gridBottomBar.Children.Add(lblNoOfQuestions, 2, 0);
            gridBottomBar.Children.Add(imgControlRight, 3, 0);
            gridBottomBar.Children.Add(imgSubmitButton, 4, 0);

            var progressBar = new ProgressBar();
            // Animates to the fraction of questions reached over 250 ms, for example 3 of 10 gives
            // 0.3. The layout is assigned only after this await returns.
            await progressBar.ProgressTo(LoadProgressBar(question.CurrentQuestion, question.NumberOfQuestions), 250, Easing.Linear);

            var bottomStackLayout = new StackLayout { VerticalOptions = LayoutOptions.End, BackgroundColor = Color.White, Children = { progressBar, gridBottomBar } };
            
            var contentStackLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Center, Padding = new Thickness(8, 0), Children = { lblExplain, cvAnswers, imgArrowDown2 } };

            var contentLayout = new StackLayout { Spacing = 0, Padding = 0, BackgroundColor = Color.FromHex("#38346B"), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { scrollTop, imgArrowDown1 } };
            
            // Stacks the three sections top to bottom: the purple header with its arrow, then the
            // answers, then the white bottom bar.
            var contentWithBottomGridLayout = new StackLayout { Children = { contentLayout, contentStackLayout, bottomStackLayout } };

            var mainGrid = new Grid { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, Padding = new Thickness(0, 0, 0, 0), BackgroundColor = Color.Transparent,
                
                RowDefinitions = { 
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions = { 
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }

            };

            // Both children share cell (0,0). The activity indicator is added second, so it draws
            // above the content.
            mainGrid.Children.Add(contentWithBottomGridLayout, 0, 0);
            mainGrid.Children.Add(activity, 0, 0);
            // Once set, Content makes the early return above skip the rebuild on later
            // appearances.
            this.Content = mainGrid;

            // The page background colour differs between Android and other platforms.
            if (Device.OS == TargetPlatform.Android)
            {
                this.Content.BackgroundColor = Color.FromHex("#EAEBED");
            }
            else {
                this.Content.BackgroundColor = Color.FromHex("#E5D5CE");
            }
        }

        async void OnButtonSubmitClicked(object sender, EventArgs e)
        {
            if (_userTapped)
                return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            // When offline, the spinner shows for 500 ms and then the no-network page opens
            // modally. Nothing is posted, and the current choice is kept for when this page
            // appears again.
            if (!CrossConnectivity.Current.IsConnected)
            {
                activity.IsRunning = true;
                activity.IsVisible = true;
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await this.Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else {
                // Multiple choice rebuilds the answer from the IsSelected flags each time, so
                // switches turned off since the last attempt drop out.
                if (question.ExerciseType == 2)
                {
                    studentAnswer = string.Empty;
                    IList<string> answerIDList = new List<string>();
                    foreach (var answer in answers)
                    {
                        if (answer.IsSelected == true)
                            answerIDList.Add(answer.AnswerID.ToString());
                    }

                    if (answerIDList.Count > 0)
                    {
                        // Joins the IDs with commas, for example 3, 7 and 12 become "3,7,12". If
                        // no switch is on, studentAnswer stays empty.
                        studentAnswer = answerIDList.Aggregate((a, x) => a + "," + x).Trim();
                    }
                }

                // An empty answer posts nothing and shows an alert, so the student stays on the
                // question.
                if (studentAnswer == string.Empty)
                {
                    await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblNoAnswerSelection, "OK");
                }
                else {
                    StudentAnswerModel studentAnswerModel = new StudentAnswerModel();

                    // Int32.Parse throws FormatException if the stored StudentID is not numeric.
                    studentAnswerModel.StudentID = Int32.Parse(Settings.StudentID);
                    studentAnswerModel.QuizID = question.QuizID;
                    studentAnswerModel.LevelID = question.LevelID;
                    studentAnswerModel.ExerciseID = question.ExerciseID;
                    studentAnswerModel.QuestionID = question.QuestionID;
                    studentAnswerModel.Answer = studentAnswer.Trim();
                    studentAnswerModel.NumberOfQuestions = question.NumberOfQuestions;

                    // The response string is compared with "Success" and "AlreadySubmitted". Any
                    // other value shows an error and leaves the page in place for a retry.
                    var response = await App.questionManager.PostStudentAnswer(studentAnswerModel);

                    if (response == "Success")
                    {
                        // The last question is reached when CurrentQuestion equals
                        // NumberOfQuestions, for example 10 of 10.
                        if (question.CurrentQuestion == question.NumberOfQuestions)
                        {
                            //if current question is the same as number of questions then the level finished so, go to level results page.
                            StudentLevelResultModel levelResult = new StudentLevelResultModel();

                            levelResult.StudentID = Int32.Parse(Settings.StudentID);
                            levelResult.LevelID = question.LevelID;

                            // The level is marked finished before its results are fetched. A
                            // failure here shows an alert and keeps the student on this page.
                            var levelFinishedResponse = await App.questionManager.PostLevelFinished(levelResult);

                            if (levelFinishedResponse == "Success")
                            {

                                var resultsPage = new LevelResults();

                                var resultsPageModel = new LevelResultsPageModel();
                                resultsPageModel = await App.questionManager.GetLevelResults(question.LevelID.ToString(), Helpers.Settings.StudentID);

                                // With results available, the results page replaces this one. A
                                // null model leaves the student here with an alert.
                                if (resultsPageModel != null)
                                {
                                    resultsPage.BindingContext = resultsPageModel;
                                    await this.Navigation.PushAsync(resultsPage);
                                    this.Navigation.RemovePage(this);
                                }
                                else {
                                    await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO GET THE LEVEL RESULTS", "OK");
                                }
                            }
                            else {
                                await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO FINISH THE LEVEL", "OK");
                            }
                        }
                        else {
                            // The new page's BindingContext is set before the push, so its
                            // OnAppearing can cast it to the next question.
                            var questionPage = new Question();

                            var questionPageModel = new CurrentQuestionModel();
                            questionPageModel = await App.questionManager.GetNextQuestion(question.LevelID.ToString(), Helpers.Settings.StudentID);

                            questionPage.BindingContext = questionPageModel;
                            await this.Navigation.PushAsync(questionPage);
                            this.Navigation.RemovePage(this);
                        } 

                    } else if(response == "AlreadySubmitted") {

                        // After the alert is dismissed, the flow moves to the next question in the
                        // same way as after a successful post.
                        await DisplayAlert(Resx.AppResources.lblInformation, "Already submitted", "OK");

                        // The next question replaces this page, as after a new answer.
                        var questionPage = new Question();

                        var questionPageModel = new CurrentQuestionModel();
                        questionPageModel = await App.questionManager.GetNextQuestion(question.LevelID.ToString(), Helpers.Settings.StudentID);

                        questionPage.BindingContext = questionPageModel;
                        await this.Navigation.PushAsync(questionPage);
                        this.Navigation.RemovePage(this);

                    }
                    else {
                        await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO SUBMIT THE QUESTION", "OK");
                    }
                }
            }

            // Reached on every path that does not throw, including after navigating away. It hides
            // the spinner and re-enables submit.
            activity.IsRunning = false;
            activity.IsVisible = false;

            _userTapped = false;

        }
        /// <summary>
        /// Returns the fraction of questions reached, between 0 and 1 when currentQuestion is
        /// within 0 and totalQuestions. A total of zero or less returns 0 rather than dividing, so
        /// 0 of 0 gives 0 instead of NaN.
        /// </summary>
        private double LoadProgressBar(int currentQuestion, int totalQuestions)
        {
            double result = 0;
            if (totalQuestions > 0)
            {
                result = (double)currentQuestion / (double)totalQuestions;
            }
            return result;
        }

    }

}
