/*
 * Shows the prizes of one game as a list over a red background, and opens a prize's detail page
 * when a row is tapped. The constructor only stores the game id and prepares the spinner and the
 * toolbar button. OnAppearing builds the whole layout each time the page appears, binds it to a
 * new GamePrizesViewModel loaded for that id, and shows the list after a fixed 1.5 second wait.
 * Row taps and the toolbar command share the _userTapped flag and the one spinner, so while either
 * is running, another tap from either source is ignored.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxvoVel.ViewModels;
using System.Net.Http;
using Newtonsoft.Json;
using IxvoVel.Models;
using IxvoVel.Renders;
using IxvoVel.Helpers;
using System.ComponentModel;
using System.Threading.Tasks;

namespace IxvoVel.Views.Game
{
    public partial class GamePrizes : ContentPage
    {
        /// <summary>
        /// One spinner is used by the page load, by row taps and by the toolbar command.
        /// OnAppearing puts it in the same grid cell as the content, so it covers the page.
        /// </summary>
        private ActivityIndicator activity;
        /// <summary>
        /// Set while a row tap or the info command is awaiting. Both check it first and return if
        /// it is set, so repeated taps are dropped until the running handler clears it.
        /// </summary>
        private bool _userTapped = false;
        /// <summary>
        /// The id passed to the constructor. OnAppearing hands it to LoadPrizes each time the page
        /// appears.
        /// </summary>
        private string gameID = string.Empty;
        public GamePrizes(string data)
        {
            InitializeComponent();
            this.Title = IxvoVel.Resx.AppResources.lblPrizes;
            this.gameID = data;

            // Created hidden. It only becomes part of the page once OnAppearing adds it to
            // gridFinal.
            this.activity = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            // The OnInfoClick getter builds a new Command each time it is read. It is read here
            // once, so this button keeps that one instance.
            this.ToolbarItems.Add(new ToolbarItem
            {
                Icon = "game_icon.png",
                Order = ToolbarItemOrder.Primary,
                Command = this.OnInfoClick
            });
        }

        /// <summary>
        /// Rebuilds the view model, row template, list and layout each time the page appears,
        /// including on return from PrizePage. The list stays hidden until the delay at the end has
        /// passed.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Black at alpha 0.2, used behind each row card so the red background shows through.
            Color semiTransparentColor = new Color(0, 0, 0, 0.2);

            activity.IsRunning = true;
            activity.IsVisible = true;

            var prizes = new GamePrizesViewModel();
            // LoadPrizes is not awaited, so the binding context is set as soon as the call
            // returns.
            prizes.LoadPrizes(this.gameID);
            this.BindingContext = prizes;

            // Each row has a two-column grid, with the prize name and a "View more" hint on the
            // left and the prize image on the right. Below it is a winner strip whose visibility
            // follows RowVisible.
            var dataTemplate = new DataTemplate(() =>
            {

                StackLayout slInner = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

                Image heroImage = new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.End, HeightRequest = 80, Aspect = Aspect.AspectFit };
                heroImage.SetBinding(Image.SourceProperty, "PrizeImage");

                Label prizeLabel = new Label { TextColor = Color.White, FontSize = 17, FontAttributes = FontAttributes.Bold };
                prizeLabel.SetBinding(Label.TextProperty, "PrizeName");

                StackLayout sl = new StackLayout();
                sl.Children.Add(prizeLabel);

                Label viewMore = new Label { Text = IxvoVel.Resx.AppResources.lblViewMore, TextColor = Color.White, FontSize = 14, FontAttributes = FontAttributes.Italic };

                StackLayout outerStackLayout = new StackLayout
                {
                    Children =
                        {
                            sl,viewMore
                        }
                };

                // Two equal star columns split the row in half. For example, a 300-unit row gives
                // 150 units to the text and 150 to the image.
                Grid gridLayout = new Grid();
                gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


                gridLayout.Children.Add(outerStackLayout, 0, 0);
                gridLayout.Children.Add(heroImage, 1, 0);

                slInner.Children.Add(gridLayout);
                Label lblWinner = new Label { VerticalOptions = LayoutOptions.Center, FontSize = 13, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
                lblWinner.SetBinding(Label.TextProperty, "WinnerFullName");

                Label lblUserName = new Label { VerticalOptions = LayoutOptions.Center, FontSize = 13, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
                lblUserName.SetBinding(Label.TextProperty, "UserName");

                Label lblWinnerScore = new Label { VerticalOptions = LayoutOptions.Center, FontSize = 13, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center };
                lblWinnerScore.SetBinding(Label.TextProperty, "Score");

                Image hairImage = new Image { WidthRequest = 50, HeightRequest = 50, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
                hairImage.SetBinding(Image.SourceProperty, "HeroImage");
                // The background follows WinnerHairColor, so that colour shows around and behind
                // the 50 by 50 image.
                hairImage.SetBinding(BackgroundColorProperty, "WinnerHairColor");

                // The fixed 50-unit first column matches the image width. The three auto columns
                // size to the user name, the winner name and the score, in that order.
                Grid g = new Grid();
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
                g.Children.Add(hairImage, 0, 0);
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                g.Children.Add(lblUserName, 1, 0);
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                g.Children.Add(lblWinner, 2, 0);
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                g.Children.Add(lblWinnerScore, 3, 0);


                StackLayout slInner2 = new StackLayout { Padding = 4, Margin = 2, VerticalOptions = LayoutOptions.Fill, Children = { g } };
                // When RowVisible is false the winner strip collapses, so rows can differ in
                // height; hence HasUnevenRows on the list.
                slInner2.SetBinding(IsVisibleProperty, "RowVisible");

                StackLayout slInn = new StackLayout
                {
                    Padding = 4,
                    Margin = 2,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = semiTransparentColor,
                    Children =
                    {
                        slInner,slInner2
                    }
                };

                return new CustomCell() { View = slInn };
            });
            ListView lstPrizes = new ListView
            {
                ItemTemplate = dataTemplate,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            // The binding path is the view model property named "prizes", matched by exact case.
            lstPrizes.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "prizes");

            // Fetches the full prize for the tapped row. It opens PrizePage with that prize as
            // binding context, or shows a no-data alert when the fetch returns null.
            lstPrizes.ItemTapped += async (object sender, ItemTappedEventArgs args) =>
            {
                  if (_userTapped)
                {
                    return;
                }
                _userTapped = true;

                activity.IsRunning = true;
                activity.IsVisible = true;

                // The tapped item is cast to GamePrizeModel, and its PrizeID is sent to
                // GetSpecificPrize as a string.
                var gameclicked = args.Item as GamePrizeModel;
                PrizeModel p = new PrizeModel();

                p = await App.gameManager.GetSpecificPrize(gameclicked.PrizeID.ToString());

                // A fixed 1.5 second pause after the fetch keeps the spinner up before the
                // navigation or the alert.
                await Task.Delay(1500);

                if (p != null)
                {
                    PrizePage pr = new PrizePage();
                    pr.BindingContext = p;
                    await Navigation.PushAsync(pr);
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblNoData, "OK");
                }
           
                // The flag and the spinner are reset only after the page push or the alert has
                // been awaited.
                _userTapped = false;

                activity.IsRunning = false;
                activity.IsVisible = false;

            };

            // The header and footer labels take both their text and their visibility from the view
            // model, so each can be hidden on its own.
            Label lblTop = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            lblTop.SetBinding(Label.TextProperty, "lblTitle");
            lblTop.SetBinding(IsVisibleProperty, "titleVisible");

            Label lblBottom = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 16, FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            lblBottom.SetBinding(Label.TextProperty, "lblGeneralPrize");
            lblBottom.SetBinding(IsVisibleProperty, "generalPrizeVisible");


            // On desktop the list gets a fixed width from Constants.tabletWidth.
            if (Device.Idiom == TargetIdiom.Desktop)
                lstPrizes.WidthRequest = Constants.tabletWidth;


            var slList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(4, 2),
                Children = { lblTop, lstPrizes, lblBottom }
            };

            var background = new Image
            {
                Source = Constants.redBackground,
                Aspect = Aspect.AspectFill
            };

            var layout = new RelativeLayout();
            // The background image spans the parent's full width and height. slOuter below is
            // added with the same constraints and afterwards, so it sits on top.
            layout.Children.Add(
            background,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            // Starts hidden and is shown only at the end of OnAppearing.
            StackLayout slOuter = new StackLayout { Spacing = 10, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, IsVisible = false };
            slOuter.Children.Add(slList);

            layout.Children.Add(slOuter,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));


            Grid gridFinal = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            gridFinal.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridFinal.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridFinal.Children.Add(layout, 0, 0);
            // Added after layout in the same cell, so the spinner is drawn above the list.
            gridFinal.Children.Add(activity, 0, 0);

            Content = gridFinal;

            // The list is shown after this fixed wait, not when LoadPrizes completes.
            await Task.Delay(1500);


            activity.IsRunning = false;
            activity.IsVisible = false;
            slOuter.IsVisible = true;

        }

        /// <summary>
        /// Toolbar handler. It shows the terms from settingsManager when they exist and are
        /// enabled. For the StudentID values listed below, it shows a coming-soon notice instead.
        /// </summary>
        public Command OnInfoClick
        {
            get
            {
                return new Command(async obj =>
                {
                    if (_userTapped)
                    {
                        return;
                    }
                    _userTapped = true;

                    activity.IsRunning = true;
                    activity.IsVisible = true;

                    // Any StudentID not in this list of six loads the terms; the six listed IDs go
                    // to the else branch.
                    if (Settings.StudentID != "90" && Settings.StudentID != "1297" && Settings.StudentID != "1298" && Settings.StudentID != "1299" && Settings.StudentID != "1300" && Settings.StudentID != "1301")
                    {
                        var clickTerms = new SettingsModel();
                        clickTerms = await App.settingsManager.GetTerms();
                        // Nothing is shown when GetTerms returns null or the terms are disabled.
                        // The spinner and the flag are still reset afterwards.
                        if (clickTerms != null && clickTerms.IsEnabled)
                        {
                            await DisplayAlert(clickTerms.Title, clickTerms.Description, IxvoVel.Resx.AppResources.lblCancelButton);
                        }
                    }
                    else
                    {
                        await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblComingSoon, "OK");
                    }
                    activity.IsRunning = false;
                    activity.IsVisible = false;
                    _userTapped = false;
                });
            }
        }
    }
}
