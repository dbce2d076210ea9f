/*
 * Builds the game selection page entirely in code. A toolbar shows the hero image and user name,
 * and a bound list of games gives each cell info, splash, start and results buttons. A hidden
 * splash overlay, an activity indicator and a spaceship image are layered on top in one grid cell.
 * OnAppearing loads a GameSelectionViewModel, makes it the binding context and only then reveals
 * the list, hiding the indicator that starts out visible. All commands and the close handler share
 * the _userTapped flag, so taps are ignored while another action is still awaiting. Start and
 * results check connectivity first and open a no-network page modally when offline.
 */
using IxvoVel.Renders;
using IxvoVel.Resx;
using IxvoVel.ViewModels;
using Plugin.Connectivity;
using Syncfusion.SfChart.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxvoVel.Helpers;

namespace IxvoVel.Views.Game
{
	public partial class GameSelection : ContentPage
	{
		/// <summary>
		/// Set at the start of each handler and cleared at its end, so any tap arriving while a
		/// delay, navigation or alert is still awaited returns at once.
		/// </summary>
		bool _userTapped;
		/// <summary>
		/// Created running and visible so the page looks busy until OnAppearing hides it; the
		/// commands later reuse it as a short busy spinner.
		/// </summary>
		ActivityIndicator activity;
		Image spaceShipImg;
		StackLayout layoutSplash;
		StackLayout layoutMain;
		StackLayout layoutBottom;
		#region Properties
		/// <summary>
		/// Expression-bodied, so every read builds a new Command; the item template reads it once
		/// per cell. The parameter is the cell's QuizID, passed to LevelSelection as a string.
		/// </summary>
		public Command OnStartClick => new Command(async obj =>
		{
			if (_userTapped)
				return;
			_userTapped = true;
			// Offline: the spinner shows for 500 ms, then NoNetworkConnection is pushed modally
			// and no level page opens.
			if (!CrossConnectivity.Current.IsConnected)
			{
				activity.IsRunning = true;
				activity.IsVisible = true;
				await Task.Delay(500);
				activity.IsRunning = false;
				activity.IsVisible = false;
				await Navigation.PushModalAsync(new NoNetworkConnection());
			}
			else
			{
				// Online: the ship shows and spins, and the 2500 ms delay matches the duration in
				// Animate, so navigation happens as the spin ends.
				spaceShipImg.IsVisible = true;
				Animate(spaceShipImg);
				await Task.Delay(2500);
				await Navigation.PushAsync(new LevelSelection(obj.ToString()));
				// Hidden only after PushAsync completes, so the ship is gone when the user comes
				// back to this page.
				spaceShipImg.IsVisible = false;

			}
			// Reached after either branch, re-enabling taps only once the awaited navigation has
			// finished.
			_userTapped = false;
		});

		/// <summary>
		/// Uses the same guard and offline path as start. Online, the spinner stays visible from
		/// the 1000 ms delay until the GamePrizes push completes.
		/// </summary>
		public Command OnWinnerClick => new Command(async obj =>
		{
			if (_userTapped)
				return;
			_userTapped = true;
			if (!CrossConnectivity.Current.IsConnected)
			{
				
				activity.IsRunning = true;
				activity.IsVisible = true;
				await Task.Delay(500);
				activity.IsRunning = false;
				activity.IsVisible = false;
				await Navigation.PushModalAsync(new NoNetworkConnection());
			}
			else
			{
				activity.IsRunning = true;
				activity.IsVisible = true;
				await Task.Delay(1000);	
				await Navigation.PushAsync(new GamePrizes(obj.ToString()));
				activity.IsRunning = false;
				activity.IsVisible = false;

			}
			_userTapped = false;

		});



