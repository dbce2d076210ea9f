/*
 * Lets the user enter or change a nickname and saves it through the student manager. The
 * constructor builds the whole form in code, caps the entry at six characters and pre-fills any
 * stored name. The save handler then runs a fixed chain of steps: guard against repeat taps, check
 * connectivity, reject blank input, ask whether the name is available, save it, and route the user
 * on from the stored hero image and hair color. The shared fields link the two: the entry is read
 * by both, hasAlreadyData is set at construction, and the busy flag and spinner are driven by the
 * handler.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using IxvoVel.Helpers;
using IxvoVel.Resx;
using IxvoVel.Models;
using IxvoVel.Views.Master;
using Plugin.Connectivity;

namespace IxvoVel.Views.User
{
    public partial class UserNameSelection : ContentPage
    {

        /// <summary>
        /// Assigned inside the Frame initializer so that the length handler and the save handler
        /// can both reach the control.
        /// </summary>
        Entry userNameEntry;
		/// <summary>
		/// Set only when a saved name was loaded at construction, so a later save can just return
		/// to the previous page.
		/// </summary>
		bool hasAlreadyData;
		/// <summary>
		/// Busy flag: while a save is running, further taps return at once.
		/// </summary>
		bool _userTapped;
		/// <summary>
		/// Shares grid cell 0,0 with the form, so when visible it draws over it.
		/// </summary>
		ActivityIndicator activity;

		//-----------------------------------------------------------------------------------------
		public UserNameSelection()
        {
            InitializeComponent();

			//Activity
			activity = new ActivityIndicator() { IsRunning = false, IsVisible = false, Color = Color.White };
			activity.HorizontalOptions = LayoutOptions.Center;
			activity.VerticalOptions = LayoutOptions.Center;

			// Declared outside the initializer so Clicked can be wired after the layout exists.
			Button saveButton;

			var contentDetails = new Frame
			{
				HasShadow = true,
				Padding = 10,
				BackgroundColor = Color.FromHex("#DF1C24"),
				Content = new StackLayout
				{
					Padding = 12,
					Margin = new Thickness(0, 12, 0, 12),
					Children =
					{

						new Label
						{
							Text = AppResources.lblIsertYourNickName,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 20,
                            HorizontalOptions = LayoutOptions.Center,
                            TextColor = Color.White
						},

						(userNameEntry = new Entry {
							TextColor = Color.Black,
							PlaceholderColor = Color.Black,
							WidthRequest = 400,
							HeightRequest = 50,
							HorizontalOptions = LayoutOptions.Center
						}),

						new Label
						{
							Text = AppResources.lblNickNameLength,
							FontAttributes = FontAttributes.Italic,
							FontSize = 14,
							HorizontalOptions = LayoutOptions.Center,
							TextColor = Color.White

						},
						
                        (saveButton = new Button
						{
							Text = AppResources.lblSave,
							Font = Font.SystemFontOfSize(NamedSize.Medium),
							BorderWidth = 1,
                            HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.CenterAndExpand,
							WidthRequest = 220,
							HeightRequest = 60,
							FontAttributes = FontAttributes.Bold,
							TextColor = Color.FromHex("#034177"),
							BackgroundColor = Color.FromHex("E6E8E7")
						})
					}
				}
			};
			saveButton.Clicked += OnButtonSaveClicked;

			var mainLayout = new StackLayout
			{
				Spacing = 10,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					contentDetails
				}
			};


			var theGrid = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent,
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = new GridLength(1,GridUnitType.Star)
					}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength (1, GridUnitType.Star)
					}
				},
				Children = 
				{
					{ mainLayout, 0, 0 },
					{ activity, 0, 0 }
				}
			};


			var scroll = new ScrollView
			{ 
				Content = theGrid
			};
			Content = scroll;
			Content.BackgroundColor = Color.FromHex("#D1D2D4");


			int _limit = 6;
			// When the text grows past six characters, the last character is dropped and the text
			// set again; that raises this event once more. Typing "ABCDEFG" becomes "ABCDEF", and
			// the second pass stops at length six.
			userNameEntry.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                var val = userNameEntry.Text;

                if (val.Length > _limit)
                {
                    val = val.Remove(val.Length - 1);
					userNameEntry.Text = val;
                }
            };


            // A stored name means the user is editing, not creating, so the field is pre-filled
            // and the page gets a title.
            if (Settings.UserName != string.Empty)
            {
                userNameEntry.Text = Settings.UserName;
				hasAlreadyData = true;
				Title = AppResources.lblNickName;
            }

		}

        //-----------------------------------------------------------------------------------------
        async void OnButtonSaveClicked(object sender, EventArgs e)
		{

			if (_userTapped)
			{
				return;
			}
			_userTapped = true;

			activity.IsRunning = true;
			activity.IsVisible = true;

			string username = string.Empty;
			username = userNameEntry.Text;

            // Text that is only whitespace counts as empty, as does null.
            bool isEmpty = true;
            if (string.IsNullOrEmpty(username))
            {
				isEmpty = true;
            }
            else if (string.IsNullOrEmpty(username.Trim()))
            {
				isEmpty = true;
            }
            else {
				isEmpty = false;
            }


			// Connectivity is checked before the blank-input check, so an offline user sees the
			// no-network page even with an empty field.
			if (!CrossConnectivity.Current.IsConnected)
			{

				activity.IsRunning = true;
				activity.IsVisible = true;

				await Task.Delay(500);

				activity.IsRunning = false;
				activity.IsVisible = false;

				await Navigation.PushModalAsync(new NoNetworkConnection());
			}
			else if (isEmpty)
            {
				await DisplayAlert(AppResources.lblInformation, AppResources.lblUserNameEmpty, "OK");
            }
			else
			{
				var model = new StudentModel();
				// The name is sent and later stored in upper case; StudentID is parsed from its
				// stored string.
				model.Username = username.ToUpper();
				model.StudentID = int.Parse(Settings.StudentID);

				var isAvailable = await App.studentManager.CheckUserName(model);
				// Only the exact reply "Ok" counts as available; any other reply shows the
				// duplicate-name alert.
				if (isAvailable == "Ok")
				{
					var result = await App.studentManager.PutUserName(model);

					// Any reply other than "Success" is shown to the user as the alert text.
					switch (result)
					{
						case "Success":
							Settings.UserName = username.ToUpper();
							
							await Task.Delay(1000);

							// Routing order after saving: an edit with hero and hair color already
							// set goes back, a hero image of 0 opens hero selection, an empty hair
							// color opens personalization, and otherwise MainPage replaces the
							// root page.
							if (hasAlreadyData && int.Parse(Settings.HeroImage) != 0 && Settings.HairColor != string.Empty)
				            {
					            await Navigation.PopAsync();

							}
							else if (int.Parse(Settings.HeroImage) == 0)
                            {
								//Navigate Hero Selection
				                await Navigation.PushModalAsync(new HeroSelection());
							}
							else if (Settings.HairColor == string.Empty)
                            {
								//Navigate Hair Color
								await Navigation.PushModalAsync(new HeroPersonalization());
							}
							else {
								//Navigate to Main page
								Application.Current.MainPage = new MainPage();
							}
							break;

						default:
							await DisplayAlert(AppResources.lblInformation, result, "OK");
							break;
					};

				}
				else
				{
					await DisplayAlert(AppResources.lblInformation, AppResources.lblUserNameDuplicate, "OK");
				}
			}

			// Each branch above ends here, which hides the spinner and clears the busy flag so the
			// button works again.
			activity.IsRunning = false;
			activity.IsVisible = false;

			_userTapped = false;
		}

	}
}
