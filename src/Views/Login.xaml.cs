/*
 * Builds the student sign-in screen in code and runs the sign-in sequence behind it. The
 * constructor lays out the form and hides it. OnAppearing loads a LoginViewModel, which feeds
 * every bound label, placeholder and button text, and then shows the form. A connect tap checks
 * connectivity and input, then runs StudentLogin, FillStudentData, DataEmpty, Registration and
 * PostAction in that order, and finally picks a setup page or the main page from the saved
 * settings. The _userTapped flag is shared by the connect, registration and language handlers, so
 * only one of them runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IxvoVel.Data;
using IxvoVel.ViewModels;
using IxvoVel.Models;
using IxvoVel.Helpers;

using Plugin.AzurePushNotifications;
using Plugin.DeviceInfo;
using Plugin.Connectivity;
using IxvoVel.Resx;



namespace IxvoVel.Views
{
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Hold the entry texts read at the moment of the last connect tap; the entries themselves
        /// are the source.
        /// </summary>
        string pinNumber = string.Empty;
        string password = string.Empty;

        Entry pinNumberEntry;
        Entry passwordEntry;

		ActivityIndicator activity;
        Button btnConnect;
        Picker picker;
        Label lblPinNumber;

        /// <summary>
        /// Busy flag shared by all three async handlers: each one returns at once while it is set,
        /// sets it while working and clears it at the end.
        /// </summary>
        bool _userTapped;
        bool _procceed;
        /// <summary>
        /// Container for the whole input form; it stays hidden until OnAppearing has set the
        /// binding context.
        /// </summary>
        StackLayout st;

        /// <summary>
        /// Replaced with a new instance on each connect attempt; FillStudentData reads it, so it
        /// must be set before that call.
        /// </summary>
        public static LoginManager LoginManager { get; private set; }

        /// <summary>
        /// Maps the picker's display keys to the language codes stored in Settings.Language, e.g.
        /// "EL" -&gt; "el".
        /// </summary>
        Dictionary<string, string> langDictionary = new Dictionary<string, string>
        {
            {"EL", "el" },
            {"EN", "en" }
        };

        LoginViewModel loginPageViewModel;

        public Login()
        {           

            NavigationPage.SetHasNavigationBar(this, false); // NAVIGATION BAR SET TO FALSE
            
            InitializeComponent();

            // Every Text, Title and Placeholder binding below names a property of LoginViewModel,
            // which only becomes the BindingContext in OnAppearing.
            picker = new Picker
            {
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 50,
            };

            Label area = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#E6E8E7"),
                FontSize = 18,
            };

            area.SetBinding(Label.TextProperty, "selectLanguage");
            picker.SetBinding(Picker.TitleProperty, "selectLanguage");

            foreach (string key in langDictionary.Keys)
            {
                picker.Items.Add(key);
            }

            // Keys are added in the order EL, EN, so index 1 is "EN" and any stored language other
            // than "en" selects "EL".
            if (Settings.Language == "en")
            {
                picker.SelectedIndex = 1;
            }
            else
            {
                picker.SelectedIndex = 0;
            }

            // Subscribed only after the initial SelectedIndex is set, so that starting selection
            // does not trigger a language change and view-model reload.
            picker.SelectedIndexChanged += Picker_SelectedIndexChanged;

            // LOGIN PAGE STYLING           

            BackgroundColor = Color.FromHex("#AD141A");

            // Starts running and visible so a spinner shows while the page loads; OnAppearing
            // turns it off.
            activity = new ActivityIndicator()
            {
                IsRunning = true,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,                
                Color = Color.Black,
            };

     
            var imgLogo = new Image
            {
                Source = "MM_logo_v2",
                WidthRequest = 240,
                HorizontalOptions = LayoutOptions.Center,
            };

            // ADD THIS TO ADD SPACE AROUND
            var imgContainer = new ContentView
            {
                Content = imgLogo,
                Padding = 20
            };

            lblPinNumber = new Label
            {
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,                
                TextColor = Color.FromHex("#E6E8E7")
            };

            lblPinNumber.SetBinding(Label.TextProperty, "pinNumberTitle");


            pinNumberEntry = new Entry
            {
                WidthRequest = 400,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
            };

            pinNumberEntry.SetBinding(Entry.PlaceholderProperty, "pinNumberEntry");

            var passwordLabel = new Label
            {
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,                
                TextColor = Color.FromHex("#E6E8E7")
            };

            passwordLabel.SetBinding(Label.TextProperty, "passwordTitle");


            passwordEntry = new Entry
            {
                IsPassword = true,
                WidthRequest = 400,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,                
            };

            passwordEntry.SetBinding(Entry.PlaceholderProperty, "passwordEntry");

            btnConnect = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 220,
                HeightRequest = 60,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#636363"),
                BackgroundColor = Color.FromHex("#E6E8E7"),
                FontSize = 20,
            };

            btnConnect.SetBinding(Button.TextProperty, "btnConnect");

            var btnContainer = new ContentView
            {
                Content = btnConnect,
                Padding = 20
            };

            btnConnect.Clicked += OnButtonConnectClicked;

            var registrationLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.Center,                
                TextColor = Color.FromHex("#E6E8E7")
            };

            registrationLabel.SetBinding(Label.TextProperty, "registration");

            var tappedRegistrationLabel = new TapGestureRecognizer();
            tappedRegistrationLabel.Tapped += OnRegistrationTapped;
            registrationLabel.GestureRecognizers.Add(tappedRegistrationLabel);

            var regContainer = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    registrationLabel

                }
            };

            // The registration link is shown or hidden by the view model's registrationVisible
            // value rather than set here.
            regContainer.SetBinding(StackLayout.IsVisibleProperty, "registrationVisible");

            // Adds 20 units of top padding on iOS only, to clear the status bar; the other
            // platforms get 0.
            Padding = new Thickness(10, Device.OnPlatform(iOS: 20, Android: 0, WinPhone: 0), 10, 5);



            StackLayout mainSt = new StackLayout
            {
                Children =
                {
                    imgContainer
                },

                Padding = 20,
                HorizontalOptions = LayoutOptions.Center
            };

            // Holds the full form; created with IsVisible false so no controls appear before their
            // bound texts have loaded.
            st = new StackLayout
            {
                Padding = 20,
                HorizontalOptions = LayoutOptions.Center,                
                IsVisible = false,
                Children =
                {                    
                    lblPinNumber,
                    pinNumberEntry,
                    passwordLabel,
                    passwordEntry,
                    btnContainer,
                    regContainer,
                    area,
                    picker
                }


            };

            StackLayout contents = new StackLayout {
                Children = {
                    mainSt,
                    st
                } 
             };   
            Grid gMain = new Grid
            {
                                        
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent                                   
            };


            gMain.RowDefinitions.Add(
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            
            gMain.ColumnDefinitions.Add(
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // contents and activity share cell (0,0), so the spinner sits on top of the form
            // instead of below it.
            gMain.Children.Add(contents, 0, 0);
            gMain.Children.Add(activity, 0, 0);

            Content = new ScrollView(){
               Content = gMain
            };
		}

        /// <summary>
        /// Creates a fresh view model on every appearance, so returning from a modal page reloads
        /// the registration data. The short delay keeps the spinner up briefly before the form is
        /// revealed.
        /// </summary>
        protected override async void OnAppearing() {

            base.OnAppearing();

            // Load Viewmodel
            loginPageViewModel = new LoginViewModel();
            await loginPageViewModel.LoadRegistration();
            // Set after LoadRegistration finishes, so bindings resolve against loaded data rather
            // than an empty model.
            BindingContext = loginPageViewModel;

            await Task.Delay(500);
            activity.IsRunning = false;
            activity.IsVisible = false;
            st.IsVisible = true;
        }

        /// <summary>
        /// Runs the full sign-in chain. Each failure ends in an alert and falls through to the
        /// cleanup at the bottom, which hides the spinner and clears the busy flag. Navigation
        /// happens only after login, student data, device registration and the start action have
        /// all succeeded.
        /// </summary>
        private async void OnButtonConnectClicked(object sender, EventArgs e)
        {                        

            // A second tap while a sign-in is in progress is ignored.
            if (_userTapped)
            {
                return;
            }
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;

            // The connectivity check comes before reading the entries, so an offline device gets
            // the no-internet alert even if the fields are empty.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(AppResources.lblInformation, AppResources.lblNoInternet, "OK");
            }
            else
            {
                pinNumber = pinNumberEntry.Text;
                password = passwordEntry.Text;

                // Null and empty text are treated the same, so untouched entries also show the
                // fill-in alert.
                if (string.IsNullOrEmpty(pinNumber) || string.IsNullOrEmpty(password))
                {
                    await DisplayAlert(AppResources.lblInformation, AppResources.lblFillYourData, "OK");                    
                }
                else
                {
                    // proceed to validation comparing with the external db

                    LoginManager = new LoginManager();

                    var loginModel = new StudentLoginModel{
                        PinNumber = pinNumber,
                        Password = password
                    };

                    // Only the exact string "Success" counts as a valid login; any other reply
                    // shows the failure alert.
                    var result = await LoginManager.StudentLogin(loginModel);

                    if (result == "Success")
                    {
                        // fill settings

                        await FillStudentData(loginModel);

                        // post registration
                        if (!DataEmpty())
                        {
                            // REGISTRATION
                            var reg = await Registration();

                            // Registration returns only "Registered" or "Error", so anything other
                            // than "Error" moves on to posting the start action.
                            if (reg == "Error")
                            {
                                await DisplayAlert(AppResources.lblInformation, "Error on registration", "OK");
                            }
                            else
                            {
                                // Post action
                                var action = await PostAction();

                                // The branches are checked in order, and the first missing setup
                                // step decides the modal page. For example, with TempPassword
                                // false, a UserName set and HeroImage "0", HeroSelection is
                                // pushed. Only when every step is complete is the main page
                                // replaced.
                                if (action == "Error")
                                {
                                    await DisplayAlert(AppResources.lblInformation, "ERROR WHEN TRY TO POST ACTION", "OK");
                                }
                                    else if (Settings.TempPassword)
                                    {
                                        await Navigation.PushModalAsync(new User.ChangePassword());
                                    }
                                    else if (Settings.UserName == string.Empty)
                                    {
                                        await Navigation.PushModalAsync(new User.UserNameSelection());
                                    }
                                    else if (int.Parse(Settings.HeroImage) == 0)
                                    {
                                        await Navigation.PushModalAsync(new User.HeroSelection());
                                    }
                                    else if (Settings.HairColor == string.Empty)
                                    {
                                        await Navigation.PushModalAsync(new User.HeroPersonalization());
                                    }
                                    else
                                    {
                                        // Replacing MainPage, rather than pushing it, takes the
                                        // sign-in page out of the navigation history.
                                        App.Current.MainPage = new Master.MainPage();
                                    }
                                    

                            }

                        }
                        else
                        {
                            // error login because no data available
                            await DisplayAlert(AppResources.lblInformation, AppResources.lblLoginFailed, "OK");                           
                        }                       
                    }
                    else
                    {
                        // login failed dont proceed
                        await DisplayAlert(AppResources.lblInformation, AppResources.lblLoginFailed, "OK");
                    }
                }
            }

            activity.IsRunning = false;
            activity.IsVisible = false;

            _userTapped = false;
        }


        /// <summary>
        /// Shows the spinner for a fixed second before opening the registration page as a modal.
        /// The busy flag blocks a repeat tap and a language change during that time.
        /// </summary>
        private async void OnRegistrationTapped(object sender, EventArgs e){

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

            // The spinner is hidden before the push, so it is not left running behind the modal
            // page.
            await Navigation.PushModalAsync(new Registration());

            _userTapped = false;

        }

        /// <summary>
        /// Makes sure this device is registered once for push notifications and on the server. It
        /// returns "Registered" when that is already recorded or now succeeds, and "Error" only
        /// when the server post fails. Settings.IsRegistered caches the outcome, so later sign-ins
        /// skip the whole block.
        /// </summary>
        private async Task<string> Registration(){
            var result = "Error";

            if (!Settings.IsRegistered)
            {
                var ipAddress = DependencyService.Get<IIPAddressManager>().GetIPAddress();

                // The push credentials must be assigned before RegisterForAzurePushNotification is
                // called, since that call works from these static values.
                PushNotificationCredentials.Tags = new string[] { Constants.tags };
                PushNotificationCredentials.GoogleApiSenderId = "<GOOGLE_API_SENDER_ID>";
                PushNotificationCredentials.AzureNotificationHubName = "FlexAppHub";
                PushNotificationCredentials.AzureListenConnectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";

                CrossAzurePushNotifications.Current.RegisterForAzurePushNotification();

                var regModel = new RegistrationModel();
                // int.Parse needs Settings.StudentID to hold digits, which FillStudentData stores
                // from the student's numeric ID.
                regModel.UserID = int.Parse(Settings.StudentID);
                regModel.IpAddress = ipAddress;
                regModel.DeviceID = CrossDeviceInfo.Current.Id.ToString();
                regModel.DeviceModel = CrossDeviceInfo.Current.Model.ToString();
                regModel.Version = CrossDeviceInfo.Current.Version.ToString();
                regModel.VersionNumber = CrossDeviceInfo.Current.VersionNumber.ToString();
                regModel.Platform = CrossDeviceInfo.Current.Platform.ToString();
                regModel.Tag = Constants.tags;
                regModel.Type = Device.Idiom.ToString();

                // Asks the server first, so a device already known there is marked registered
                // without posting a duplicate record.
                var exists = await App.registrationManager.IsRegistered(regModel);

                if (exists == "Exists")
                {
                    Settings.IsRegistered = true;
                    result = "Registered";
                }
                else
                {
                var regResult = await App.registrationManager.PostRegistration(regModel);

                    if (regResult == "Success")
                    {
                        Settings.IsRegistered = true;
                        result = "Registered";
                    }
                    else
                    {
                        // Stored as false explicitly, so the next sign-in tries the registration
                        // again.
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

        /// <summary>
        /// Posts a Start action for the student, carrying device, app-version and screen-size
        /// details. It returns "Success" only when the action manager replies "Success", and
        /// "Error" otherwise.
        /// </summary>
        private async Task<string> PostAction()
        {
            var result = "Error";

            // Login Action: 
            var ipAddress = DependencyService.Get<IIPAddressManager>().GetIPAddress();

            var action = new ActionModel();
            action.Action = ActionModel.Actions.Start;
            action.Role = ActionModel.Roles.Student;
            action.UserID = int.Parse(Settings.StudentID);
            action.IpAddress = ipAddress;
            action.Id = CrossDeviceInfo.Current.Id.ToString();
            action.DeviceModel = CrossDeviceInfo.Current.Model.ToString();
            action.Version = CrossDeviceInfo.Current.Version.ToString();
            action.VersionNumber = CrossDeviceInfo.Current.VersionNumber.ToString();
            action.Platform = CrossDeviceInfo.Current.Platform.ToString();
            action.Type = Device.Idiom.ToString();
            // The version is sent as code and name joined by " - ", e.g. code 12 and name 1.2 give
            // "12 - 1.2".
            action.AppVersion = DependencyService.Get<IInfoService>().AppVersionCode + " - " + DependencyService.Get<IInfoService>().AppVersionName;
            action.DeviceScreenHeight = DependencyService.Get<IInfoService>().DeviceScreenHeight.ToString();
            action.DeviceScreenWidth = DependencyService.Get<IInfoService>().DeviceScreenWidth.ToString();
            



            var response = await App.actionManager.PostStudentAction(action);

            if (response == "Success")
            {
                // Used to update flag to inform proceed to MainPage
                result = "Success";
            }

            // The one-second wait applies to both outcomes, so the spinner stays up for a moment
            // before navigation or the alert.
            await Task.Delay(1000);

            return result;
        }

        /// <summary>
        /// Copies the first returned student record into Settings and marks the user as logged in.
        /// If the fetch or copy throws, it logs out through StudentLoginViewModel and shows the
        /// exception message. The caller then relies on DataEmpty to decide whether to go on.
        /// </summary>
        private async Task FillStudentData(StudentLoginModel model)
        {
            
            try
            {
                var studentData = await LoginManager.GetStudentData(model);

                // FirstOrDefault keeps only the first record when several come back.
                var data = studentData.FirstOrDefault(); 

                Settings.PinNumber = data.PinNumber;
                Settings.Password = data.Password;
                Settings.StudentID = data.StudentID.ToString();
                Settings.Name = data.Name;
                Settings.Surname = data.Surname;                
                Settings.UserName = data.Username;
                // Stored as text; the connect handler parses it back to an int to test for 0.
                Settings.HeroImage = data.HeroImage.ToString();
                Settings.HairColor = data.HairColor;
                Settings.IsLogged = true;
                Settings.TempPassword = data.TempPassword;            
            }
            catch (Exception ex) {
                new StudentLoginViewModel().Logout();
                await DisplayAlert(AppResources.lblInformation, ex.Message, "OK");

            }
        }

        /// <summary>
        /// Returns true only when the PIN, password and student ID settings are all exactly
        /// string.Empty; if any one of them holds a value, the data counts as present.
        /// </summary>
        private bool DataEmpty() {
            var result = false;

            if (Settings.PinNumber == String.Empty && Settings.Password == String.Empty && Settings.StudentID == String.Empty)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Switches the app language and rebuilds the view model, so every bound text is read again
        /// under the new locale. The busy flag blocks this while a sign-in or registration tap is
        /// running.
        /// </summary>
        private async void Picker_SelectedIndexChanged(object sender, EventArgs e){
            if (_userTapped)
            {
                return;
            }
            _userTapped = true;
            activity.IsRunning = true;
            activity.IsVisible = true;


            // Turns the selected display key into its stored code, e.g. picking "EN" stores "en",
            // which is then applied with CultureHelper.SetLocale.
            var selectedLanguage = picker.Items[picker.SelectedIndex];
            Settings.Language = langDictionary[selectedLanguage].ToString();            

            Helpers.CultureHelper.SetLocale(Settings.Language);

            // The pause comes after SetLocale and before the new view model is built, which keeps
            // the spinner visible during the switch.
            await Task.Delay(500);

            // Load new Viewmodel
            loginPageViewModel = new LoginViewModel();
            await loginPageViewModel.LoadRegistration();
            // Assigning a new BindingContext re-evaluates every binding on the page, which
            // refreshes the labels, placeholders and button text.
            BindingContext = loginPageViewModel;

            activity.IsRunning = false;
            activity.IsVisible = false;

            _userTapped = false;

        }

    }
}
