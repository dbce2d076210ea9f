/*
 * Builds the page in code: a planet background, the hero with the user name from Settings, the
 * level list and a spinner laid over all of it. OnAppearing fetches the levels through
 * App.levelManager, maps each status to an icon constant, binds the list and hides the spinner. A
 * tap on an open level checks connectivity and fetches the next question through
 * App.questionManager. It then pushes a Question page with that question as binding context, or
 * shows NoNetworkConnection modally when offline.
 */
using System;
using System.Threading.Tasks;
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Renders;
using IxvoVel.Resx;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace IxvoVel.Views.Game
{
    /// <summary>
    /// The levels of one game in order, each with the picture of its status. An available or
    /// completed level opens its next question; a completed one goes on to its results from
    /// there.
    /// </summary>
    public partial class LevelSelection : ContentPage
    {
        /// <summary>
        /// Stays true from an accepted tap until its navigation finishes, so a quick second tap
        /// cannot push a second page.
        /// </summary>
        bool _userTapped;
        /// <summary>
        /// Used again on every appearance to reload the levels.
        /// </summary>
        string quizID;
        /// <summary>
        /// Shown from construction until the first level list arrives, and again during a tap.
        /// </summary>
        ActivityIndicator activity;
        ListView list;

        public LevelSelection(string quizID)
        {
            InitializeComponent();

            Title = AppResources.lblGame;
            this.quizID = quizID;

            // Starts running, so the page shows a spinner before OnAppearing's request returns.
            activity = new ActivityIndicator { IsRunning = true, IsVisible = true, Color = Color.White, HorizontalOptions = LayoutOptions.Center };

            var template = new DataTemplate(() =>
            {
                // Each cell's binding context is one LevelModel, so the label binds to LevelName
                // and the icon to the Image set in OnAppearing.
                var lblLevelName = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold, TextColor = Color.White, VerticalOptions = LayoutOptions.Center };
                lblLevelName.SetBinding(Label.TextProperty, "LevelName");

                var imgStatus = new Image { WidthRequest = 45, HeightRequest = 45, HorizontalOptions = LayoutOptions.EndAndExpand };
                imgStatus.SetBinding(Image.SourceProperty, "Image");

                // The row background is black at alpha 0.5, so the planet image shows through each
                // level row.
                return new CustomCell
                {
                    View = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 8,
                        Margin = new Thickness(2, 3, 2, 2),
                        BackgroundColor = new Color(0, 0, 0, 0.5),
                        Children = { lblLevelName, imgStatus }
                    }
                };
            });

            list = new ListView { ItemTemplate = template, HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, BackgroundColor = Color.Transparent };
            list.ItemTapped += OnLevelTapped;

            // Only on tablets is the list width fixed to Constants.tabletWidth.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                list.WidthRequest = Constants.tabletWidth;
            }

            // For example, HeroImage 3 gives "hero_toolbar_3.png", drawn on a background of the
            // stored hair colour hex.
            var hero = new Image
            {
                Source = "hero_toolbar_" + Settings.HeroImage + ".png",
                BackgroundColor = Color.FromHex(Settings.HairColor),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            var lblName = new Label { Text = "#" + Settings.UserName, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var heroGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            // Hero and name share cell 0,0, so the name is laid over the image.
            heroGrid.Children.Add(hero, 0, 0);
            heroGrid.Children.Add(lblName, 0, 0);

            var mainLayout = new StackLayout
            {
                Spacing = 10,
                Children =
                {
                    heroGrid,
                    new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(6, 2), Children = { list } },
                    new Image { Source = Constants.downBarLevel, VerticalOptions = LayoutOptions.End }
                }
            };

            var layout = new RelativeLayout();
            // Added before mainLayout and sized to the full parent, so it is drawn behind the
            // content at any page size.
            layout.Children.Add(new Image { Source = Constants.planetsBackground, Aspect = Aspect.AspectFill },
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            layout.Children.Add(mainLayout,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            // The spinner shares cell 0,0 with the whole layout, so it is centred over the page.
            var grid = new Grid();
            grid.Children.Add(layout, 0, 0);
            grid.Children.Add(activity, 0, 0);
            Content = grid;
        }

        /// <summary>
        /// Runs on every appearance, so coming back from a level's results shows the next level
        /// open.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded on each appearance, so statuses changed while playing show up when the user
            // comes back.
            var levels = await App.levelManager.GetLevelsList(quizID, Settings.StudentID);
            foreach (LevelModel level in levels)
            {
                // Any other status, None or Locked, gets the locked icon.
                if (level.Status == LevelModel.LevelStatus.Completed)
                    level.Image = Constants.levelCompleted;
                else if (level.Status == LevelModel.LevelStatus.Available)
                    level.Image = Constants.levelAvailable;
                else if (level.Status == LevelModel.LevelStatus.Expired)
                    level.Image = Constants.levelExpired;
                else
                    level.Image = Constants.levelLocked;
            }
            list.ItemsSource = levels;

            activity.IsRunning = false;
            activity.IsVisible = false;
        }

        /// <summary>
        /// Locked and expired levels do not open.
        /// </summary>
        async void OnLevelTapped(object sender, ItemTappedEventArgs e)
        {
            var level = e.Item as LevelModel;
            ((ListView)sender).SelectedItem = null;

            // Selection is cleared before this check, so even an ignored tap leaves no row
            // highlighted.
            if (_userTapped || (level.Status != LevelModel.LevelStatus.Available && level.Status != LevelModel.LevelStatus.Completed))
                return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            // Connectivity is checked before any request; offline, the spinner shows for half a
            // second before the modal page opens.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                var questionPage = new Question();
                // The question is awaited before the push, so the page has its context when it
                // appears, and the spinner covers the request.
                questionPage.BindingContext = await App.questionManager.GetNextQuestion(level.LevelID.ToString(), Settings.StudentID);
                await Navigation.PushAsync(questionPage);
            }

            // Reset after both branches; the flag is cleared last, so taps are accepted again only
            // after navigation has finished.
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }
    }
}
