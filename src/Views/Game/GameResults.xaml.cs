/*
 * Builds a scoreboard page in code for one game: a red background image, a header with title and
 * position labels, and a list whose rows show a position label, an image, a user name, a winner
 * name and a score. The constructor only builds the visual tree, with header and list hidden.
 * OnAppearing shows a spinner, creates a GameResultsViewModel, awaits LoadData with the game id
 * given to the constructor, sets it as BindingContext, waits half a second, then hides the spinner
 * and reveals header and list. All text, colours, visibility and items come from bindings, so they
 * stay empty until BindingContext is set, and the model is rebuilt each time the page appears.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxvoVel.ViewModels;
using IxvoVel.Resx;
using IxvoVel.Renders;
using System.Threading.Tasks;

namespace IxvoVel.Views.Game
{
	public partial class GameResults : ContentPage
	{
        /// <summary>
        /// Holds the constructor argument; only OnAppearing reads it, passing it to LoadData.
        /// </summary>
        string gameID = string.Empty;
        ActivityIndicator activity;
        ListView listView;
        StackLayout slTop;
        /// <summary>
        /// Flag read and written only by the row tap handler at the end of the class.
        /// </summary>
        bool _userTapped;

        /// <summary>
        /// data is the game id; the constructor builds the layout but loads nothing.
        /// </summary>
        public GameResults (string data)
		{
            InitializeComponent ();
            gameID = data;            
            Title = AppResources.lblScoreBoard;

            activity = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White
            };

            Label lblTitle = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 16
            };
            // These paths resolve against the page BindingContext, which OnAppearing sets after
            // loading, so the header text is empty until then.
            lblTitle.SetBinding(Label.TextProperty, "lblTitle");

            Label lblPosition = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            lblPosition.SetBinding(Label.TextProperty, "lblPosition");
            // positionVisible lets the view model hide the position line on its own, separately
            // from slTop as a whole.
            lblPosition.SetBinding(Label.IsVisibleProperty, "positionVisible");

            // Starts hidden so the unbound header labels are not shown while data loads;
            // OnAppearing makes it visible.
            slTop = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                Children = { lblTitle,lblPosition }
            };

            // The template runs once per row, so each row gets its own views and its own tap
            // recognizer, and its bindings resolve against that row's item from candidates.
            DataTemplate lisViewTemplate = new DataTemplate(() =>
            {
                StackLayout slRow = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(2, 4, 2, 5),
                };
                // BgColor comes from each item, so rows can be coloured one by one.
                slRow.SetBinding(StackLayout.BackgroundColorProperty, "BgColor");

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // Each row's tap goes to OntapOnRowTapped, in addition to the ListView.ItemTapped
                // handler below.
                tapGesture.Tapped += OntapOnRowTapped;
                slRow.GestureRecognizers.Add(tapGesture);

                // Android rows get a margin of 2 on every side; other platforms get 2, 1, 2, 0
                // with no bottom margin.
                if (Device.OS == TargetPlatform.Android)
                    slRow.Margin = new Thickness(2, 2, 2, 2);
                else
                    slRow.Margin = new Thickness(2, 1, 2, 0);

                Label lblLabelPos = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 13
                };
                lblLabelPos.SetBinding(Label.TextProperty, "LabelPosition");

                Image imgPosition = new Image()
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Aspect = Aspect.AspectFit
                };
                imgPosition.SetBinding(Image.SourceProperty, "Image");
                // WinnerHairColor fills the 40 by 40 box, showing around the image wherever
                // AspectFit leaves space.
                imgPosition.SetBinding(Image.BackgroundColorProperty, "WinnerHairColor");

                Label lblUserName = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 13
                };
                lblUserName.SetBinding(Label.TextProperty, "UserName");

                Label lblWinnerName = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 13
                };
                lblWinnerName.SetBinding(Label.TextProperty, "WinnerFullName");

                Label lblscore = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    FontSize = 13
                };
                lblscore.SetBinding(Label.TextProperty, "Score");

                // Five columns: 40 fixed for the position text, 60 fixed for the image, and the
                // rest split evenly among user name, winner name and score; on a 400-wide grid
                // each star column gets a third of the remaining 300, less column spacing.
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid.Children.Add(lblLabelPos, 0, 0);
                grid.Children.Add(imgPosition, 1, 0);
                grid.Children.Add(lblUserName, 2, 0);
                grid.Children.Add(lblWinnerName, 3, 0);
                grid.Children.Add(lblscore, 4, 0);

                slRow.Children.Add(grid);
                // The row stack, with its background, margin and tap gesture, becomes the cell's
                // view.
                return new CustomCell { View = slRow };
            });

            listView = new ListView {
                ItemTemplate = lisViewTemplate,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                BackgroundColor = Color.Transparent
            };
            // candidates is read from the page BindingContext and supplies one row per item.
            listView.SetBinding(ListView.ItemsSourceProperty, "candidates");


            // Clears SelectedItem after every tap so no row stays selected; taps with no item are
            // ignored.
            listView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null) return;
                ((ListView)sender).SelectedItem = null;
            };

            Image imgBackgroundRed = new Image
            {
                Source = Constants.redBackground,
                Aspect = Aspect.AspectFill
            };

            RelativeLayout _rlScoreBoard = new RelativeLayout();
            // Added first so it is drawn beneath the content, and sized to the layout's full width
            // and height whatever the screen size.
            _rlScoreBoard.Children.Add(imgBackgroundRed,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => parent.Width),
                Constraint.RelativeToParent((parent) => parent.Height));

            StackLayout _slMain = new StackLayout { Spacing = 10, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Center, Children = { slTop, listView } };
            // On desktop the main stack gets a WidthRequest of Constants.tabletWidth instead of
            // the default.
            if (Device.Idiom == TargetIdiom.Desktop)
                _slMain.WidthRequest = Constants.tabletWidth;
        
			_rlScoreBoard.Children.Add(_slMain,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

            Grid _gRoot = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0,0,0,0),
                BackgroundColor = Color.Transparent,
                RowDefinitions = 
                { 
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } 
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },               
                }
            };
            // The spinner shares the single cell with the scoreboard and is added after it, so it
            // draws on top.
            _gRoot.Children.Add(_rlScoreBoard, 0, 0);
            _gRoot.Children.Add(activity, 0, 0);
			
			Content = _gRoot;
			// Red page background behind the transparent root grid.
			BackgroundColor = Color.FromHex ("#DF0000");
		}
        protected async override void OnAppearing()
        {
            // Spinner is shown before loading starts.
            activity.IsRunning = true;
            activity.IsVisible = true;

            var model = new GameResultsViewModel();
            // LoadData is awaited before BindingContext is assigned, so bindings first see the
            // loaded data.
            await model.LoadData(gameID);
            BindingContext = model;

            // Waits 500 ms after binding before hiding the spinner and showing the content.
            await Task.Delay(500);
            activity.IsRunning = false;
            activity.IsVisible = false;

            // Header and list become visible only after the model is bound.
            slTop.IsVisible = true;
            listView.IsVisible = true;
        }

        /// <summary>
        /// Returns at once if the flag is set; otherwise sets it and clears it again before
        /// returning, so every call ends with the flag false.
        /// </summary>
        void OntapOnRowTapped(object sender, EventArgs e)
        {
            if (_userTapped)
                return;

            _userTapped = true;            
            this._userTapped = false;
        }
    }
}
