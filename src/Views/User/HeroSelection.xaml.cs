/*
 * Builds, in code, a page where the user picks one of two hero images, marks the choice, and saves
 * it to the server. Tapping the boy or girl image sets selection to 1 or 2 and paints a red frame
 * on the ContentView around it while clearing the other. OnAppearing restores a stored choice from
 * Settings.HeroImage in the same way. OnButtonSaveClicked checks connectivity and sends the choice
 * through App.studentManager.PostHeroImage; on "Success" it stores the number in Settings and
 * then, depending on whether a hair colour already exists, pops back, opens HeroPersonalization
 * modally, or replaces MainPage.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;

using Plugin.Connectivity;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxvoVel.Views.User
{
    public partial class HeroSelection : ContentPage
    {
        ActivityIndicator activity;

        /// <summary>
        /// 0 means nothing chosen, 1 the boy image, 2 the girl image; saving refuses 0.
        /// </summary>
        int selection;
        /// <summary>
        /// True once a stored hero has been loaded in OnAppearing; used to choose popping back over
        /// further setup after saving.
        /// </summary>
        bool hasAlreadyData;

        /// <summary>
        /// Kept as fields so the tap handlers and OnAppearing can recolour the frames around the
        /// images.
        /// </summary>
        ContentView cvBoy = new ContentView();
        ContentView cvGirl = new ContentView();

        /// <summary>
        /// Set while a save runs so repeated taps on the save button return at once.
        /// </summary>
        bool _userTapped;
  
        public HeroSelection()
        {		
			InitializeComponent ();

            activity = new ActivityIndicator { IsRunning = false, IsVisible = false, Color = Color.White, HorizontalOptions = LayoutOptions.Center };


            StackLayout stkImage = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            StackLayout stkMainContent = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,

                Spacing = 10,
              
                Children =
                {
                    new Label()
                    {
                        Text=Resx.AppResources.lblSelectHero,
                        FontSize = 20,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    }
                }
            };

            Image imageBoy = new Image
            {
                Source = "boy.png",
                HeightRequest = 250
            };

            cvBoy.Content = imageBoy;
            cvBoy.Padding = 8;

            // The recognizers are attached to the images, so a tap lands only on the picture, not
            // on the 8-unit padding frame around it.
            var tapGestureRecognizerBoy = new TapGestureRecognizer();
            tapGestureRecognizerBoy.Tapped += tapImageBoy_Tapped;
            imageBoy.GestureRecognizers.Add(tapGestureRecognizerBoy);

            Image imageGirl = new Image
            {
                Source = "girl.png",
                HeightRequest = 250
            };

            cvGirl.Content = imageGirl;
            cvGirl.Padding = 8;
            cvGirl.HorizontalOptions = LayoutOptions.EndAndExpand;

            var tapGestureRecognizerGirl = new TapGestureRecognizer();
            tapGestureRecognizerGirl.Tapped += tapImageGirl_Tapped;
            imageGirl.GestureRecognizers.Add(tapGestureRecognizerGirl);

            stkImage.Children.Add(cvBoy);
            stkImage.Children.Add(cvGirl);
            stkImage.Padding = 12;
            stkImage.Margin = new Thickness(0, 12, 0, 12);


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

            stkMainContent.Children.Add(stkImage);
            stkMainContent.Children.Add(buttonSave);
            stkMainContent.Children.Add(activity);
            stkMainContent.Padding = 4;
            stkMainContent.BackgroundColor = Color.FromHex("#D1D2D4");
            stkMainContent.Margin = new Thickness(0, 12, 0, 12);

            Grid grdMain = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            grdMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grdMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grdMain.Children.Add(stkMainContent, 0, 0);
            grdMain.Children.Add(activity, 0, 0);

            // Wrapped in a ScrollView so the title, two 250-high images and the save button can
            // still be reached on short screens.
            ScrollView scrContent = new ScrollView { Content = grdMain };

            this.Content = scrContent;
            this.Content.BackgroundColor = Color.FromHex("#D1D2D4");
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both an empty value and "0" are treated as no hero chosen; otherwise the stored
            // value must be an integer string for int.Parse.
            if (Settings.HeroImage != string.Empty && Settings.HeroImage != "0")
            {
                selection = int.Parse(Settings.HeroImage);
                hasAlreadyData = true;
                this.Title = Resx.AppResources.lblHeroSelection;

                // Stored values other than 1 or 2 still set selection and edit mode but leave both
                // frames unhighlighted.
                if (int.Parse(Settings.HeroImage) == 1)
                {
                    cvGirl.BackgroundColor = Color.Transparent;
                    cvBoy.BackgroundColor = Color.Red;
                }

                else if (int.Parse(Settings.HeroImage) == 2)
                {
                    cvBoy.BackgroundColor = Color.Transparent;
                    cvGirl.BackgroundColor = Color.Red;
                }
            }
        }

        async void OnButtonSaveClicked(object sender, EventArgs e)
        {
            if (_userTapped)
                return;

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
                await this.Navigation.PushModalAsync(new NoNetworkConnection());
            }
            else
            {
                // 0 here means the user tapped neither image and no hero was restored in
                // OnAppearing.
                if (selection == 0)
                {
                    await this.DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblSelectHero, "OK");
                }
                else
                {
                    StudentModel student = new StudentModel();


                    student.StudentID = int.Parse(Settings.StudentID);
                    student.HeroImage = selection;
                    string result1 = await App.studentManager.PostHeroImage(student);

                    var result = result1.ToString();
                    switch (result)
                    {
                        case "Success":
                            // Stored before navigating, so a HeroPersonalization page built next
                            // reads the new number and loads the matching hero image.
                            Settings.HeroImage = selection.ToString();
                            await Task.Delay(1000);
                            
                            // Editing with a hair colour stored pops back; no hair colour stored
                            // (first setup or not) opens HeroPersonalization modally; a first
                            // setup that already has a colour replaces MainPage.
                            if (hasAlreadyData && Settings.HairColor != string.Empty)
                            {                              
                                await this.Navigation.PopAsync();
                            }
                            else if (Settings.HairColor == string.Empty)
                            {
                                await this.Navigation.PushModalAsync(new HeroPersonalization());
                            }
                            else 
                            {
                                Application.Current.MainPage = new Master.MainPage();
                            }
                            break;

                        default:
                            await this.DisplayAlert(Resx.AppResources.lblInformation, result, "OK");
                            break;
                    }           
                }
            }

            // Runs after every branch that completes, hiding the spinner and releasing the tap
            // guard.
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// The two handlers mirror each other, so exactly one frame is red after any tap, and
        /// selection matches the highlighted image.
        /// </summary>
        void tapImageBoy_Tapped(object sender, EventArgs e)
        {
            cvGirl.BackgroundColor = Color.Transparent;
            cvBoy.BackgroundColor = Color.Red;
            selection = 1;
        }

        void tapImageGirl_Tapped(object sender, EventArgs e)
        {
            cvBoy.BackgroundColor = Color.Transparent;
            cvGirl.BackgroundColor = Color.Red;
            selection = 2;
        }
	}
}