		/// <summary>
		/// Does no connectivity check. After a 1000 ms spinner it shows the bound GameDescription
		/// as the alert text, and taps stay blocked until the alert is dismissed because
		/// DisplayAlert is awaited.
		/// </summary>
		public Command OnInfoClick => new Command(async obj =>
		{
			if (_userTapped)
				return;
			_userTapped = true;
			activity.IsRunning = true;
			activity.IsVisible = true;
			await Task.Delay(1000);
			activity.IsRunning = false;
			activity.IsVisible = false;
			await DisplayAlert(AppResources.lblGameInformation, obj.ToString(), "OK");
			_userTapped = false;
		});

		public Command OnSplashClick => new Command(async obj =>
		{
			if (_userTapped)
				return;
			_userTapped = true;
			activity.IsRunning = true;
			activity.IsVisible = true;
			await Task.Delay(1000);
			activity.IsRunning = false;
			activity.IsVisible = false;
			// The overlay is revealed and animated only when hidden; if it is already showing, the
			// tap just shows the spinner.
			if (!layoutSplash.IsVisible)
			{
				layoutSplash.IsVisible = true;
				// Runs over 2200 ms. Scale goes from 1 to 2 in the first half with SpringIn, a
				// full 360 degree turn spans the whole run, and scale goes from 2 back to 1 in the
				// second half with SpringOut. At 1100 ms the scale is 2 and the rotation is about
				// 180, so the overlay ends at its original size and angle.
				Animation anim1 = new Animation();
				Animation anim_Scale1 = new Animation(v => layoutSplash.Scale = v, 1, 2, Easing.SpringIn);
				Animation anim_Rotate = new Animation(v => layoutSplash.Rotation = v, 0, 360);
				Animation anim_Scale2 = new Animation(v => layoutSplash.Scale = v, 2, 1, Easing.SpringOut);

				anim1.Add(0, 0.5, anim_Scale1);
				anim1.Add(0, 1, anim_Rotate);
				anim1.Add(0.5, 1, anim_Scale2);
				// The rate of 16 ms per frame gives roughly 60 updates per second.
				anim1.Commit(this, "ChildAnimations", 16, 2200);
			}
			_userTapped = false;
		});
		#endregion

		#region Constructors
		public GameSelection()
		{
			
			// Loads the XAML part first; Content is replaced with the code-built grid at the end
			// of the constructor.
			InitializeComponent();

			Title = AppResources.lblGameSelection;
			// Black at 50% alpha, used as the background of the start and results buttons.
			Color semiTransparentColor = new Color(0, 0, 0, 0.50);

            // File name comes from the stored hero setting, so HeroImage "3" gives
            // "hero_toolbar_3.png". The background is the stored hex hair color.
            Image itemImage = new Image
            {
                Source = "hero_toolbar_" + IxvoVel.Helpers.Settings.HeroImage + ".png", 
				BackgroundColor = Color.FromHex(IxvoVel.Helpers.Settings.HairColor),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			activity = new ActivityIndicator
			{
				IsRunning = true,
				IsVisible = true,
				Color = Color.White,
				HorizontalOptions = LayoutOptions.Center,
			};

			Label lbl = new Label
			{
				Text = "#" + IxvoVel.Helpers.Settings.UserName,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			// Has a single auto-height row and star column. The image and label are both placed at
			// 0,0, so the user name sits over the hero image.
			Grid gridsmall = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent,
				RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
					}
			};

			gridsmall.Children.Add(itemImage, 0, 0);
			gridsmall.Children.Add(lbl, 0, 0);

			StackLayout toolbarStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				Children = { gridsmall }
			};

