/*
 * Builds the prize screen in code each time the page appears, reading title, image name and
 * description from the page's binding context, which must be a PrizeModel set before the page is
 * shown. The title, image and description sit in a scrollable column. A full-size red background
 * image is layered beneath that column in a RelativeLayout, and the layout fills a single-cell
 * grid that becomes the page content.
 */
using IxvoVel.Models;
using Xamarin.Forms;

namespace IxvoVel.Views.Game
{
    public partial class PrizePage : ContentPage
    {
        public PrizePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All views are created here, not in the constructor, so the page is rebuilt from whatever
        /// binding context is current each time it appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            PrizeModel prize = new PrizeModel();
            // A binding context that is not a PrizeModel makes this cast throw.
            prize = (PrizeModel)this.BindingContext;
            // Black at 30% opacity gives the description a translucent dark panel over the
            // background.
            Color frame = new Color(0, 0, 0,0.3);

            Label prizeTitle = new Label
            {
                Text = prize.PrizeTitle,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center
            };
                Image prizeImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = Constants.BaseUri + "Images/" + prize.PrizeImage,
                    HeightRequest = 320
                };

                Label prizeDescription = new Label
                {
                    Text = prize.PrizeDescription,      
       
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    TextColor = Color.White
                };
                StackLayout bodyStack = new StackLayout
                {
                    Padding = 6,
                    BackgroundColor = frame,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    
                    Children =
                    {
                        prizeDescription
                    }
                };
                // With no description, the panel is hidden so that an empty translucent strip does
                // not appear under the image.
                if (prize.PrizeDescription == null || prize.PrizeDescription == string.Empty)
                {
                    bodyStack.IsVisible = false;
                }

                StackLayout innerStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = 2,
                    Children =
                    {
                        prizeTitle,
                        prizeImage,
                        bodyStack
                    }
                };
                // On tablets the column is held to a fixed width; with Center options it stays in
                // the middle instead of stretching across the screen.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    innerStack.WidthRequest = Constants.tabletWidth;
                }

            ScrollView outterStack = new ScrollView
            {
                Content = innerStack
            };
            Image background = new Image
            {
                Source = Constants.redBackground,
                Aspect = Aspect.AspectFill
            };

            RelativeLayout layout = new RelativeLayout();
        
            // The background is added first so it is drawn beneath later children; its constraints
            // size it to the layout's full width and height.
            layout.Children.Add(background,
                                 Constraint.Constant(0), Constraint.Constant(0),
                                 Constraint.RelativeToParent((parent) => parent.Width),
                                 Constraint.RelativeToParent((parent) => parent.Height));

            StackLayout layout2 = new StackLayout();
            layout2.Spacing = 10;

            layout2.VerticalOptions = LayoutOptions.FillAndExpand;
            layout2.HorizontalOptions = LayoutOptions.FillAndExpand;

            layout2.Children.Add(outterStack);
            // The content column gets the same full-size constraints, so it covers the background
            // exactly.
            layout.Children.Add(layout2,
                                  Constraint.Constant(0), Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => parent.Width),
                                  Constraint.RelativeToParent((parent) => parent.Height));
          
            // The single star row and column make one cell that takes all available space.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };

            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });


            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });




            grid.Children.Add(layout,0,0);

            // Assigning Content here replaces any content set by InitializeComponent.
            Content = grid;
        }
    }
}
