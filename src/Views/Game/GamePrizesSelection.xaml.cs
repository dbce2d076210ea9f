/*
 * Builds the whole page in code rather than XAML markup: a header with the hero image and
 * username, a list of games with a bound title, and a bottom image, all drawn over a full-size
 * background image. The list and title bind to a GamePrizesSelectionViewModel whose games are
 * loaded before it becomes the binding context. Tapping a game shows a spinner, waits one second,
 * then pushes GamePrizes for that game's QuizID. A flag blocks further taps until that push has
 * finished.
 */
using System;
using Xamarin.Forms;
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Resx;
using IxvoVel.ViewModels;
using IxvoVel.Renders;
using System.Threading.Tasks;

namespace IxvoVel.Views.Game
{
	public partial class GamePrizesSelection : ContentPage
	{
		/// <summary>
		/// Re-entry guard for the tap handler. It is set on the first tap and cleared only after
		/// PushAsync returns, so taps during the delay or the push are ignored.
		/// </summary>
		bool _userTapped = false;
		/// <summary>
		/// Shared by the constructor and the tap handler. It stays hidden until a tap, and sits in
		/// the same grid cell as the page content so it draws over it.
		/// </summary>
		ActivityIndicator activity;

		public GamePrizesSelection()
		{
			InitializeComponent ();

		
			this.Title = AppResources.lblTitleGameSelectonPrizes;
		

			activity = new ActivityIndicator {
				IsRunning = false,
				IsVisible = false,
				Color = Color.White,
				HorizontalOptions = LayoutOptions.Center,
			};

			// The file name is built from Settings.HeroImage: a value of "2" gives
			// "hero_toolbar_2.png". Settings.HairColor is parsed as a hex color for the
			// background.
			Image heroImage = new Image {
				Source = "hero_toolbar_"+Settings.HeroImage+".png",
				BackgroundColor= Color.FromHex(Settings.HairColor),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};

			Label lblUsername = new Label {
				Text = "#" + Settings.UserName,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			Grid topLayout = new Grid {
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill, 
				Padding = new Thickness (0, 0, 0, 0), 
				BackgroundColor = Color.Transparent
			};
			topLayout.RowDefinitions.Add (new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)});
			topLayout.ColumnDefinitions.Add (new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});
			// The image and the username share cell (0,0), so the centered label is drawn on top
			// of the image rather than beside it.
			topLayout.Children.Add (heroImage,0,0);
			topLayout.Children.Add (lblUsername,0,0);

			StackLayout criteriaLayout = new StackLayout { 
				VerticalOptions = LayoutOptions.Start,
				Children = {
					topLayout
				}
			};

			Image mediaImage = new Image {
				Source = Constants.bottomControlImage, 
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};

			StackLayout mediaLayout = new StackLayout {
				VerticalOptions = LayoutOptions.End,
				Children = {
					mediaImage,
				}
			};




			// LoadGames is called before the view model becomes the BindingContext. The "games"
			// and "lblTitle" bindings below resolve against this object.
			GamePrizesSelectionViewModel viewModel = new GamePrizesSelectionViewModel ();
			viewModel.LoadGames ();
			this.BindingContext = viewModel;


			// The factory runs once per cell the list creates. GameName, StartDate and EndDate are
			// bound against each row's item.
			DataTemplate _cellTemplate = new DataTemplate (() => 
			{
				StackLayout contentCell=new StackLayout{
					Padding = new Thickness(8,10),
					Margin=new Thickness(3,3,3,3),
					VerticalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor=Color.FromHex("#F48E37")
				};

				StackLayout stackTitleDate=new StackLayout {
					Orientation = StackOrientation.Horizontal
				};

				StackLayout stackDate=new StackLayout {
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};

				Image imgPrize = new Image  {
					HeightRequest = 45,
					WidthRequest = 45,
					Source = Constants.prizeImage,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
				};

				Image imgClock = new Image  {
					Source = Constants.clockImage,
					WidthRequest=22,
					HeightRequest=22
				};




				Label lblGameName = new Label {
					FontAttributes = FontAttributes.Bold,
					FontSize = 20,
					TextColor=Color.White
				};
				lblGameName.SetBinding (Label.TextProperty,"GameName");


				Label lblStartDate = new Label {
					TextColor=Color.White,
					FontSize=13
				};
				lblStartDate.SetBinding (Label.TextProperty,"StartDate");

				Label lblTo = new Label {
					Text = " - ",
					TextColor=Color.White,
					FontSize=13
				};
				Label lblEndDate = new Label {
					TextColor=Color.White,
					FontSize=13
				};
				lblEndDate.SetBinding (Label.TextProperty,"EndDate");




				stackTitleDate.Children.Add (lblGameName);
				stackDate.Children.Add (imgClock);
				stackDate.Children.Add (lblStartDate);
				stackDate.Children.Add (lblTo);
				stackDate.Children.Add (lblEndDate);

				StackLayout stackLeftCurrent = new StackLayout{
					Children={
						stackTitleDate,
						stackDate
					}
				};

				// The star column gives the text all the width left over, and the prize image gets
				// a fixed 85-unit column on the right.
				Grid grid = new Grid {
					ColumnDefinitions = {
						new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star)},
						new ColumnDefinition {Width = new GridLength(85)}
					},
					RowDefinitions={
						new RowDefinition {Height = new GridLength(1,GridUnitType.Auto)}
					},
				};

