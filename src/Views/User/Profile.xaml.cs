/*
 * Builds the user profile page in code: a game-sound switch, four buttons that open other pages, a
 * language picker and a red panel of account details, with one activity indicator laid over all of
 * them. Every text comes from bindings to property names on the binding context, which OnAppearing
 * sets to a new ProfileViewModel and loads. The panel is shown after a fixed delay. The four
 * button handlers and the picker handler share the _userTapped flag, so while one of them is
 * running the others return at once. A language change stores the new code in Settings, sets the
 * locale, and gives this page and the side menu new view models so their texts follow the
 * language.
 */
using IxvoVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Connectivity;
using IxvoVel.Resx;
using IxvoVel.Models;
using IxvoVel.Helpers;

namespace IxvoVel.Views.User
{
    public partial class Profile : ContentPage
    {
        StudentProfileModel profile = new StudentProfileModel();
        /// <summary>
        /// Set at the start of each button or picker handler and cleared at its end, so taps that
        /// arrive during that handler's awaits are ignored instead of pushing a second page.
        /// </summary>
        bool _userTapped = false;

        /// <summary>
        /// Starts running and visible so it covers the page while the profile loads; OnAppearing
        /// hides it, and each handler shows it again while it waits.
        /// </summary>
        ActivityIndicator activity;
        /// <summary>
        /// Stays hidden until OnAppearing has set and loaded the view model and waited 500 ms, so
        /// empty account labels are not shown first.
        /// </summary>
        StackLayout layoutTop;
        Picker picker;
        /// <summary>
        /// Maps the picker item text to the code stored in Settings.Language. The picker is filled
        /// from these keys, and the index checks below assume "EL" is at 0 and "EN" at 1.
        /// </summary>
        Dictionary<string, string> langDictionary = new Dictionary<string, string> { { "EL", "el" }, { "EN", "en" } };

        /// <summary>
        /// Replaced in OnAppearing and on every language change; the instance created here is never
        /// set as the binding context.
        /// </summary>
        private ProfileViewModel profileViewModel = new ProfileViewModel();

        /// <summary>
        /// Creates the whole view tree in code. No binding context is set here, so bound texts stay
        /// empty until OnAppearing assigns one.
        /// </summary>
        public Profile()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "NAME_THAT_YOU_DESIRE");

            BackgroundColor = Color.FromHex("#D1D2D4");

            // Black at 10% alpha, used as the background of the switch, button and language
            // panels.
            var contentColor = new Color(0, 0, 0, 0.1);


