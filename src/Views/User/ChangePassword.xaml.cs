/*
 * Lets a signed-in student set a new password, sends it through App.studentManager.PutPassword and
 * then routes to the next profile step. Connectivity is checked first, then the entry is
 * validated, then the server call runs; on success the password and a cleared TempPassword flag
 * are saved to Settings. The next page depends on which of UserName, HeroImage and HairColor are
 * still unset, and on whether the page was opened with a non-temporary password. The _userTapped
 * flag and the activity indicator keep a second tap from starting another save while one is
 * running.
 */
using System;

using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;

using IxvoVel.Resx;
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.Views.Master;

namespace IxvoVel.Views.User
{
	public partial class ChangePassword : ContentPage
	{
		private Entry passwordEntry;
		private bool _userTapped = false;
		private ActivityIndicator activity;
		/// <summary>
		/// Set once in the constructor from Settings.TempPassword, before a save clears that flag,
		/// so it reflects the state the page was opened with.
		/// </summary>
		private bool hasAlreadyData = false;

		public ChangePassword()
		{
			InitializeComponent ();
			this.Title = AppResources.lblPagePasswordTitle;
			this.activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};

			if (!Settings.TempPassword){
				hasAlreadyData = true;
			}
			else {
				hasAlreadyData = false;
			}

			Frame frame = new Frame
			{
				HasShadow = true,
				Padding = 10, 
				BackgroundColor = Color.FromHex("#DF1C24")
			};
			StackLayout stackLayout = new StackLayout
			{
				Padding = 12,
				Margin = new Thickness(0,12,0,12)
			};

			Label label = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 20,
				Text = AppResources.lblInsertPassword, 
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White
			};

			stackLayout.Children.Add (label);

			this.passwordEntry = new Entry{ WidthRequest = 400, HeightRequest = 50, HorizontalOptions = LayoutOptions.Center, TextColor = Color.Black, PlaceholderColor = Color.Black, IsPassword = true};
			stackLayout.Children.Add (passwordEntry);

			Button saveButton = new Button
			{
				Text = AppResources.lblSave, 
				Font = Font.SystemFontOfSize(NamedSize.Medium),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 220,
				HeightRequest = 60,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.FromHex ("#034177"), 
				BackgroundColor = Color.FromHex ("E6E8E7"),
				BorderWidth = 1
			};
			saveButton.Clicked += OnButtonSaveClicked;

			stackLayout.Children.Add (saveButton);

			frame.Content = stackLayout;

			StackLayout stackLayoutParent = new StackLayout { Spacing = 10, VerticalOptions = LayoutOptions.FillAndExpand, Children = { frame } };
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
			this.Content.BackgroundColor = Color.FromHex ("#D1D2D4");
		}

		async void OnButtonSaveClicked(Object sender, EventArgs e)
		{
			if (_userTapped){
				return;
			}
			_userTapped = true;
			activity.IsRunning = true;
			activity.IsVisible = true;

			string password = string.Empty;
			password = passwordEntry.Text;

			// Null, empty and whitespace-only text such as "   " all count as empty; the password
			// itself is sent untrimmed.
			bool isEmpty = true;
			if (string.IsNullOrEmpty (password)) {
				isEmpty = true;
			} else if (string.IsNullOrEmpty(password.Trim()))
			{
				isEmpty = true;
			}
			else {
				isEmpty = false;
			}

			// Connectivity is checked before emptiness, so an offline user is sent to
			// NoNetworkConnection even with a blank entry.
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				activity.IsRunning = true;
				activity.IsVisible = true;
				await Task.Delay (500);
				activity.IsRunning = false;
				activity.IsVisible = false;
				await Navigation.PushModalAsync (new NoNetworkConnection ());
			}
			else
			{
				if (isEmpty)
				{
					await DisplayAlert (AppResources.lblInformation, AppResources.lblPasswordEmpty, "OK");
				}
				else 
				{
					var student = new StudentModel ();
					student.Password = password;
					// Int32.Parse throws FormatException unless Settings.StudentID holds an
					// integer string.
					student.StudentID = Int32.Parse (Settings.StudentID);

					var result = await App.studentManager.PutPassword (student);
					await Task.Delay (1000);
					if (result == "Success") {
						Settings.Password = password;
						Settings.TempPassword = false;

						// Pops back only when the profile is complete and the page was opened with
						// a non-temporary password; otherwise the first unset field picks the next
						// page, with a HeroImage of 0 counted as unset. Example: if the page was
						// opened with TempPassword true and all three fields are set, this test
						// fails on hasAlreadyData, every later test fails too, and the chain falls
						// through to replacing MainPage.
						if (Settings.UserName != string.Empty && Int32.Parse (Settings.HeroImage) != 0 && Settings.HairColor != string.Empty && hasAlreadyData) {
							await Navigation.PopAsync();
						}
						else if (Settings.UserName == string.Empty) {
							await Navigation.PushModalAsync (new UserNameSelection ());
						}
						else if (Int32.Parse (Settings.HeroImage) == 0) {
							await Navigation.PushModalAsync (new HeroSelection ());
						}
						else if (Settings.HairColor == string.Empty) {
							await Navigation.PushModalAsync (new HeroPersonalization ());
						}
						else 
						{
							// Replacing MainPage swaps the whole navigation root instead of
							// pushing onto the current stack.
							Application.Current.MainPage = new MainPage ();
						}

					} else {
						await DisplayAlert (AppResources.lblInformation, result, "OK");
					}
				}
			}
			activity.IsRunning = false;
			activity.IsVisible = false;
			_userTapped = false;
		}
	}
}