				grid.Children.Add (stackLeftCurrent,0,0);
				grid.Children.Add (imgPrize,1,0);

				contentCell.Children.Add (grid);

				return new CustomCell(){
					View = contentCell
				};

			});

			ListView listResults = new ListView {
				ItemTemplate=_cellTemplate,
				HasUnevenRows=true,
				SeparatorVisibility=SeparatorVisibility.None,
				BackgroundColor=Color.Transparent
			};
			// The path "games" must match the view model's property name exactly, including case.
			// An unmatched path fails silently and leaves the list empty.
			listResults.SetBinding (ListView.ItemsSourceProperty, "games");


			listResults.ItemTapped += async (sender, args) => 
			{
				if (_userTapped)
					return;
				_userTapped = true;

				activity.IsRunning = true;
				activity.IsVisible = true;

				// The tapped item is cast to GameModel, and its QuizID is converted to a string
				// for the GamePrizes constructor.
				GameModel game = args.Item as GameModel;

				// This pause keeps the spinner on screen for at least one second before navigation
				// starts.
				await Task.Delay (1000);			

				await Navigation.PushAsync (new GamePrizes (game.QuizID.ToString ()));

				// These resets run after the pushed page has been put on the stack, so the list
				// accepts taps again when the user returns.
				_userTapped = false;
				activity.IsRunning = false;
				activity.IsVisible = false;
			};


			// On tablets the list gets a fixed width from Constants.tabletWidth. On other devices
			// its width comes from the surrounding layout.
			if (Device.Idiom == TargetIdiom.Tablet) {
				listResults.WidthRequest = Constants.tabletWidth;
			}

			Label lblResultado = new Label {
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 18,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White,
			};
			lblResultado.SetBinding (Label.TextProperty,"lblTitle");

			ContentView topResultado = new ContentView {
				Padding = 4,
				HorizontalOptions = LayoutOptions.Center,
				Content = lblResultado,
			};

			StackLayout listLayout = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(4,4), 
				Children = {
					topResultado,
					listResults
				}
			};

			// Android gets a 20-unit top margin above the list, while other platforms get 4. The
			// bottom margin is 4 on all platforms.
			if (Device.OS == TargetPlatform.Android) {
				listLayout.Margin = new Thickness (0,20,0,4);
			}
			else{
				listLayout.Margin = new Thickness (0,4,0,4);
			}

			Image content = new Image {
				Source = Constants.dashboardBackground,
				Aspect = Aspect.AspectFill,
			};


			RelativeLayout relLayout = new RelativeLayout ();

			// The background is pinned to the origin and sized to the parent's full width and
			// height, so AspectFill covers the whole layout.
			relLayout.Children.Add(content,
				Constraint.Constant (0), 
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) =>
					{ 
						return parent.Width;
					}),
				Constraint.RelativeToParent((parent) =>
					{ 
						return parent.Height;
					}));

			StackLayout childrenLayout = new StackLayout {
				Children = {
					criteriaLayout,
					listLayout,
					mediaLayout
				}
			};

			// The content stack gets the same constraints as the background. Because it is added
			// second, it draws above it.
			relLayout.Children.Add(childrenLayout,
				Constraint.Constant (0), 
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) =>
					{ 
						return parent.Width;
					}),
				Constraint.RelativeToParent((parent) =>
					{ 
						return parent.Height;
					}));

			Grid mainTopLayout = new Grid {
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill, 
				Padding = new Thickness (0, 0, 0, 0), 
				BackgroundColor = Color.Transparent
			};
			mainTopLayout.RowDefinitions.Add (new RowDefinition{Height = new GridLength(1, GridUnitType.Star)});
			mainTopLayout.ColumnDefinitions.Add (new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});
			mainTopLayout.Children.Add (relLayout,0,0);
			// The spinner is added after the RelativeLayout into the same cell, so it renders
			// above the page content, centered horizontally.
			mainTopLayout.Children.Add (activity,0,0);

			Content = mainTopLayout;
		}
	}
}
