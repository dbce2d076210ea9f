/*
 * Shows one news item whose NewsModel arrives through BindingContext. Each time the page appears
 * it rebuilds the whole view: a framed title and description over a full-size background image, a
 * return button, and an activity indicator in the same grid cell. Once the view is in place, an
 * item whose status is Sent is reported through App.newsManager.PutNewStatus, and only a "Fail"
 * reply raises an alert. The return button uses the _userTapped flag to ignore taps while it
 * waits, then pops the page off the navigation stack.
 */
using IxvoVel.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxvoVel.Views.News
{
    /// <summary>
    /// Clase para mostrar las noticias de un usuario
    /// </summary>
    public partial class ReadNew : ContentPage
    {
        /// <summary>
        /// Re-entry guard for the return handler: set before its first await and cleared at its
        /// end.
        /// </summary>
        bool _userTapped;
        /// <summary>
        /// Built hidden in the constructor but placed on screen only when OnAppearing adds it to
        /// the grid cell shared with the content.
        /// </summary>
        ActivityIndicator activity;

        public ReadNew()
        {
            InitializeComponent();

            Title = Resx.AppResources.lblReadNewTitle;

            activity = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White
            };
        }

        /// <summary>
        /// Replaced from the binding context on every appearance, so this initial empty instance is
        /// overwritten before any field is read.
        /// </summary>
        NewsModel item = new NewsModel();
        /// <summary>
        /// Runs on every appearance, so coming back to this page rebuilds the whole view and
        /// repeats the status check.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The cast requires the caller to set a NewsModel as BindingContext before the page
            // appears; any other type throws InvalidCastException here.
            item = (NewsModel)BindingContext;

            #region "TITULO DE LA NOTICIA"

            Label title = new Label
            {
                Text = item.NewTitle,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };

            ContentView cv1 = new ContentView
            {
                Content = title,
                Padding = 4,
                HorizontalOptions = LayoutOptions.Center
            };

            #endregion

            #region "DESCRIPCION DE LA NOTICIA"

            Label desc = new Label
            {
                Text = item.NewDescription,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 14
            };

            ContentView cv2 = new ContentView
            {
                Content = desc,
                Padding = 4,
                HorizontalOptions = LayoutOptions.Center
            };

            #endregion

            #region "CONTENEDOR DE LA NOTICIA"
            Grid contentNew = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 8,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };

            // Only one row is defined, sized to its content for the title; the description is
            // placed in row 1 below, which the grid adds on its own.
            contentNew.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });

            contentNew.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            contentNew.Children.Add(cv1, 0, 0);
            contentNew.Children.Add(cv2, 0, 1);

            Frame frNews = new Frame
            {
                Padding = 6,
                Margin = new Thickness(4, 3, 4, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Content = contentNew,
                BackgroundColor = Color.FromHex("#A1A2A2")
            };

            // Only tablets get a fixed frame width from Constants.tabletWidth; other devices keep
            // FillAndExpand across the layout.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                frNews.WidthRequest = Constants.tabletWidth;
            }
            #endregion

            #region "BTN RETURN"

            Button btnReturn = new Button
            {
                Text = Resx.AppResources.lblReturn,
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#1170AC"),
                WidthRequest = 100,
                FontSize = 13
            };

            btnReturn.Clicked += OnButtonReturnClicked;

            StackLayout bntReturnContent = new StackLayout
            {
                Children =
                {
                    btnReturn
                }
            };

            #endregion

            #region "MAIN CONTENT"

            var bg = new Image
            {
                Source = Constants.redBackground,
                Aspect = Aspect.AspectFill
            };

            RelativeLayout rl = new RelativeLayout();

            // Pins the background image at the origin and stretches it to the layout's full size;
            // AspectFill crops the image rather than distorting it.
            rl.Children.Add(bg,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }),
                heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }));

            StackLayout layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children = {
                    frNews,
                    bntReturnContent
                }
            };

            ScrollView _scrollView = new ScrollView
            {
                Content = layout
            };

            // Added after the image with the same full-size constraints, so the scrolling content
            // draws on top of the background.
            rl.Children.Add(
                        _scrollView,
                        xConstraint: Constraint.Constant(0),
                        yConstraint: Constraint.Constant(0),
                        widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }),
                        heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }));

            #endregion

            #region "CONTENIDO GENERAL DE LA PAGINA"

            Grid webClassContent = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            webClassContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            webClassContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            webClassContent.Children.Add(rl, 0, 0);

            // Shares the cell with rl and is added after it, so the indicator overlays the content
            // when the return handler shows it.
            webClassContent.Children.Add(activity, 0, 0);

            // Assigned before the status request, so the news is already visible while that
            // request runs.
            Content = webClassContent;
            #endregion

            #region "UPDATE NEW STATUS"
            
            // Only items still marked Sent are reported; items with any other status skip the
            // request.
            if(item.Status == NewsModel.NewStatus.Sent)
            {
                string response = await App.newsManager.PutNewStatus(item);

                // Only the literal "Fail" raises an alert; any other reply is treated as done.
                if(response == "Fail")
                {
                    await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO UPDATE NEW STATUS", "OK");
                }
            }
            #endregion
        }

        private async void OnButtonReturnClicked(object sender, EventArgs args)
        {
            if (_userTapped)
            {
                return;
            }

            _userTapped = true;

            #region "Activity indicator"
            activity.IsRunning = true;
            activity.IsVisible = true;
            #endregion
            // A one-second wait keeps the indicator visible before the page leaves.
            await Task.Delay(1000);

            // A plain navigation pop, so the page must have been pushed with PushAsync rather than
            // shown as a modal.
            await Navigation.PopAsync();

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }
    }
}
