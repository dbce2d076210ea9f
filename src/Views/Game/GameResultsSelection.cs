/*
 * Builds a page in code that lists games from a GameResultsSelectionViewModel. It shows a hero and
 * profile header, a bound title, a templated ListView and a bottom image, all laid over a
 * full-size background image. The constructor creates the view model, calls LoadGames and then
 * makes it the BindingContext, so the list binds to "games" and the title binds to "lblTitle".
 * Tapping a row turns on a shared ActivityIndicator, waits 1.5 seconds and pushes GameResults with
 * the tapped game's QuizID as a string. The _userTapped flag drops further taps until that push
 * completes.
 */
using System;
using System.Threading.Tasks;
using IxvoVel.Helpers;
using IxvoVel.ViewModels;
using IxvoVel.Renders;
using Xamarin.Forms;
using IxvoVel.Models;
using System.Runtime.CompilerServices;

namespace IxvoVel.Views.Game
{
    public partial class GameResultsSelection : ContentPage
    {
		/// <summary>
		/// The constructor places this in the page's root grid, and the tap handler shows it while
		/// navigation is pending.
		/// </summary>
		private ActivityIndicator activity;
		/// <summary>
		/// The tap handler sets this as it starts and clears it only after PushAsync returns, so
		/// taps during the delay or the push are ignored.
		/// </summary>
		private bool _userTapped; //used to prevent multiple taps

		/********************************************
		 *******************Constructor**************
		 *******************************************/

		public GameResultsSelection()
		{
			//initialize components
			InitializeComponent();

			Title = Resx.AppResources.lblGameResultsSelection;

			activity = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                Color = Color.White,
				HorizontalOptions = LayoutOptions.Center
            };


