/*
 * Builds the level results screen entirely in code each time it appears, from the
 * LevelResultsPageModel found in BindingContext. OnAppearing stops any audio still playing and
 * chooses a rating image, character images, message and sound from the model's Status. It lays out
 * the answer counts and points over a top bar, the two characters with the player's name, and a
 * return button, all in a scroll view. The return button pops this page, guarded against repeated
 * taps, and OnDisappearing stops audio again so no results sound carries on after the page is
 * left.
 */
using System;
using IxvoVel.Helpers;
using IxvoVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxvoVel.Views.Game
{
	public partial class LevelResults : ContentPage
	{
		/// <summary>
		/// Placeholder only: OnAppearing replaces it with a cast of BindingContext, so the page
		/// needs a LevelResultsPageModel bound before it appears; any other type makes the cast
		/// throw, and null leaves this field null so the first property read throws.
		/// </summary>
		LevelResultsPageModel resultsModel = new LevelResultsPageModel();
		ActivityIndicator activity;
		/// <summary>
		/// Set while a pop is in progress so further taps on the return button are ignored until it
		/// completes.
		/// </summary>
		bool _userTapped;

		public LevelResults()
		{
			InitializeComponent();
			Title = Resx.AppResources.lblLevelResults;
			// Created hidden and not running; nothing in this class adds it to a layout or starts
			// it.
			activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			//quit music if user has made so
			if (Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
				DependencyService.Get<IAudio>().PlayerStop();
			
			// The whole view tree below is rebuilt and Content replaced on every appearance, so
			// returning to the page shows fresh values from whatever model is bound then.
			resultsModel = (LevelResultsPageModel)BindingContext;

			Image backgroundImage = new Image { Source = Constants.resultsTopBar, HorizontalOptions = LayoutOptions.CenterAndExpand, Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.Start };
			Image excellentGood = new Image { HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFill };
			Image einstein = new Image { Aspect = Aspect.AspectFill };
			Image hero = new Image { Aspect = Aspect.AspectFill };
			Image heroCorner1 = new Image { Aspect = Aspect.AspectFill, Source = "top_left.png" };
			Image heroCorner2 = new Image { Aspect = Aspect.AspectFill, Source = "top_right.png", };
			Label einsteinText = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = Color.Black, FontSize = 14 } ;

			// Only Excellent, Good and Average are handled; any other status leaves the rating
			// image, both character images and the message empty and plays no sound.
			if (resultsModel.Status == LevelResultsPageModel.ResultStatus.Excellent)
			{
				excellentGood.Source = Constants.resultsExcellent;
				einstein.Source = "einstein_excellent.png";
				// The hero file name is assembled from the saved hero setting and the rating, e.g.
				// a HeroImage of "x" gives "results_x_excellent.png", so a matching image must
				// exist for each hero and each of the three ratings.
				hero.Source = "results_" + Settings.HeroImage + "_excellent.png";
				// HairColor must be a hex string Color.FromHex can read; it fills the space behind
				// the hero image.
				hero.BackgroundColor = Color.FromHex(Settings.HairColor);
				einsteinText.Text = Resx.AppResources.lblResultsExcellent;
				if (Settings.SoundEnabled)
					DependencyService.Get<IAudio>().PlayAudioFile("cheering.mp3", false);
			}
			else if (resultsModel.Status == LevelResultsPageModel.ResultStatus.Good)
			{
				excellentGood.Source = Constants.resultsGood;
				einstein.Source = "einstein_medium.png";
				hero.Source = "results_" + Settings.HeroImage + "_medium.png";
				hero.BackgroundColor = Color.FromHex(Settings.HairColor);
				einsteinText.Text = Resx.AppResources.lblResultsGood;
				if (Settings.SoundEnabled)
					DependencyService.Get<IAudio>().PlayAudioFile("results_medium.mp3", false);
			}
			else if (resultsModel.Status == LevelResultsPageModel.ResultStatus.Average)
			{
				excellentGood.Source = Constants.resultsBad;
				einstein.Source = "einstein_bad.png";
				hero.Source = "results_" + Settings.HeroImage + "_bad.png";
				hero.BackgroundColor = Color.FromHex(Settings.HairColor);
				einsteinText.Text = Resx.AppResources.lblResultsBad;
				if (Settings.SoundEnabled)
					DependencyService.Get<IAudio>().PlayAudioFile("results_sad.mp3", false);
			}

			var titleLabel = new Label { Text = resultsModel.LevelName, FontSize = 20, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

			// Four equal-height rows hold one statistic each, with the caption placed in column 0
			// and its value in column 1.
			var resultsGrid = new Grid {
				Padding = new Thickness(0, 0, 0, 0),
				Margin = 0,
				BackgroundColor = Color.Transparent,
				WidthRequest = 300,
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions = {
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
				},
			};
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = Resx.AppResources.lblCorrectAnswers, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, FontSize = 14}, 0, 0);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = resultsModel.CorrectAnswers.ToString(), HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, FontSize = 14}, 1, 0);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = Resx.AppResources.lblInCorrectAnswers, HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 0, 1);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = resultsModel.InCorrectAnswers.ToString(), HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 1, 1);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = Resx.AppResources.lblTotalQuestions, HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 0, 2);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = resultsModel.NumberOfQuestions.ToString(), HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 1, 2);
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = Resx.AppResources.lblLevelPoints, HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 0, 3);
			// The format shows at most five decimal places and drops trailing zeros, so 12.5
			// prints as "12.5" and 7.0 as "7".
			resultsGrid.Children.Add(new Label { FontAttributes = FontAttributes.Bold, TextColor = Color.White, Text = resultsModel.Result.ToString("0.#####"), HorizontalOptions = LayoutOptions.Center, FontSize = 14 }, 1, 3);

			var topBanner = new StackLayout 
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(0, 0, 0, 0),
				Margin = 0,
				Children = {
					resultsGrid
				}
			};

			var registerArea = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				Margin = 0,
				RowSpacing = 0
			};
			registerArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			registerArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			// Children added to the same cell overlap, and later ones draw on top: the level title
			// sits over the top bar image in row 0, and the statistics banner over the rating
			// image in row 1.
			registerArea.Children.Add(backgroundImage, 0, 0);
			registerArea.Children.Add(titleLabel, 0, 0);
			registerArea.Children.Add(excellentGood, 0, 1);
			registerArea.Children.Add(topBanner, 0, 1);


			var registerContainer = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(0, 0, 0, 0),
				Margin = 0,
				Children = {
					registerArea
				}
			};


			var heroArea = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				ColumnSpacing = 0,
				RowSpacing = 0,
				Margin = 0,
			};
			// Shows the saved user name with a "#" prefix, laid over the hero image below.
			var userNameLabel = new Label { Text = "#" + Settings.UserName, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 11, TextColor = Color.White};
			heroArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			heroArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			// A 2x2 grid: the top row holds the two corner images, with the message text over the
			// left one; the bottom row holds the einstein image on the left and the hero on the
			// right.
			heroArea.Children.Add(heroCorner1, 0, 0);
			heroArea.Children.Add(einsteinText, 0, 0);

			heroArea.Children.Add(heroCorner2, 1, 0);
			heroArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			heroArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			heroArea.Children.Add(einstein, 0, 1);
			heroArea.Children.Add(hero, 1, 1);
			heroArea.Children.Add(userNameLabel, 1, 1);

			var heroEinstein = new StackLayout
			{
				Padding = new Thickness(0, 0, 0, 0),
				Margin = 0,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Center,
				Children = {
					heroArea
				}
			};

			// Clicked is subscribed on a new button each time the page appears, since the old
			// button is discarded with the previous Content.
			var returnButton = new Button { Text = Resx.AppResources.lblReturn, Font = Font.SystemFontOfSize(NamedSize.Medium), BorderWidth = 1, HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.White, BackgroundColor = Color.FromHex("#DF1C24"), WidthRequest = 120, FontSize = 13 };
			returnButton.Clicked += OnButtonReturnClicked;
			var returnButtonLayout = new StackLayout
			{
				Padding = new Thickness(2, 2, 2, 2),
				Children = {
					returnButton
				},
				Spacing = 4,
				HorizontalOptions = LayoutOptions.Center
			};
			var stackLayout = new StackLayout
			{
				Children = { registerContainer, heroEinstein, returnButtonLayout },
				Spacing = 2
			};
			// Wrapping the stack lets the results, characters and button scroll when they are
			// taller than the screen.
			var scrollView = new ScrollView() { Content = stackLayout };
			Content = scrollView;
			BackgroundImage = Constants.resultsBackground;

		}

		/// <summary>
		/// The flag is set before the await, so a second tap during the pop animation returns at
		/// the guard instead of popping a further page off the stack.
		/// </summary>
		async void OnButtonReturnClicked(object sender, EventArgs args)
		{
			//if user has already tapped don't navigate again
			if (_userTapped == true)
				return;

			_userTapped = true;

			await Navigation.PopAsync();

			// Cleared once the pop completes so the handler works again if this page instance is
			// shown later.
			_userTapped = false;
		}

		/// <summary>
		/// Stops the cheering or results sound begun in OnAppearing, since it plays on without
		/// looping but would otherwise continue onto the previous page.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			//quit music if user has made so
			if (Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
				DependencyService.Get<IAudio>().PlayerStop();
		}

	}
}
