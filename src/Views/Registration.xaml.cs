/*
 * Collects an email address, checks its format locally and submits it with the current locale
 * through App.registrationManager, then shows the server's reply. Both buttons share the
 * _userTapped flag and the activity indicator, so a tap on either is ignored while the other's
 * awaited work is still running. On a result equal to "Success" the page pops itself off the modal
 * stack; any other result string is shown to the user as-is and the page stays open for another
 * try.
 */
using System;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Net.Http;

using IxvoVel.Resx;
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Data;

namespace IxvoVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Registration : ContentPage
	{
		public static RegistrationManager RegistrationManager { get; private set; }
		/// <summary>
		/// Re-entry guard shared by both click handlers: set at the start of a handler and cleared
		/// at its end.
		/// </summary>
		private bool _userTapped = false;

		ActivityIndicator activity;
		Entry emailEntry;

		public Registration()
		{
			InitializeComponent ();

			this.Title = AppResources.lblRegistration;
			this.activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};

			Label labelInsertEmail = new Label{FontAttributes = FontAttributes.Bold, FontSize = 16, Text = AppResources.lblTypeYourEmail, HorizontalOptions = LayoutOptions.Center, TextColor = Color.White };
			this.emailEntry = new Entry{WidthRequest = 400, HeightRequest = 50, HorizontalOptions = LayoutOptions.Center};

			Button saveButton = new Button
			{
				Text = AppResources.lblRegistrationButton, 
				Font = Font.SystemFontOfSize(NamedSize.Medium),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 200,
				HeightRequest = 50,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromHex("#034177"),
				BackgroundColor = Color.FromHex ("E6E8E7"),
				BorderWidth = 1
			};
			saveButton.Clicked += OnButtonSaveClicked;

			Button cancelButton = new Button
			{
				Text = AppResources.lblCancelButton, 
				Font = Font.SystemFontOfSize(NamedSize.Medium),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 200,
				HeightRequest = 50,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromHex("#034177"),
				BackgroundColor = Color.FromHex ("E6E8E7"),
				BorderWidth = 1
			};
			cancelButton.Clicked += OnButtonCancelClicked;

			Grid grid = new Grid
			{
				RowDefinitions = 
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
				}, 
				ColumnDefinitions = 
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
				},
				Children =
				{
					{ saveButton, 0, 0 }, 
					{ cancelButton, 1, 0 },
				},
				RowSpacing = 10
			};

			StackLayout grid2 = new StackLayout{ VerticalOptions = LayoutOptions.Center, Children = { grid } };

			StackLayout stackLayout = new StackLayout
			{
				Padding = 12,
				Margin = new Thickness(0,12,0,12),
				Children = 
				{
					labelInsertEmail,
					emailEntry,
					grid
				}
			};
			StackLayout stackLayoutParent = new StackLayout { Spacing = 10, VerticalOptions = LayoutOptions.FillAndExpand, Children = { stackLayout } };
			// This single-cell grid puts the form and the activity indicator both at row 0, column
			// 0, so the spinner is drawn centred on top of the inputs.
			Grid grid1 = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent,
				RowDefinitions = {
					new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
				},
				Children = {
					{ stackLayoutParent, 0, 0 },
					{ activity, 0, 0 }
				}
			};
			ScrollView scroll = new ScrollView {Content = grid1 };

			this.Content = scroll;
			this.Content.BackgroundColor = Color.FromHex("#DF1C24");
		}

		async void OnButtonSaveClicked(Object sender, EventArgs e)
		{
			// Drops taps that arrive while an earlier await in either handler has not finished,
			// for example a double tap during the network call.
			if (_userTapped){
				return;
			}
			_userTapped = true;
			activity.IsRunning = true;
			activity.IsVisible = true;

			string email = emailEntry.Text;
			// Null or empty input is reported before the regex runs; whitespace-only text falls
			// through to the regex, which rejects it.
			if (string.IsNullOrEmpty (email))
			{
				await DisplayAlert (AppResources.lblInformation, AppResources.lblFillYourData, "OK");
			}
			else 
			{
				var emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
				if (!emailRegex.IsMatch(email))
				{
					await DisplayAlert (AppResources.lblInformation, AppResources.lblWrongEmail, "OK");
				}
				else
				{
					var registration = new ApplicationRegistrationModel();
					registration.Email = email;
					registration.LanguageID = CultureHelper.GetCurrentLocale ();

					// The manager replies with a string; only the exact value "Success" counts as
					// success, and anything else is treated as a message to display.
					var result = await App.registrationManager.ApplicationRegistration (registration);


					if (result == "Success") {
						await DisplayAlert (AppResources.lblInformation, AppResources.lblSuccessAppRegistration, "OK");
						await Navigation.PopModalAsync ();
					}
					else {
						await DisplayAlert (AppResources.lblInformation, result, "OK");
					}
				}
			}
			// Every validation and result branch reaches this point, so the spinner is hidden and
			// the guard released for the next tap.
			activity.IsRunning = false;
			activity.IsVisible = false;
			_userTapped = false;
		}
		async void OnButtonCancelClicked(Object sender, EventArgs e)
		{
			if (_userTapped){
				return;
			}
			_userTapped = true;
			activity.IsRunning = true;
			activity.IsVisible = true;

			// Waits 500 ms with the spinner shown before popping the modal page.
			await Task.Delay (500);
			await Navigation.PopModalAsync ();

			activity.IsRunning = false;
			activity.IsVisible = false;
			_userTapped = false;
		}
	}
}