            //simple image with hair color as background
            var hero = new Image
            {
                Source = "hero_toolbar_" + Settings.HeroImage + ".png",
                BackgroundColor = Color.FromHex(Settings.HairColor),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            //simple profile label
            var profileLbl = new Label
            {
                Text = "#" + Settings.UserName,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            //grid so profile label sits on top of the hero image
            var heroStack = new Grid()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            // With one auto-height row and one star column, the header is as tall as the hero
            // image and spans the full width.
            heroStack.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            heroStack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The image and the label share cell (0,0), and the label draws over the image because
            // it is added second. For example, a Settings.HeroImage of "3" gives the source
            // "hero_toolbar_3.png".
            heroStack.Children.Add(hero, 0, 0);
            heroStack.Children.Add(profileLbl, 0, 0);
            StackLayout topStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };

            topStack.Children.Add(heroStack);

			//image at the bottom of the screen
			var bottomImage = new Image
			{
				Source = Constants.bottomControlImage,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var botomStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.End
			};

			botomStack.Children.Add(bottomImage);

			//Load games
			var viewModel = new GameResultsSelectionViewModel();

			// The list and title bind to the properties "games" and "lblTitle" by name once this
			// view model becomes BindingContext, so renaming those properties breaks the bindings
			// without a compile error.
			viewModel.LoadGames();

			//design table cells
			BindingContext = viewModel;

			// This factory runs for each row, and each row's views bind against that row's item,
			// which must expose GameName, StartDate and EndDate.
			var template = new DataTemplate(() =>
			{
				var wrapper = new StackLayout
				{
					Padding = new Thickness(8, 10),
					Margin = new Thickness(3, 3, 3, 3),
					VerticalOptions = LayoutOptions.Fill,
					BackgroundColor = Color.FromHex("#3F6678")
				};

				var labelStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};

				var smallStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				var imgResults = new Image
				{
					HeightRequest = 45,
					WidthRequest = 45,
					Source = Constants.resultsListImage,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center
				};

				var imageClock = new Image
				{
					Source = Constants.clockImage,
					WidthRequest = 22,
					HeightRequest = 22
				};

				var gameNameLbl = new Label
				{
					FontSize = 20,
					TextColor = Color.White
				};

				gameNameLbl.SetBinding(Label.TextProperty, "GameName");

				gameNameLbl.FontAttributes = FontAttributes.Bold;

				var lblStartDate = new Label
				{
					TextColor = Color.White,
					FontSize = 13
				};

				// The dates are bound without a converter or format string, so they appear in
				// whatever string form the item's properties give.
				lblStartDate.SetBinding(Label.TextProperty, "StartDate");

				var lblMiddle = new Label
				{
					Text = " - ",
					TextColor = Color.White,
					FontSize = 13
				};

				var lblEndDate = new Label
				{
					TextColor = Color.White,
					FontSize = 13
				};

				lblEndDate.SetBinding(Label.TextProperty, "EndDate");

				labelStack.Children.Add(gameNameLbl);
				smallStack.Children.Add(imageClock);
				smallStack.Children.Add(lblStartDate);
				smallStack.Children.Add(lblMiddle);
				smallStack.Children.Add(lblEndDate);

				var labelStack2 = new StackLayout();
				labelStack2.Children.Add(labelStack);
				labelStack2.Children.Add(smallStack);

				var wrapperGrid = new Grid();

				// The text stack takes the remaining width, while a fixed 85-unit column holds the
				// 45x45 results image at the row's end.
				wrapperGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); 
				wrapperGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85) });

				wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

				wrapperGrid.Children.Add(labelStack2, 0, 0);

				wrapperGrid.Children.Add(imgResults, 1, 0);

				wrapper.Children.Add(wrapperGrid);

				// Each row is a CustomCell whose View is the padded wrapper built above.
				return new CustomCell { View = wrapper };
			});

			// HasUnevenRows lets each row take the height of its content rather than one fixed row
			// height.
			var listView = new ListView
			{
				ItemTemplate = template,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None
			};

			listView.BackgroundColor = Color.Transparent;

			// The tap handler reads the tapped items as GameModel, so the bound collection is
			// expected to hold GameModel items.
			listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "games");

			//when a game is tapped - load game results
			listView.ItemTapped += async (sender, args) =>
			{
				if(_userTapped)
				{
					return;
				}

				_userTapped = true;

				//display Activity Indicator
				activity.IsRunning = true;
				activity.IsVisible = true;

				// The tapped game's QuizID, converted to a string, is passed to the GameResults
				// page.
				var game = args.Item as GameModel;

				//wait 1.5 seconds for user experience
				await Task.Delay(1500);

			
				await Navigation.PushAsync(new GameResults(game.QuizID.ToString()));

				// The flag and the indicator are reset once PushAsync completes, so the list
				// accepts taps again when the user comes back to this page.
				_userTapped = false;
				activity.IsRunning = false;
				activity.IsVisible = false;
			};

			//change width request if running on a tablet
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				// On tablets the list is limited to a fixed width, and mainStack's horizontal
				// centring keeps it in the middle.
				listView.WidthRequest = Constants.tabletWidth;
			}

			var lbl = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 18,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White
			};

			lbl.SetBinding(Label.TextProperty, "lblTitle");

			var lblStack = new ContentView
			{
				Padding = 4,
				HorizontalOptions = LayoutOptions.Center,
				Content = lbl
			};

			var mainStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(4, 4)
			};

			mainStack.Children.Add(lblStack);
			mainStack.Children.Add(listView);

			// Android gets a 20-unit top margin, and every other platform gets 4 units.
			if (Device.OS == TargetPlatform.Android)
			{
				mainStack.Margin = new Thickness(0, 20, 0, 4);
			}
			else
			{
				mainStack.Margin = new Thickness(0, 4, 0, 4);
			}

			var backgroundImage = new Image
            {
                Source = Constants.dashboardBackground,
                Aspect = Aspect.AspectFill
            };

            var relStack = new RelativeLayout();

            // The background is pinned at (0,0) and sized to the parent's full width and height,
            // so it covers the whole page.
            relStack.Children.Add(backgroundImage, Constraint.Constant(0),
                       Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) =>
                        {
                            return parent.Width;
                        }),
                        Constraint.RelativeToParent((parent) =>
                        {
                            return parent.Height;
                        }));
      

			var stack = new StackLayout();
			stack.Children.Add(topStack);
			stack.Children.Add(mainStack);
			stack.Children.Add(botomStack);

			// The content stack uses the same constraints as the background and is added after it,
			// so it draws over the background.
			relStack.Children.Add(stack, Constraint.Constant(0), 
				Constraint.Constant(0), 
						Constraint.RelativeToParent((parent) => 
						{ 
							return parent.Width;
						}),
						Constraint.RelativeToParent((parent) => 
						{ 
							return parent.Height; 
						}));

			var mainGrid = new Grid()
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent
			};

			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); 

			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			mainGrid.Children.Add(relStack, 0, 0);
			// The indicator shares the single grid cell with relStack and is added after it, so
			// the spinner draws over the page content.
			mainGrid.Children.Add(activity, 0, 0);

			Content = mainGrid;
		}

		protected override void OnAppearing()
		{
			// Only the base method runs here, so games load once in the constructor and are not
			// reloaded when the page appears again.
			base.OnAppearing();
		}
	}
}
