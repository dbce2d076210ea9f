/*
 * Builds a news list page in code whose rows are cards bound to each item's Color, Image, NewTitle
 * and SentDate, fed from the "news" property of a NewsSelectionViewModel that OnAppearing sets as
 * BindingContext. The list stays hidden behind an activity indicator until OnAppearing binds the
 * view model, waits half a second and reveals it. A tapped item is handled by connectivity:
 * offline opens a NoNetworkConnection modal, while online fetches the full item through
 * App.newsManager.GetSpecificNew and pushes a ReadNew page bound to it, or shows an alert when
 * nothing comes back. The _userTapped flag makes taps that arrive during that handling return at
 * once.
 */
using IxvoVel.Models;
using IxvoVel.Resx;
using IxvoVel.ViewModels;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.Views.News
{
    public partial class NewsSelection : ContentPage
    {
        /// <summary>
        /// Set when a tap starts being handled and cleared when it finishes, so a second tap during
        /// the awaits below returns immediately instead of opening a second page.
        /// </summary>
        bool _userTapped = false;
        /// <summary>
        /// Shared by the constructor, the tap handler and OnAppearing; it starts running and
        /// visible so it covers the page until OnAppearing hides it.
        /// </summary>
        ActivityIndicator activity;
        /// <summary>
        /// Kept as a field and created hidden so OnAppearing can show the list only after the view
        /// model has been bound.
        /// </summary>
        StackLayout layoutMain;

        public NewsSelection()
        {
            InitializeComponent();
            Title = AppResources.lblNews;

            activity = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
            };

            // The template runs once per row, so each row gets its own view tree and its bindings
            // resolve against that row's news item.
            var dataTemplate = new DataTemplate(() =>
            {
                var card = new StackLayout
                {
                    Padding = new Thickness(8, 6),
                    Margin = new Thickness(2, 2, 2, 3),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                // Each card takes its background from the item's Color property, so cards can
                // differ in color per item.
                card.SetBinding(StackLayout.BackgroundColorProperty, "Color");    //STACKLAYOUT1

                // STACKLAYOUT 2 WITH THE LAYOUT SUBJECT AND IMAGE AT THE RIGHT
                StackLayout layoutTop = new StackLayout { Orientation = StackOrientation.Horizontal };
                // Holds the clock icon and the sent date side by side under the title.
                StackLayout layoutSub = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center };
                Image imageOne = new Image
                {
                    HeightRequest = 45,
                    WidthRequest = 45,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                imageOne.SetBinding(Image.SourceProperty, "Image");
                Image imageClock = new Image { Source =  Constants.clockImage, WidthRequest = 22, HeightRequest = 22 };

                var cardTitle = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    TextColor = Color.White,
                };
                cardTitle.SetBinding(Label.TextProperty, "NewTitle");

                var cardSent = new Label
                {
                    TextColor = Color.White,
                    FontSize = 13,
                };
                cardSent.SetBinding(Label.TextProperty, "SentDate");

                layoutTop.Children.Add(cardTitle);
                layoutSub.Children.Add(imageClock);
                layoutSub.Children.Add(cardSent);

                var nested = new StackLayout
                {
                    Children =
                    {
                        layoutTop,
                        layoutSub,
                    }
                };

                //CREATING GRID
                Grid newsGrid = new Grid();
                // The title and date column takes whatever width remains, while the image column
                // is fixed at 40 units; the single Auto row sizes to the taller of the two.
                newsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                newsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                newsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                //ADDING TO STACKLAYOUT2 THE GRID
                newsGrid.Children.Add(nested, 0, 0);
                newsGrid.Children.Add(imageOne, 1, 0);

                //ADDING TO STACKLAYOUT1 THE GRID
                card.Children.Add(newsGrid);

                // The finished card becomes the View of the cell returned for the row.
                return new Renders.CustomCell
                {
                    View = card
                };
            });

            // HasUnevenRows lets each card take the height of its own content, which varies with
            // title length.
            var listView = new ListView
            {
                ItemTemplate = dataTemplate,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None, 
            };
            // Resolves against the page's BindingContext, so the list stays empty until
            // OnAppearing assigns the view model.
            listView.SetBinding(ListView.ItemsSourceProperty, "news");

            listView.BackgroundColor = Color.Transparent;

            // An async handler, so control returns to the UI at each await while the flag keeps
            // further taps out.
            listView.ItemTapped += async (sender, args) =>
            {
                if (_userTapped)
                    return;

                _userTapped = true;
                activity.IsRunning = true;
                activity.IsVisible = true;

                //IF PHONE IS DISCONNECTED
                if (!CrossConnectivity.Current.IsConnected)
                {
                    activity.IsRunning = true;
                    activity.IsVisible = true;

                    // The half-second pause keeps the indicator on screen before the offline modal
                    // is pushed.
                    await Task.Delay(500);

                    activity.IsRunning = false;
                    activity.IsVisible = false;

                    await Navigation.PushModalAsync(new NoNetworkConnection());
                }

                else //IF IS CONNECTED
                {
                    activity.IsRunning = true;
                    activity.IsVisible = true;

                    // The as cast yields null if the tapped item is not a NewsModel.
                    var newsItem = args.Item as NewsModel;
                    NewsModel selectedNew = new NewsModel();

                    // Fetches the item again by its NewID as a string and the stored student ID; a
                    // non-null result is what the reading page is bound to.
                    if ((selectedNew = await App.newsManager.GetSpecificNew(newsItem.NewID.ToString(), Helpers.Settings.StudentID)) != null)
                    {
                        ReadNew readPage = new ReadNew();
                        readPage.BindingContext = selectedNew;

                        // The 1.5 second pause keeps the indicator visible before the reading page
                        // is pushed.
                        await Task.Delay(1500);
                        await Navigation.PushAsync(readPage);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.lblInformation, "ERROR WHEN TRY TO GET THE NEWS ITEM", "OK");
                    }
                }

                // Runs after either branch so the next tap is accepted and the indicator is hidden
                // again.
                _userTapped = false;
                activity.IsRunning = false;
                activity.IsVisible = false;
            };

            // On tablets the list width is set to Constants.tabletWidth instead of filling the
            // screen.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                listView.WidthRequest = Constants.tabletWidth;
            }

            layoutMain = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4, 4),
                IsVisible = false,
                Children =
                {
                    listView
                }
            };

            Label lblTitle = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
            };
            // The title text comes from the view model's lblTitle property.
            lblTitle.SetBinding(Label.TextProperty, "lblTitle");

            var layoutTitle = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    lblTitle
                }
            };

            var background = new Image
            {
                Source = Constants.redBackground,
                Aspect = Aspect.AspectFill,
            };

            // Both children are placed at (0,0) and sized to the parent, so the title and list
            // added second are drawn over the background image.
            var boxView = new RelativeLayout();

            /////////////////////////// BACKGROUND IMAGE ////////////////////////
            boxView.Children.Add(background,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent =>
                    {
                        return parent.Width; //Width constraint  
                    }),
                    Constraint.RelativeToParent(parent =>
                    {
                        return parent.Height; //Height constraint  
                    }));

            /////////////////////////// BACKGROUND IMAGE ////////////////////////
            var mainLayout = new StackLayout
            {
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    layoutTitle, layoutMain
                }
            };

            boxView.Children.Add(mainLayout,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent =>
                    {
                        return parent.Width; //Width constraint  
                    }),
                    Constraint.RelativeToParent(parent =>
                    {
                        return parent.Height; //Height constraint  
                    }));

            var layout = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 00,0, 0),
                BackgroundColor = Color.Transparent
            };

            ///////////////////// DEFINIG ROWS AND COLUMNS
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ///////////////////// DEFINIG ROWS AND COLUMNS

            layout.Children.Add(boxView, 0, 0);
            // Sharing the single grid cell with boxView and being added after it places the
            // indicator over the page content.
            layout.Children.Add(activity, 0, 0);
            Content = layout;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // When the sound setting is on, any audio still playing is stopped as the page
            // appears.
            if (Helpers.Settings.SoundEnabled == true)
            {
                if ((DependencyService.Get<Helpers.IAudio>()).PlayerHasSound() == true)
                {
                    (DependencyService.Get<Helpers.IAudio>()).PlayerStop();
                }
            }

            // LOAD NEWS ITEMS TO LIST VIEW FROM MODEL
            var viewModel = new NewsSelectionViewModel();
            // A new view model is created and loaded each time the page appears, then bound so the
            // list and title pick it up.
            viewModel.LoadNews();
            BindingContext = viewModel;
            // LOAD NEWS ITEMS TO LIST VIEW FROM MODEL

            await Task.Delay(500);

            // After the fixed delay the indicator is hidden and the list is revealed, whatever
            // state the loading reached.
            activity.IsRunning = false;
            activity.IsVisible = false;
            layoutMain.IsVisible = true;
        }
    }
}