            activity = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White,
            };

            #region top

            // Account details start
            var lblFullName = new Label {TextColor = Color.White, FontSize= 14};
            // Each caption label binds to a "lbl…" property and its value label to the matching
            // data property; a name the view model lacks leaves that label empty.
            lblFullName.SetBinding(Label.TextProperty, "lblNameSurname");
            var fullName = new Label { TextColor = Color.White, FontSize = 14 };
            fullName.SetBinding(Label.TextProperty, "nameSurname");
            var lblSchoolGroup = new Label { TextColor = Color.White, FontSize = 14 };
            lblSchoolGroup.SetBinding(Label.TextProperty, "lblGroup");
            var schoolGroup = new Label { TextColor = Color.White, FontSize = 14 };
            schoolGroup.SetBinding(Label.TextProperty, "group");
            var lblSubgroup = new Label { TextColor = Color.White, FontSize = 14 };
            lblSubgroup.SetBinding(Label.TextProperty, "lblSubGroup");
            var subgroup = new Label { TextColor = Color.White, FontSize = 14 };
            subgroup.SetBinding(Label.TextProperty, "subGroup");
            var lblPinNumber = new Label { TextColor = Color.White, FontSize = 14 };
            lblPinNumber.SetBinding(Label.TextProperty, "lblPinNumber");
            var pinNumber = new Label { TextColor = Color.White, FontSize = 14 };
            pinNumber.SetBinding(Label.TextProperty, "pinNumber");
            var lblUsername = new Label { TextColor = Color.White, FontSize = 14 };
            lblUsername.SetBinding(Label.TextProperty, "lblUserName");
            var username = new Label { TextColor = Color.White, FontSize = 14 };
            username.SetBinding(Label.TextProperty, "userName");
            // Account details end

            var accountFields = new Grid {WidthRequest=400, HorizontalOptions = LayoutOptions.Center,ColumnSpacing = 12, RowSpacing = 12,
                ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto)},
                }
            };
            accountFields.ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
            };
            // Each row has the caption in column 0 and its value in column 1, for rows 0 to 4.
            accountFields.Children.Add(lblFullName, 0, 0);
            accountFields.Children.Add(fullName, 1, 0);

            accountFields.Children.Add(lblSchoolGroup, 0, 1);
            accountFields.Children.Add(schoolGroup, 1, 1);

            accountFields.Children.Add(lblSubgroup, 0, 2);
            accountFields.Children.Add(subgroup, 1, 2);

            accountFields.Children.Add(lblPinNumber, 0, 3);
            accountFields.Children.Add(pinNumber, 1, 3);

            accountFields.Children.Add(lblUsername, 0, 4);
            accountFields.Children.Add(username, 1, 4);

            #endregion

            // Built hidden; OnAppearing shows it once the profile has had time to load.
            layoutTop = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#DF1C24"), Padding = 10, IsVisible = false, Children = { accountFields } };

            var btnChangePassword = new Button {TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#0B6192"), Opacity = 0.9, WidthRequest = 200 };
            // This button takes its text only from the binding, while the other three also get
            // resource text first, and their bindings can then replace it.
            btnChangePassword.SetBinding(Button.TextProperty, "btnPassword");
            btnChangePassword.Clicked += tapBoxChangePassword_Tapped;
            var btnChangeUsername = new Button { Text= AppResources.btnChangeUsername, TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#0B6192"), Opacity = 0.9, WidthRequest = 200 };
            btnChangeUsername.SetBinding(Button.TextProperty, "btnUserName");
            btnChangeUsername.Clicked += tapBoxChangeUsername_Tapped;
            var btnChangeHero = new Button { Text = AppResources.btnChangeHero, TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#0B6192"), Opacity = 0.9, WidthRequest = 200 };
            btnChangeHero.SetBinding(Button.TextProperty, "btnChangeHero");
            btnChangeHero.Clicked += tapBoxChangeHero_Tapped;
            var btnChangeHairColor = new Button { Text = AppResources.btnChangeHairColor, TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#0B6192"), Opacity = 0.9, WidthRequest = 200 };
            btnChangeHairColor.SetBinding(Button.TextProperty, "btnChangeHairColor");
            btnChangeHairColor.Clicked += tapBoxChangeHairColor_Tapped;

            // Four equal star rows, one button in each, top to bottom in the order the buttons are
            // declared.
            var buttonsLayout = new Grid {RowDefinitions={ new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, },
            Children = {
                        { btnChangePassword, 0, 0 }, { btnChangeUsername, 0, 1 }, {btnChangeHero,0,2 }, { btnChangeHairColor, 0, 3 }
                    },
                RowSpacing = 12, ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },}
            };

            var bottomStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = contentColor,
                Padding = 10,
                Children =
                {
                    buttonsLayout
                }
            };

            var topPicker = new Label {HorizontalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#0B6192"), FontSize = 18 };
            topPicker.SetBinding(Label.TextProperty, "selectLanguage");

            picker = new Picker {HorizontalOptions = LayoutOptions.Center, WidthRequest=50 };

            picker.SetBinding(Picker.TitleProperty, "selectLanguage");

            // Items follow the dictionary's key order, which gives "EL" and "EN" the indices the
            // language checks expect.
            foreach (string lang in langDictionary.Keys)
            {
                picker.Items.Add(lang);
            }

            // For example, a stored "en" selects index 1 ("EN"); any other value, "el" included,
            // selects index 0 ("EL").
            if (Settings.Language == "en")
            {
                picker.SelectedIndex = 1;
            }
            else
            {
                picker.SelectedIndex = 0;
            }

            // Attached after the first index is set, so choosing the start value does not run the
            // language change.
            picker.SelectedIndexChanged += Picker_SelectedIndexChanged;

            var topPickerLayout = new StackLayout { VerticalOptions = LayoutOptions.Center, BackgroundColor = contentColor, Padding = 10, Children = { topPicker,picker } };

            //Game Sounds

            var switchLabel = new Label {HorizontalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#0B6192"), FontSize=18 };
            switchLabel.SetBinding(Label.TextProperty, "lblGameSounds");

            var switcher = new Switch {HorizontalOptions=LayoutOptions.Center, VerticalOptions=LayoutOptions.CenterAndExpand };
            // The view model sets the starting position. When that value changes the switch,
            // Toggled also fires and writes the same value back to Settings.
            switcher.SetBinding(Switch.IsToggledProperty, "isToggled");
            switcher.Toggled += switcher_Toggled;

            var switcherLayout = new StackLayout { VerticalOptions = LayoutOptions.Center, BackgroundColor = contentColor, Padding = 10, Children = { switchLabel, switcher }};

            // From top to bottom: sound switch, buttons, language picker, account details.
            var mainLayout = new StackLayout
			{ Children = { switcherLayout, bottomStack, topPickerLayout, layoutTop } };

            var layout = new Grid()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }
            };
            layout.Children.Add(mainLayout, 0, 0);

            // In the same grid cell as the content, so the indicator is drawn centred on top of it
            // and not below it.
            layout.Children.Add(activity, 0, 0);

            var scrollView = new ScrollView { Content = layout };

            Content = scrollView;

        }

        /// <summary>
        /// Runs on every appearance, including a return from a page pushed by the handlers below,
        /// so the view model is rebuilt and loaded each time.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Stops the playing audio when sound is on, so it does not keep playing over this
            // page.
            if (Settings.SoundEnabled && DependencyService.Get<IAudio>().PlayerHasSound())
            {
                DependencyService.Get<IAudio>().PlayerStop();
            }

            profileViewModel = new ProfileViewModel();
            this.BindingContext = profileViewModel;

            // Nothing here waits for LoadProfile to report that it is done; the account panel is
            // shown after a fixed 500 ms delay.
            profileViewModel.LoadProfile();

            await Task.Delay(500);

            activity.IsRunning = false;
            activity.IsVisible = false;
            layoutTop.IsVisible = true;
        }
        /// <summary>
        /// If the device is offline, the indicator shows for 500 ms and then the no-network page
        /// opens modally. If it is online, the indicator shows for 1000 ms and then ChangePassword
        /// is pushed. Either way the indicator is hidden and the flag is cleared once the
        /// navigation call completes.
        /// </summary>
        async void tapBoxChangePassword_Tapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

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
                await Task.Delay(1000);
                await Navigation.PushAsync(new ChangePassword());
            }

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// Same steps as the password handler, but it pushes UserNameSelection.
        /// </summary>
        async void tapBoxChangeUsername_Tapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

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
                await Task.Delay(1000);
                await Navigation.PushAsync(new UserNameSelection());
            }

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// Same steps as the password handler, but it pushes HeroSelection.
        /// </summary>
        async void tapBoxChangeHero_Tapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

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
                await Task.Delay(1000);
                await Navigation.PushAsync(new HeroSelection());
            }

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// Same steps as the password handler, but it pushes HeroPersonalization.
        /// </summary>
        async void tapBoxChangeHairColor_Tapped(object sender, EventArgs e)
        {
            if (_userTapped) return;
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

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
                await Task.Delay(1000);
                await Navigation.PushAsync(new HeroPersonalization());
            }

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// When the guard resets the index to a different value, the event fires again. The flag is
        /// still set, so that second call sets the same index, which changes nothing, and the loop
        /// ends there.
        /// </summary>
        async void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While another handler runs, the picker goes back to the stored language.
            if (_userTapped) { picker.SelectedIndex = Settings.Language == "en" ? 1 : 0; return; }
            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            // For example, choosing "EN" gives "EN" here, which the dictionary maps to "en" before
            // it is stored.
            string currentLanguage = picker.Items[picker.SelectedIndex];

            Settings.Language = langDictionary[currentLanguage].ToString();
            // Applies the new culture so that new lookups of resource texts use the chosen
            // language.
            IxvoVel.Helpers.CultureHelper.SetLocale(Settings.Language);

            await Task.Delay(1000);

            // A new view model is built after the locale change, so its texts are read in the new
            // language. Unlike in OnAppearing, it is loaded before it becomes the binding context.
            profileViewModel = new ProfileViewModel();
            profileViewModel.LoadProfile();
            this.BindingContext = profileViewModel;

            // Expects this page to be the root of the navigation page that a MasterDetailPage shows
            // as its detail. The side menu gets a new view model so its texts also follow the new
            // language.
            MasterViewModel master = new MasterViewModel();
            ((Parent as NavigationPage).Parent as MasterDetailPage).Master.BindingContext = master;

            // Reached only if the cast chain above succeeded; the flag is cleared here.
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        void switcher_Toggled(object sender, ToggledEventArgs e)
        {
            // Stored at once, without the _userTapped guard or a connectivity check.
            Settings.SoundEnabled = e.Value;
        }
    }
}
