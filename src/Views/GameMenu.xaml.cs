/*
 * Builds the whole game menu page in code. The page has a header with the hero image and user
 * name, and a three-row table of start-game, results and prizes buttons over a full-size
 * background. A hidden dark overlay holds a locale-dependent rules image, and an activity
 * indicator is layered on top. All tap handlers share the _userTapped flag, so only one runs at a
 * time. The navigation handlers show the spinner, then either open a no-network page modally when
 * offline or push the chosen page after a one-second pause. The earth icon opens the overlay with
 * an animation, and the close button hides it again.
 */
using IxvoVel.Helpers;
using IxvoVel.Resx;
using IxvoVel.Views.Game;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.Views
{
    public partial class GameMenu : ContentPage
    {
        /// <summary>
        /// Shared guard for all five handlers. Each sets it on entry and clears it on exit, so a
        /// second tap that arrives while an async handler is awaiting its delay or navigation
        /// returns at once instead of pushing another page.
        /// </summary>
        bool _userTapped;

        /// <summary>
        /// Added last to the root grid cell, so it draws above the menu and the overlay. It stays
        /// hidden until a handler starts and is hidden again before or after navigation.
        /// </summary>
        ActivityIndicator activity;
        /// <summary>
        /// Kept as a field because OnImgStoryTapped and OnCloseTapped toggle its visibility, and
        /// the story animation drives its Scale and Rotation.
        /// </summary>
        StackLayout layoutSplash;

        public GameMenu()
        {
            // The XAML part loads first, but the Content assigned at the end of this constructor
            // replaces whatever the markup set.
            InitializeComponent();

            Title = AppResources.lblGame;

            activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center };

            #region Image

            var imageTopControl = new Image
            {
                Source = Constants.logoImage,
                HorizontalOptions = LayoutOptions.Center
            };

            var layoutImageControl = new ContentView
            {
                Padding = 20,
                Content = imageTopControl
            };

            // The file name is built from the stored hero choice: a HeroImage of 3 gives
            // "hero_toolbar_3.png". The stored hair colour, parsed as hex, fills the background
            // behind it.
            var img = new Image
            {
                Source = "hero_toolbar_" + Settings.HeroImage + ".png",
                BackgroundColor = Color.FromHex(Settings.HairColor),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFill
            };

            var lblName = new Label
            {
                Text = "#" + Settings.UserName,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var gridCtrl = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent
            };

            // One auto-height row and one star column. The image and the name label both go into
            // cell (0,0), so the label, added later, draws on top of the hero image.
            gridCtrl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            gridCtrl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            gridCtrl.Children.Add(img, 0, 0);
            gridCtrl.Children.Add(lblName, 0, 0);

            var layoutGrid = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children = {
                    gridCtrl
                }
            };
            #endregion

            #region Image Games

            // Each menu row follows one pattern: a background image and its text share a grid
            // cell, and each carries its own tap recognizer wired to the same handler, so tapping
            // either the picture or the text starts the action.
            var imgGames = new Image
            {
                Source = "btn_dark_blue.png",
                Opacity = 0.9,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var tapGamesImg = new TapGestureRecognizer();
            tapGamesImg.Tapped += OnImgButtonGamesTapped;
            imgGames.GestureRecognizers.Add(tapGamesImg);

            var lblGamesText = new Label
            {
                Text = AppResources.btnStartGame,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var tapGamesLbl = new TapGestureRecognizer();
            tapGamesLbl.Tapped += OnImgButtonGamesTapped;
            lblGamesText.GestureRecognizers.Add(tapGamesLbl);

            // This icon sits inside the start-game row, but it is a Button whose Clicked opens the
            // rules overlay rather than the game list.
            var imgBtnGames = new Button
            {
                WidthRequest = 30,
                HeightRequest = 30,
                BackgroundColor = Color.Transparent,
                Image = "earth_icon.png",
                VerticalOptions = LayoutOptions.Center
            };
            imgBtnGames.Clicked += OnImgStoryTapped;

            var imgBtnGamesLayout = new ContentView
            {
                Margin = new Thickness(12, 0, 0, 0),
                Content = imgBtnGames
            };

            var layoutSplashBtnGames = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { lblGamesText, imgBtnGamesLayout }
            };

            // The horizontal row holding the label and icon also gets the start-game recognizer,
            // so taps on the row itself start a game too.
            var tapGames = new TapGestureRecognizer();
            tapGames.Tapped += OnImgButtonGamesTapped;
            layoutSplashBtnGames.GestureRecognizers.Add(tapGames);

            #endregion

            #region Image Results
            var imgResults = new Image
            {
                Source = "btn_dark_blue.png",
                Opacity = 0.9,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var tapResultsImg = new TapGestureRecognizer();
            tapResultsImg.Tapped += OnImgButtonResultsTapped;
            imgResults.GestureRecognizers.Add(tapResultsImg);

            var lblResultsText = new Label
            {
                Text = AppResources.btnResults,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var tapResultsLbl = new TapGestureRecognizer();
            tapResultsLbl.Tapped += OnImgButtonResultsTapped;
            lblResultsText.GestureRecognizers.Add(tapResultsLbl);
            #endregion

            #region Image Prizes
            var imgPrizes = new Image
            {
                Source = "btn_dark_blue.png",
                Opacity = 0.9,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var tapPrizesImg = new TapGestureRecognizer();
            tapPrizesImg.Tapped += OnImgButtonPrizesTapped;
            imgPrizes.GestureRecognizers.Add(tapPrizesImg);

            var lblPrizesText = new Label
            {
                Text = AppResources.btnPrizes,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var tapPrizesLbl = new TapGestureRecognizer();
            tapPrizesLbl.Tapped += OnImgButtonPrizesTapped;
            lblPrizesText.GestureRecognizers.Add(tapPrizesLbl);
            #endregion

            #region bottom Image

            Image bottomImage = new Image
            {
                Source = Constants.bottomControlImage,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
            };

            var imgBottomLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                Children = { bottomImage }
            };
            #endregion

            #region Game table

            // Three star rows split the table height evenly, from top to bottom: games, results,
            // prizes.
            var gameTable = new Grid();

            gameTable.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gameTable.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gameTable.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            gameTable.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            gameTable.Children.Add(imgGames, 0, 0);
            gameTable.Children.Add(layoutSplashBtnGames, 0, 0);

            gameTable.Children.Add(imgResults, 0, 1);
            gameTable.Children.Add(lblResultsText, 0, 1);
            gameTable.Children.Add(imgPrizes, 0, 2);
            gameTable.Children.Add(lblPrizesText, 0, 2);
            gameTable.RowSpacing = 10;
            #endregion

            // On Android the table is centred vertically. Other platforms let it fill the space
            // between the header and the bottom image.
            var layoutMiddleControl = new StackLayout
            {
                VerticalOptions = Device.OS == TargetPlatform.Android ? LayoutOptions.CenterAndExpand : LayoutOptions.FillAndExpand,
                Children = { gameTable }
            };

            var imageBackground = new Image
            {
                Source = Constants.burnedBackground,
                Aspect = Aspect.AspectFill
            };

            // Children draw in the order added: background first, then the menu column, then the
            // overlay. Each is pinned at (0,0) and sized to the parent's full width and height.
            var maincontent = new RelativeLayout();

            maincontent.Children.Add(imageBackground,
                     xConstraint: Constraint.Constant(0),
                     yConstraint: Constraint.Constant(0),
                     widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                     heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            var mainLayout = new StackLayout();

            mainLayout.Children.Add(layoutGrid);
            mainLayout.Children.Add(layoutMiddleControl);
            mainLayout.Children.Add(imgBottomLayout);

            maincontent.Children.Add(mainLayout,
                    xConstraint: Constraint.Constant(0),
                    yConstraint: Constraint.Constant(0),
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            #region Rules

            // A locale code of 2 selects the EN rules image; any other value falls to the EL one.
            var lyoutForTable = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                Source = CultureHelper.GetCurrentLocale() == 2 ? "splash_1_EN.png" : "splash_1_EL.png"

            };

            #region image Close

            var imgBtnClose = new Button
            {
                WidthRequest = 30,
                HeightRequest = 30,
                BackgroundColor = Color.Transparent,
                Image = "close.png",
                HorizontalOptions = LayoutOptions.End,
            };
            imgBtnClose.Clicked += OnCloseTapped;
            #endregion

            // Black at 0.8 alpha dims the menu behind the overlay while leaving it faintly
            // visible.
            var backgroundSplash = new Color(0, 0, 0, 0.8);

            // Starts hidden. Only OnImgStoryTapped shows it and only OnCloseTapped hides it.
            layoutSplash = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 5,
                IsVisible = false,
                BackgroundColor = backgroundSplash,
                Children = { imgBtnClose, lyoutForTable }
            };

            maincontent.Children.Add(layoutSplash,
                    xConstraint: Constraint.Constant(0),
                    yConstraint: Constraint.Constant(0),
                    widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                    heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            #endregion

            // Root grid with a single star cell. Everything added to it overlaps in that cell, and
            // later children draw above earlier ones.
            var gridCnt = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent
            };

            gridCnt.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridCnt.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            gridCnt.Children.Add(maincontent, 0, 0);
            gridCnt.Children.Add(layoutSplash, 0, 0);
            gridCnt.Children.Add(activity, 0, 0);

            // The ScrollView lets the layered content scroll when it is taller than the screen.
            var scroll = new ScrollView
            {
                Content = gridCnt
            };

            Content = scroll;
        }

        /// <summary>
        /// Runs on every appearance, including the return from a page pushed by the handlers below.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Music starts only when sound is enabled and the player reports no sound, so coming
            // back to this page does not start the track a second time while it is still playing.
            if (Settings.SoundEnabled
                && !DependencyService.Get<IAudio>().PlayerHasSound())
            {
                DependencyService.Get<IAudio>().PlayAudioFile("game_music.mp3", true);
            }
        }

        /// <summary>
        /// Start-game handler, also wired to the row label and row layout. It is async void because
        /// it is an event handler.
        /// </summary>
        async void OnImgButtonGamesTapped(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            // When offline, a 500 ms pause keeps the spinner visible briefly. The spinner is
            // hidden before the modal no-network page opens.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Task.Delay(500);

                activity.IsRunning = false;
                activity.IsVisible = false;

                await Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                // When online, the page is built first, then a 1000 ms pause, then it is pushed
                // onto the navigation stack. The spinner is hidden only after the push completes.
                var gamesPage = new GameSelection();

                await Task.Delay(1000);

                await Navigation.PushAsync(gamesPage);

                activity.IsRunning = false;
                activity.IsVisible = false;
            }

            // The flag is cleared only after the awaited navigation returns, which blocks taps on
            // every other menu item for the whole sequence.
            _userTapped = false;
        }

        /// <summary>
        /// Same flow as the start-game handler, but it pushes GameResultsSelection.
        /// </summary>
        async void OnImgButtonResultsTapped(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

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
                var resultsPage = new GameResultsSelection();

                await Task.Delay(1000);

                await Navigation.PushAsync(resultsPage);

                activity.IsRunning = false;
                activity.IsVisible = false;
            }

            _userTapped = false;
        }

        /// <summary>
        /// Same flow as the start-game handler, but it pushes GamePrizesSelection.
        /// </summary>
        async void OnImgButtonPrizesTapped(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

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
                var prizesPage = new GamePrizesSelection();

                await Task.Delay(1000);

                await Navigation.PushAsync(prizesPage);

                activity.IsRunning = false;
                activity.IsVisible = false;
            }

            _userTapped = false;
        }

        /// <summary>
        /// Unlike the navigation handlers, this one has no connectivity check. It always shows the
        /// spinner for one second and then opens the overlay.
        /// </summary>
        async void OnImgStoryTapped(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            await Task.Delay(1000);

            activity.IsRunning = false;
            activity.IsVisible = false;

            // If the overlay is already visible, the handler only performs the spinner pause.
            if (!layoutSplash.IsVisible)
            {
                layoutSplash.IsVisible = true;

                // Parent animation whose children run on a 0 to 1 timeline. grow scales from 1 to
                // 2 over the first half with SpringIn. bounce scales from 2 back to 1 over the
                // second half with SpringOut. spin rotates from 0 to 360 across the whole run.
                Animation spring = new Animation();

                Animation grow = new Animation(v => layoutSplash.Scale = v, 1, 2, Easing.SpringIn);
                Animation spin = new Animation(v => layoutSplash.Rotation = v, 0, 360);
                Animation bounce = new Animation(v => layoutSplash.Scale = v, 2, 1, Easing.SpringOut);

                spring.Add(0.0, 0.5, grow);
                spring.Add(0.0, 1, spin);
                spring.Add(0.5, 1, bounce);

                // The animation is registered on the page under the name "ChildAnimations", with a
                // 16 ms frame interval and a length of 2200 ms. Grow covers 0 to 1100 ms, bounce
                // covers 1100 to 2200 ms, and the overlay ends at Scale 1 and Rotation 360, which
                // looks the same as 0.
                spring.Commit(this, "ChildAnimations", 16, 2200);
            }

            _userTapped = false;
        }

        /// <summary>
        /// Synchronous, so it sets and clears the flag within a single call. It still returns early
        /// while an async handler holds the flag, so closing is ignored during a pending navigation
        /// or the story pause.
        /// </summary>
        void OnCloseTapped(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

            _userTapped = true;

            // Only visibility is reset. Scale and Rotation keep the values the last animation
            // left, which the next opening animation sets again from its start values.
            if (layoutSplash.IsVisible)
            {
                layoutSplash.IsVisible = false;
            }

            _userTapped = false;
        }
    }
}
