/*
 * Builds, in code, a page where the user picks a hair colour for their hero, previews it, and
 * saves it to the server. The constructor lays out a list of colour buttons beside the hero image,
 * with the username laid over the image. Each button runs OnButtonColorClick, which stores the
 * chosen hex string in hairColor and tints the image background with it. OnAppearing preloads a
 * colour already held in Settings and marks the page as an edit. OnButtonSaveClicked checks
 * connectivity, sends the colour through App.studentManager.PutHeroHairColor, and on "Success"
 * saves it to Settings and either pops back or replaces the app's MainPage.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using IxvoVel.ViewModels;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxvoVel.Views.User
{
    public partial class HeroPersonalization : ContentPage
    {
        /// <summary>
        /// Shared by the constructor, OnAppearing and the colour command: the constructor sets its
        /// picture, and the other two recolour its background to preview the hair colour.
        /// </summary>
        Image heroImage = new Image();
        /// <summary>
        /// Set only in OnAppearing, when a saved colour exists; after a successful save it selects
        /// PopAsync (editing) over replacing MainPage (first setup).
        /// </summary>
        bool hasAlreadyData;
        /// <summary>
        /// Set at the start of a save and cleared at its end, so taps that arrive while the save is
        /// awaiting return at once.
        /// </summary>
        bool _userTapped;

        ActivityIndicator activity;

        /// <summary>
        /// Empty means no colour chosen yet; saving then shows the lblSelectColor alert and makes
        /// no server call.
        /// </summary>
        string hairColor = string.Empty;

        public HeroPersonalization()
        {		
			InitializeComponent ();

            activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center };

            var lblTitle = new Label
            {
                Text = Resx.AppResources.lblCreateYourHero,
                FontAttributes = FontAttributes.Bold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Center
            };

            StackLayout stkAll = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
            };

            ColorsViewModel colsViewModel = new ColorsViewModel();

            // Each row is a single button whose CommandParameter and BackgroundColor both bind to
            // the item's HexColor, so a tap passes the command the same hex string the button is
            // painted with.
            var dataTemplate = new DataTemplate(() =>
            {
                StackLayout stkItem = new StackLayout();
                stkItem.Padding = 2;
                stkItem.Margin = new Thickness(2, 3, 2, 2);
                stkItem.VerticalOptions = LayoutOptions.FillAndExpand;

                Button buttonColor = new Button()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Command = OnButtonColorClick,
                    BorderWidth = 1,

                };
                buttonColor.SetBinding(Button.CommandParameterProperty, new Binding("HexColor"));
                buttonColor.SetBinding(Button.BackgroundColorProperty, new Binding("HexColor"));

                stkItem.Children.Add(buttonColor);

                return new ViewCell
                {
                    View = stkItem
                };
            });

            var listView = new ListView
            {
                ItemTemplate = dataTemplate,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                WidthRequest = 250,
                HeightRequest = 350,
                BackgroundColor = Color.FromHex("F5F5F5"),
                ItemsSource = colsViewModel.ColorInfoCollection,
            };

            // Tapping only clears the selection so rows stay unhighlighted; the colour itself is
            // chosen through the button command, not through list selection.
            listView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null) return; //ItemTapped is invoked even when the tapped cell is disabled.
                ((ListView)sender).SelectedItem = null; //de-select
            };


            StackLayout itemImage = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };


            // The file name is built from the stored hero number, e.g. HeroImage "2" gives
            // "hero_2_transp.png".
            heroImage.Source = "hero_" + Settings.HeroImage + "_transp.png";
            heroImage.WidthRequest = 200;
            heroImage.HeightRequest = 350;

            ContentView cvHeroImage = new ContentView
            {
                Content = heroImage,
                Padding = 0,
                Margin = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            Label lblUsername = new Label()
            {
                Text = "#" + Settings.UserName,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Italic
            };

            Grid grdImage = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            // One Auto row and one Auto column; the image and the username label both go in cell
            // (0,0), so the label is drawn centred on top of the image.
            grdImage.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grdImage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            grdImage.Children.Add(cvHeroImage, 0, 0);
            grdImage.Children.Add(lblUsername, 0, 0);

            itemImage.Children.Add(grdImage);

            stkAll.Children.Add(listView);
            stkAll.Children.Add(itemImage);

            Button buttonSave = new Button()
            {
                Text = IxvoVel.Resx.AppResources.lblSave,
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,

                WidthRequest = 220,
                HeightRequest = 60,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#DF1C24"),
                BorderWidth = 1,
            };

            buttonSave.Clicked += OnButtonSaveClicked;

            StackLayout stkMainContent = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,

                Spacing = 10,

                Children =
                {
                    lblTitle,
                    stkAll,
                    buttonSave
                }
            };

            Grid grdMain = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            // Content and spinner share the single star-sized cell, so the spinner is drawn over
            // the page content rather than beside it.
            grdMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grdMain.Children.Add(stkMainContent, 0, 0);
            grdMain.Children.Add(activity, 0, 0);

            this.Content = grdMain;
            this.Content.BackgroundColor = Color.FromHex("#D1D2D4");
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A non-empty stored colour means the hero was set up before: it is loaded into
            // hairColor so that saving without a new tap resends the same colour.
            if (Helpers.Settings.HairColor != string.Empty)
            {
                hairColor = Helpers.Settings.HairColor;
                heroImage.BackgroundColor = Color.FromHex(hairColor);
                hasAlreadyData = true;
                this.Title = Resx.AppResources.lblPageEditHero;
            }
        }

        public Command OnButtonColorClick
        {
            get
            {
                return new Command((obj) =>
                {
                    // Color.FromHex parses the bound HexColor string; the raw string is kept so it
                    // can be sent and stored exactly as the list supplies it.
                    heroImage.BackgroundColor = Color.FromHex(obj.ToString());
                    hairColor = obj.ToString();
                });
            }
        }

        async void OnButtonSaveClicked(object sender, EventArgs e)
        {
            if (_userTapped)
                return;

            _userTapped = true;

            activity.IsRunning = true;
            activity.IsVisible = true;

            // Offline: the spinner shows for half a second, then the NoNetworkConnection page is
            // pushed modally; the flag and spinner are reset at the end of the method.
            if (!CrossConnectivity.Current.IsConnected)
            {
                activity.IsRunning = true;
                activity.IsVisible = true;
                await Task.Delay(500);
                activity.IsRunning = false;
                activity.IsVisible = false;
                await this.Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                if (hairColor != string.Empty)
                {
                    StudentModel student = new StudentModel();


                    // Settings.StudentID must hold an integer string; int.Parse throws otherwise.
                    student.StudentID = int.Parse(Settings.StudentID);
                    student.HairColor = hairColor;
                    string result1 = await App.studentManager.PutHeroHairColor(student);

                    // Keeps the spinner showing for a further second after the server replies,
                    // before the result is acted on.
                    await Task.Delay(1000);

                    var result = result1.ToString();
                    // Only the exact string "Success" counts; any other reply text is shown to the
                    // user unchanged in the alert.
                    switch (result)
                    {
                        case "Success":
                            // Written only on success, so a later OnAppearing preloads this colour
                            // and the page then opens in edit mode.
                            Settings.HairColor = hairColor;
                            if (hasAlreadyData)
                            {
                                await this.Navigation.PopAsync();
                            }
                            else
                            {
                                // Replacing MainPage drops the current navigation stack, including
                                // this page.
                                Application.Current.MainPage = new Master.MainPage();
                            }
                            break;

                        default:
                            await this.DisplayAlert(Resx.AppResources.lblInformation, result, "OK");
                            break;
                    }

                }
                else
                {
                    await this.DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblSelectColor, "OK");
                }
            }

            // Reached after every branch that completes without throwing, so the spinner is hidden
            // and the tap guard released.
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }
	}
}