			var bottomImage = new Image
			{
				Source = Constants.bottomControlImage,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			// Starts hidden and is shown by OnAppearing together with the list.
			layoutBottom = new StackLayout
			{
				VerticalOptions = LayoutOptions.End,
				IsVisible = false,
				Children = { bottomImage }
			};


			// The factory runs for each cell. Each item in games is expected to expose Color,
			// GameName, StartDate, EndDate, lblExplain, lblExplainVisible, GameDescription,
			// InfoVisible, QuizID, StartVisible and WinnersVisible.
			var template = new DataTemplate(() =>
			{
				StackLayout viewCell_stack = new StackLayout
				{
					Padding = 8,
					Spacing = 4,
					Margin = new Thickness(2, 3, 2, 2),
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
				viewCell_stack.SetBinding(StackLayout.BackgroundColorProperty, "Color");

				var horiz_stack = new StackLayout { Orientation = StackOrientation.Horizontal };
				// Horizontal despite its name: the clock icon, start date, " - " and end date sit
				// on one line.
				var vert_stack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				// Vertical: stacks the explanation label above the start and results buttons.
				var horiz_stack2 = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				var label_gamename = new Label
				{
					FontSize = 20,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.White
				};
				label_gamename.SetBinding(Label.TextProperty, "GameName");

				var label_date = new Label { TextColor = Color.White, FontSize = 13 };
				label_date.SetBinding(Label.TextProperty, "StartDate");

				var dash = new Label { Text = " - ", TextColor = Color.White, FontSize = 13 };

				var label_date1 = new Label { TextColor = Color.White, FontSize = 13 };
				label_date1.SetBinding(Label.TextProperty, "EndDate"); 

				Image clockImage = new Image
				{
							Source = Constants.clockImage,
							WidthRequest = 22,
							HeightRequest = 22
				};

				horiz_stack.Children.Add(label_gamename);

				vert_stack.Children.Add(clockImage );
				vert_stack.Children.Add(label_date);
				vert_stack.Children.Add(dash);
				vert_stack.Children.Add(label_date1);

				var lblExplain = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.White,
					FontSize =13
				};
				lblExplain.SetBinding(Label.TextProperty, "lblExplain");
				lblExplain.SetBinding(Label.IsVisibleProperty, "lblExplainVisible");

				horiz_stack2.Children.Add(lblExplain);

				var viewcell_Stack1 = new StackLayout();
				viewcell_Stack1.Children.Add(horiz_stack);
				viewcell_Stack1.Children.Add(vert_stack);
				viewcell_Stack1.Children.Add(horiz_stack2);

				var infoButton = new Button
				{
					Image = Constants.infoImage,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 30,
					WidthRequest = 30,
					BackgroundColor = Color.Transparent,
					Command = OnInfoClick,
					Margin = new Thickness(8, 0, 4, 0)
				};
				infoButton.SetBinding(Button.CommandParameterProperty, "GameDescription");
				infoButton.SetBinding(Button.IsVisibleProperty, "InfoVisible");

				// The info and splash buttons follow the game name in the same row, aligned to the
				// end.
				horiz_stack.Children.Add(infoButton);

				var splashButton = new Button
				{
					Image = "earth_icon.png",
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 30,
					WidthRequest = 30,
					BackgroundColor = Color.Transparent,
					Command = OnSplashClick,
					Margin = new Thickness(10, 0, 0, 0)
				};
				splashButton.SetBinding(Button.CommandParameterProperty, "QuizID");

				horiz_stack.Children.Add(splashButton);

				// Start and results both send QuizID. Their separate visibility bindings let an
				// item show either button, both or neither.
				var startButton = new Button
				{
					Text = AppResources.btnStartGame,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 40,
					WidthRequest = 180,
					TextColor = Color.White,
					BackgroundColor = semiTransparentColor,
					Command = OnStartClick,
					FontSize = 13,
					BorderWidth = 1
				};
				startButton.SetBinding(Button.CommandParameterProperty, "QuizID");
				startButton.SetBinding(Button.IsVisibleProperty, "StartVisible");

				horiz_stack2.Children.Add(startButton);

				var winnerButton = new Button
				{
					Text = AppResources.lblViewResults,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 40,
					WidthRequest = 180,
					TextColor = Color.White,
					BackgroundColor = semiTransparentColor,
					Command = OnWinnerClick,
					FontSize = 13,
					BorderWidth = 1
				};
				winnerButton.SetBinding(Button.CommandParameterProperty, "QuizID");
				winnerButton.SetBinding(Button.IsVisibleProperty, "WinnersVisible");

				horiz_stack2.Children.Add(winnerButton);

				Grid vm_grid = new Grid();
				vm_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				vm_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
				vm_grid.Children.Add(viewcell_Stack1, 0, 0);

				viewCell_stack.Children.Add(vm_grid);

				return new CustomCell { View = viewCell_stack };
			});

			var list = new ListView
			{
				ItemTemplate = template,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None 
			};

			// Binds to "games" on the binding context, which is set only in OnAppearing, so the
			// list is empty until loading finishes.
			list.SetBinding(ListView.ItemsSourceProperty, ("games"));
			list.BackgroundColor = Color.Transparent;
			
			// Clears the selection after each tap so the row does not stay highlighted; taps on a
			// null item are ignored.
			list.ItemTapped += (sender, e) =>
			{
				if (e.Item == null)
					return;
				((ListView)sender).SelectedItem = null;

			};

			var lblListTitle = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 20,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White
			};
			lblListTitle.SetBinding(Label.TextProperty, ("lblTitle"));

