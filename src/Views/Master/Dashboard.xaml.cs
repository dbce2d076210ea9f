/*
 * Builds the dashboard page entirely in code: a full-size background image under a logo and four
 * equal rows of tappable tiles for news, surveys, games and green reports, plus a toolbar info
 * item. Tile taps go to handlers that share one _userTapped flag and one activity indicator, so a
 * tap arriving while another handler is still awaiting returns at once. Each time the page
 * appears, a fresh DashboardViewModel loads news and then becomes the binding context for the tile
 * labels. When offline, every tile except green reports opens a no-network modal instead of its
 * target page.
 */
using IxvoVel.Helpers;
using IxvoVel.Resx;
using IxvoVel.ViewModels;
using IxvoVel.Views.News;
using IxvoVel.Views.Survey;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace IxvoVel.Views.Master
{
    public partial class Dashboard : ContentPage
    {
        public Dashboard()
        {
            InitializeComponent();
            // Sets the back-button title for pages pushed on top of this one, so their back button
            // shows no text.
            NavigationPage.SetBackButtonTitle(this, "");
            // Created before the toolbar and grid because the tap handlers and OnInfoClick use it;
            // it starts hidden and is later placed over the whole page in the same grid cell.
            activity = new ActivityIndicator() { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            // OnInfoClick builds a new Command on every read; it is read once here, so the toolbar
            // item keeps that single instance.
            ToolbarItems.Add(new ToolbarItem { Icon = "info_icon.png", Order = ToolbarItemOrder.Primary, Command = OnInfoClick });
            var image = new Image() { Source = "MM_logo_v2.png", HorizontalOptions = LayoutOptions.Center, WidthRequest = 220 };
            var lblMoto = new Label() { TextColor = Color.White, FontSize = 22, FontAttributes = FontAttributes.Bold, Text = AppResources.lblMoto, HorizontalOptions = LayoutOptions.Center };
            // The motto label keeps its place in the header stack but is not shown.
            lblMoto.IsVisible = false;
            var StackImage = new StackLayout() { VerticalOptions = LayoutOptions.Start, Padding = new Thickness(10, 20) };
            StackImage.Children.Add(image);
            StackImage.Children.Add(lblMoto);
            // The news row has four recognizers, on the image, both labels and their stack, all
            // bound to the same handler. The stack sits over the image in the same cell, so a tap
            // on the labels lands on them rather than on the image.
            imgButtonNews = new Image() { Source = "btn_grey.png", Opacity = 0.9, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            var tapImgNews = new TapGestureRecognizer();
            tapImgNews.Tapped += OnImgButtonNewsTapped;
            imgButtonNews.GestureRecognizers.Add(tapImgNews);
            lblNews = new Label() { FontSize = 22, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            // Binding paths name properties on the view model assigned in OnAppearing; until then
            // the labels have no context and show nothing.
            lblNews.SetBinding(Label.TextProperty, "lblNews");
            var tapLblNews = new TapGestureRecognizer();
            tapLblNews.Tapped += OnImgButtonNewsTapped;
            lblNews.GestureRecognizers.Add(tapLblNews);
            lblUnreadNews = new Label() { FontSize = 16, TextColor = Color.FromHex("#DF0000"), VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Italic };
            lblUnreadNews.SetBinding(Label.TextProperty, "lblUnreadNews");
            // Visibility is bound as well as text, so the view model decides when the unread
            // marker appears at all.
            lblUnreadNews.SetBinding(VisualElement.IsVisibleProperty, "lblUnreadNewsVisible");
            var tapUnreadNews = new TapGestureRecognizer();
            tapUnreadNews.Tapped += OnImgButtonNewsTapped;
            lblUnreadNews.GestureRecognizers.Add(tapUnreadNews);
            var contentviewTR = new ContentView() { Margin = new Thickness(5,0,0,0), Content = lblUnreadNews};
            var stack = new StackLayout() { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal};
            stack.Children.Add(lblNews);
            stack.Children.Add(contentviewTR);
            var tapStackNews = new TapGestureRecognizer();
            tapStackNews.Tapped += OnImgButtonNewsTapped;
            stack.GestureRecognizers.Add(tapStackNews);
            imgButtonSurveys = new Image() { Source = "btn_dark_grey.png", Opacity = 0.9, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            var tapImgSurveys = new TapGestureRecognizer();
            tapImgSurveys.Tapped += OnImgButtonSurveysTapped;
            imgButtonSurveys.GestureRecognizers.Add(tapImgSurveys);
            lblSurveys = new Label() { FontSize = 22, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lblSurveys.SetBinding(Label.TextProperty, "lblSurveys");
            var tapLblSurveys = new TapGestureRecognizer();
            tapLblSurveys.Tapped += OnImgButtonSurveysTapped;
            lblSurveys.GestureRecognizers.Add(tapLblSurveys);
            imgButtonGames = new Image() { Source = "btn_blue_game.png", Opacity = 0.9, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            var tapImgGames = new TapGestureRecognizer();
            tapImgGames.Tapped += OnImgButtonGamesTapped;
            imgButtonGames.GestureRecognizers.Add(tapImgGames);
            lblGames = new Label() { FontSize = 22, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lblGames.SetBinding(Label.TextProperty, "lblGames");
            var tapLblGames = new TapGestureRecognizer();
            tapLblGames.Tapped += OnImgButtonGamesTapped;
            lblGames.GestureRecognizers.Add(tapLblGames);
            // The green-reports row has only an image and no text label, so this single recognizer
            // is its only tap target.
            imgButtonGreenReports = new Image() { Source = "button_green2.png", Opacity = 0.9, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            var tapImgGreenReports = new TapGestureRecognizer();
            tapImgGreenReports.Tapped += OnImgButtonGreenReportsTapped;
            imgButtonGreenReports.GestureRecognizers.Add(tapImgGreenReports);

            // Four star rows of height 1 split the grid height evenly, one tile per row. Within a
            // cell the child added later is drawn above the one added earlier, so each label sits
            // on its button image.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(imgButtonNews, 0, 0);
            grid.Children.Add(stack, 0, 0);
            grid.Children.Add(imgButtonSurveys, 0, 1);
            grid.Children.Add(lblSurveys, 0, 1);
            grid.Children.Add(imgButtonGames, 0, 2);
            grid.Children.Add(lblGames, 0, 2);
            grid.Children.Add(imgButtonGreenReports, 0, 3);
            grid.RowSpacing = 10;


            var StackButton = new StackLayout() { VerticalOptions = LayoutOptions.Center };
            StackButton.Children.Add(grid);
            // The background and the content stack both get constraints of origin 0,0 and the
            // parent's full width and height. They overlap exactly, and the stack, added second,
            // draws on top.
            var image2 = new Image() { Source = Constants.redBackground, Aspect = Aspect.AspectFill};
            var layoutImage = new RelativeLayout();
            layoutImage.Children.Add(image2, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
            var StackStdView = new StackLayout() { };
            StackStdView.Children.Add(StackImage);
            StackStdView.Children.Add(StackButton);
            layoutImage.Children.Add(StackStdView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));

            var Page = new Grid() { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, Padding = new Thickness(0, 0, 0, 0), BackgroundColor = Color.Transparent, RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } } };
            Page.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Page.Children.Add(layoutImage, 0, 0);
            // The indicator shares cell 0,0 with the whole layout and is added last, so when
            // visible it is centered over everything.
            Page.Children.Add(activity, 0, 0);
            // The ScrollView lets the whole layout scroll when it is taller than the screen.
            Content = new ScrollView { Content = Page };
        }
              
        /// <summary>
        /// Runs on every appearance, including returns from pages pushed by the handlers. Audio is
        /// stopped only when sound is enabled and the player reports sound. A new view model is
        /// built and LoadNews is awaited before it is bound, so the bound labels refresh only once
        /// loading finishes.
        /// </summary>
        protected override async void OnAppearing()
         {
            base.OnAppearing();
            if(Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
            {
                DependencyService.Get<IAudio>().PlayerStop();
            }
            var dsViewModel = new DashboardViewModel();
            await dsViewModel.LoadNews();

            this.BindingContext = dsViewModel;
        } 
        /// <summary>
        /// One re-entrancy guard shared by all four tile handlers and the info command. Events run
        /// on the UI thread, so a second tap during an await sees true and returns without acting.
        /// </summary>
        private bool _userTapped = false;
        Image imgButtonNews;
        Label lblNews;
        Image imgButtonSurveys;
        Label lblSurveys;
        Image imgButtonGames;
        Label lblGames;
        Label lblUnreadNews;
        Image imgButtonGreenReports;
        Label lblGreenReports;
        ActivityIndicator activity;


        /// <summary>
        /// Offline path: waits 500 ms with the indicator showing, hides it, then awaits the
        /// no-network modal. Online path: awaits the push of NewsSelection, then hides the
        /// indicator. Either way the guard is cleared only after navigation completes.
        /// </summary>
        private async void OnImgButtonNewsTapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                await Navigation.PushAsync(new NewsSelection());
                activity.IsRunning = false;
                activity.IsVisible = false;
            }
            _userTapped = false;
        }

        /// <summary>
        /// Same flow as the news handler, with SurveySelection as the online target.
        /// </summary>
        private async void OnImgButtonSurveysTapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                await Navigation.PushAsync(new SurveySelection());
                activity.IsRunning = false;
                activity.IsVisible = false;
            }
            _userTapped = false;
        }
        /// <summary>
        /// Same flow as the news handler, with GameMenu as the online target.
        /// </summary>
        private async void OnImgButtonGamesTapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                await Navigation.PushAsync(new GameMenu());
                activity.IsRunning = false;
                activity.IsVisible = false;
            }
            _userTapped = false;
        }
        /// <summary>
        /// Unlike the other handlers, both branches leave the indicator visible until their awaited
        /// call returns, then hide it in one place. Online it opens no page: after 500 ms it shows
        /// a coming-soon alert, and DisplayAlert completes only when the alert is dismissed. The
        /// indicator therefore stays on behind the alert.
        /// </summary>
        private async void OnImgButtonGreenReportsTapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);
                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                await Task.Delay(500);
                await DisplayAlert(AppResources.lblInformation, AppResources.lblComingSoon, "OK");
            }
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }
        /// <summary>
        /// The command skips the connectivity check. It shows the indicator for a fixed 1000 ms,
        /// hides it, then awaits the Contact modal before clearing the shared guard.
        /// </summary>
        public Command OnInfoClick
        {
            get { return new Command(
                async obj =>
                {
                if (_userTapped) return;
                _userTapped = true;
                activity.IsRunning = true;
                activity.IsVisible = true;
                await Task.Delay(1000);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await Navigation.PushModalAsync(new Contact());
                _userTapped = false;
                }
                ); }
        }
    }
}
