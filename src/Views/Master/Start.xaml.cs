/*
 * Shows a splash screen with a logo and spinner, and each time the page appears it checks
 * connectivity and login, then routes the app to the next page. OnAppearing calls Validation
 * first, and only a "Valid" result leads on to Registration and then PostAction. Each of these
 * steps reports its outcome as a string code rather than an exception. After the start action is
 * posted, settings flags choose the first unfinished setup page, or the main page. The spinner
 * field is shared: the constructor builds it, and OnAppearing shows and hides it around the
 * checks.
 */
using System;
using Xamarin.Forms;
using IxvoVel.Resx;
using IxvoVel.Models;
using System.Threading.Tasks;
using IxvoVel.Helpers;
using Plugin.AzurePushNotifications;
using Xamarin.Forms.PlatformConfiguration;

namespace IxvoVel.Views.Master
	{
		public partial class Start : ContentPage
		{
			/// <summary>
			/// Kept as a field so OnAppearing can restart and stop it on every appearance, not only
			/// the first.
			/// </summary>
			ActivityIndicator activity;
			public Start ()
			{
				InitializeComponent ();
				NavigationPage.SetHasNavigationBar(this, false);
				this.BackgroundColor = Color.FromHex("#AD141A");
				activity = new ActivityIndicator
				{
					IsRunning = true,
					IsVisible = true,
					Color = Color.White,
					HorizontalOptions = LayoutOptions.Center
				};

				Image im_MM_logo = new Image {
	            		Source = "MM_logo_v2.png",
						HorizontalOptions = LayoutOptions.Center,
						WidthRequest = 320
	            	};
				
	            ContentView cv_MM_logo = new ContentView
				{
					Padding = 20,
					Content = im_MM_logo
				};
                // CenterAndExpand keeps the logo and spinner vertically centred inside the outer
                // stack.
                StackLayout stckLayout_Message = new StackLayout
	            {
		            VerticalOptions = LayoutOptions.CenterAndExpand,
		            Spacing = 10,
		            Children = {
			            cv_MM_logo,
			            activity
		            }
	            };

	            StackLayout stckLayout_StatusBar = new StackLayout();
	            stckLayout_StatusBar.Children.Add(stckLayout_Message);
	            this.Content = stckLayout_StatusBar;
			}

			protected override async void OnAppearing ()
			{
				base.OnAppearing ();
				// Set again because the page may reappear after the spinner was hidden at the end
				// of an earlier run.
				activity.IsRunning = true;
				activity.IsVisible = true;

				var vm = new ViewModels.StudentLoginViewModel();

				// Validation yields "NoConnection", "Invalid" or "Valid", and the default case
				// below handles any other string.
				var validation = await Validation(vm);
				switch (validation)
				{
					case "NoConnection":
						await this.Navigation.PushModalAsync(new NoNetworkConnection());
						break;
					case "Invalid":
						await DisplayAlert(AppResources.lblInformation, AppResources.lblMustLogin, "OK");
						// Logout reports success as a bool, and only on true is Login made the
						// root page.
						if (vm.Logout())
						{
							Application.Current.MainPage = new Login();
						}
						else
						{
							await DisplayAlert(AppResources.lblInformation, "Error on logout", "OK");
						}
						break;
					case "Valid":
						
						var registration = await Registration();

						// Registration returns "Registered" or "Error", so PostAction runs only
						// for a registered device.
						if (registration == "Error")
						{
							await DisplayAlert(AppResources.lblInformation, "Error on registration", "OK");
						}
						else 
						{
							var action = await PostAction();
							if (action == "Error")
							{
								await DisplayAlert(AppResources.lblInformation, "ERROR WHEN TRY TO POST ACTION", "OK");
							}
							else if (Settings.TempPassword)
							{
								// The checks run in order: temporary password, user name, hero
								// image, hair colour. The first unmet one wins, so a user with a
								// temporary password goes to ChangePassword even if the user name
								// is also empty.
								Application.Current.MainPage = new User.ChangePassword();
							}
							else if (Settings.UserName == string.Empty)
							{
								Application.Current.MainPage = new User.UserNameSelection();
							}
							else if (int.Parse(Settings.HeroImage) == 0)
							{
								// HeroImage is stored as a string and must parse as an int, or
								// int.Parse throws here.
								Application.Current.MainPage = new User.HeroSelection();
							}
							else if (Settings.HairColor == string.Empty)
							{
								Application.Current.MainPage = new User.HeroPersonalization();
							}
							else
							{
								Application.Current.MainPage = new Master.MainPage();
							}
						}
						break;
					default:
						await DisplayAlert(AppResources.lblInformation, "Error - User Validation.", "OK");
						break;
				}
				// Reached after every branch, including alerts where the page stays in place, so
				// the spinner always stops.
				activity.IsRunning = false;
				activity.IsVisible = false;
			}

			private async Task<string> Registration()
			{
				string result = "Error";

				// Once IsRegistered is stored, this whole block is skipped, so device details are
				// sent at most once until that flag is cleared.
				if (!Settings.IsRegistered)
				{
					// Register device for push
					// Getting IP address
					var ipAddress = DependencyService.Get<IIPAddressManager>().GetIPAddress();
					
					// The credentials are set on the plugin's static class before the register
					// call below, so that call can use them.
					PushNotificationCredentials.Tags = new string[] { Constants.tags };
					PushNotificationCredentials.GoogleApiSenderId = "YOUR_GOOGLE_SENDER_ID";
					PushNotificationCredentials.AzureNotificationHubName = "FlexAppHub";
					PushNotificationCredentials.AzureListenConnectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY";

					Plugin.AzurePushNotifications.CrossAzurePushNotifications.Current.RegisterForAzurePushNotification();

					RegistrationModel registration = new RegistrationModel
					{
						UserID = int.Parse(Settings.StudentID),
						IpAddress = ipAddress,
						DeviceID = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id.ToString(),
						DeviceModel = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model.ToString(),
						Version = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version.ToString(),
						VersionNumber = Plugin.DeviceInfo.CrossDeviceInfo.Current.VersionNumber.ToString(),
						Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString(),
						Tag = Constants.tags,
						Type = Device.Idiom.ToString()
					};

					// A server answer of "Exists" counts as registered without posting again, and
					// any other answer leads to a post.
					var isRegistered = await App.registrationManager.IsRegistered(registration);
					if (isRegistered == "Exists")
					{
						Settings.IsRegistered = true;
						result = "Registered";
					}
					else
					{
						// Post registration
						var post = await App.registrationManager.PostRegistration(registration);
						if (post == "Success")
						{
							Settings.IsRegistered = true;
							result = "Registered";
						}
						else
						{
							// Stored as false so the next appearance of the page retries
							// registration.
							Settings.IsRegistered = false;
							result = "Error";
						}
					}
				}
				else
				{
					result = "Registered";
				}	
				return result;
			}

			private async Task<string> PostAction()
			{
				string result = "Error";

				// The start action is posted on every successful validation, not just the first.
				// It carries the same device fields as registration, plus app version and screen
				// size.
				var ipAddress = DependencyService.Get<IIPAddressManager>().GetIPAddress();
				ActionModel action = new ActionModel
				{
					Action = ActionModel.Actions.Start,
					Role = ActionModel.Roles.Student,
					UserID = int.Parse(Settings.StudentID),
					IpAddress = ipAddress,
					Id = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id.ToString(),
					DeviceModel = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model.ToString(),
					Version = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version.ToString(),
					VersionNumber = Plugin.DeviceInfo.CrossDeviceInfo.Current.VersionNumber.ToString(),
					Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString(),
					Type = Device.Idiom.ToString(),
					AppVersion = DependencyService.Get<IInfoService>().AppVersionCode.ToString() + " - " + DependencyService.Get<IInfoService>().AppVersionName,
					DeviceScreenHeight = DependencyService.Get<IInfoService>().DeviceScreenHeight.ToString(),
					DeviceScreenWidth = DependencyService.Get<IInfoService>().DeviceScreenWidth.ToString()
				};
				var post = await App.actionManager.PostStudentAction(action);
				if (post == "Success")
				{
					result = "Success";
				}
				// The one-second wait happens whether or not the post succeeded, before the caller
				// navigates.
				await Task.Delay(1000);
				return result;
			}

			private async Task<string> Validation(ViewModels.StudentLoginViewModel vm)
			{
				string result = "Error";
				// Without a connection, the check returns after a half-second pause and never
				// calls the view model.
				if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					result = "NoConnection";
					await Task.Delay(500);
				}
				else
				{
					var isValid = await vm.IsLoggedAndValid();

					if (isValid)
					{
						result = "Valid";
					}
					else
					{
						result = "Invalid";
					}
				}
				return result;
			}
		}
	}