            // On tablets the list width is fixed to Constants.tabletWidth instead of following the
            // layout.
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                list.WidthRequest = Constants.tabletWidth;
            }

			// Hidden until OnAppearing has loaded the games. The Margin set here is overwritten
			// just below by the platform check.
			layoutMain = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(6, 2),
				Margin = new Thickness(0, 6, 0, 4),
				IsVisible = false,
				Children = { lblListTitle, list }
			};

			if (Device.OS == TargetPlatform.Android)
			{
				// Android gets a 20 unit top margin; other platforms get 4.
				layoutMain.Margin = new Thickness(0, 20,0,4);

			}
			else
			{
				layoutMain.Margin = new Thickness(0, 4, 0, 4);

			}
			spaceShipImg = new Image
			{
				Source = Constants.spaceShipImage,
				IsVisible = false,
				HorizontalOptions = LayoutOptions.Center,
			};
			var backgroundImage = new Image { Source = Constants.planetsBackground, Aspect = Aspect.AspectFill };
			// The background, main content and splash overlay are each pinned to the origin and
			// sized to the parent's full width and height, so they overlap in the order added.
			var gridLayout = new RelativeLayout();
			gridLayout.Children.Add(backgroundImage,
							Constraint.Constant(0),
							Constraint.Constant(0),
							Constraint.RelativeToParent((parent) =>
							{
								return parent.Width;
							}),
							Constraint.RelativeToParent((parent =>
							{
								return parent.Height;
							})));

			var mainLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 10,
				Children = { toolbarStack, layoutMain, layoutBottom }
			};

			gridLayout.Children.Add(mainLayout,
							Constraint.Constant(0),
							Constraint.Constant(0),
							Constraint.RelativeToParent((parent) =>
							{
								return parent.Width;
							}),
							Constraint.RelativeToParent((parent =>
							{
								return parent.Height;
							})));

			var splashImage = new Image
			{
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromHex(IxvoVel.Helpers.Settings.HairColor),
				Aspect = Aspect.AspectFit
			};
			// Chooses the language variant by locale: 2 selects "_EN", anything else "_EL". For
			// example, HeroImage "3" with locale 2 gives "splash_2_3_EN.png".
			splashImage.Source = CultureHelper.GetCurrentLocale() == 2 ? "splash_2_" + IxvoVel.Helpers.Settings.HeroImage + "_EN.png" : "splash_2_" + IxvoVel.Helpers.Settings.HeroImage + "_EL.png";
			var labelSplash = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 13,
				Text = AppResources.lblHeroSave + " #" + IxvoVel.Helpers.Settings.UserName
			};
			
			var closeButton = new Button
			{
				WidthRequest = 30,
				HeightRequest = 30,
				BackgroundColor = Color.Transparent,
				Image = "close.png",
				HorizontalOptions = LayoutOptions.End

			};

            // Close goes through OnCloseTapped, the only way the overlay is hidden again once
            // shown.
            closeButton.Clicked += OnCloseTapped;

			StackLayout splashStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,			
				Children = {closeButton ,splashImage, labelSplash}
			};
			ScrollView scrollSplahLayout = new ScrollView { Content = splashStack };
			// Black at 80% alpha, darkening the page behind the overlay.
			Color semiTransparentColor1 = new Color(0, 0, 0, 0.80);
			layoutSplash = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 5,
				IsVisible = false,
				BackgroundColor = semiTransparentColor1,
				Children = { scrollSplahLayout }
			};

			gridLayout.Children.Add(layoutSplash,
							Constraint.Constant(0),
							Constraint.Constant(0),
							Constraint.RelativeToParent((parent) =>
							{
								return parent.Width;
							}),
							Constraint.RelativeToParent((parent =>
							{
								return parent.Height;
							})));

			// One star cell holds all layers. Later children are drawn above earlier ones, so the
			// spinner and the spaceship appear over the list and the overlay.
			Grid grid = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent,
				RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
					},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
					},
				Children = {
					{ gridLayout, 0, 0 },
					{ layoutSplash ,0,0},
					{ activity, 0, 0 },
					{ spaceShipImg,0,0}
				}
			};

			Content = grid;

		}
		#endregion
		#region Methods
		/// <summary>
		/// Runs each time the page appears, including on return from the level or prizes pages, so
		/// the game list is rebuilt with a new view model every time.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();
           
			// Music starts only when sound is enabled and the audio service reports nothing
			// playing, so returning to the page does not restart a track already playing.
			if (IxvoVel.Helpers.Settings.SoundEnabled)
            {
                if (!DependencyService.Get<IxvoVel.Helpers.IAudio>().PlayerHasSound())
                {
                    DependencyService.Get<IxvoVel.Helpers.IAudio>().PlayAudioFile("game_music.mp3", true);
                }
            }



			var gsViewModel = new GameSelectionViewModel();
			// The context is set only after LoadGames finishes, so the bindings see the loaded
			// games. The extra 500 ms delay comes before the list is revealed.
			await gsViewModel.LoadGames();
			BindingContext = gsViewModel;
			await Task.Delay(500);
			activity.IsRunning = false;
			activity.IsVisible = false;
			layoutMain.IsVisible = true;
			layoutBottom.IsVisible = true;
		}

		/// <summary>
		/// Uses the same three-part scale and spin as the splash overlay but over 2500 ms, matching
		/// the delay in OnStartClick.
		/// </summary>
		void Animate(Image img)
		{
			Animation anim1 = new Animation();
			Animation anim_Scale1 = new Animation(v => img.Scale = v, 1, 2, Easing.SpringIn);
			Animation anim_Rotate = new Animation(v => img.Rotation = v, 0, 360);
			Animation anim_Scale2 = new Animation(v => img.Scale = v, 2, 1, Easing.SpringOut);

			anim1.Add(0, 0.5, anim_Scale1);
			anim1.Add(0, 1, anim_Rotate);
			anim1.Add(0.5, 1, anim_Scale2);
			anim1.Commit(this, "ChildAnimations", 16, 2500);
		}

        /// <summary>
        /// Synchronous, so the guard blocks closing only while another handler is mid-await. Hiding
        /// an overlay that is already hidden changes nothing.
        /// </summary>
        void OnCloseTapped(object sender, EventArgs e)
        {
            if (_userTapped)
                return;
            _userTapped = true;
            if (layoutSplash.IsVisible)
            {
                layoutSplash.IsVisible = false;
            }
			_userTapped = false;

        }
		#endregion
	}
}
