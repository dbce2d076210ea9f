/*
 * Builds a contact form in code: a prompt label, a multi-line editor and send and cancel buttons
 * inside a scroll view, with an activity indicator laid over them in the same grid cell. Sending
 * reads the editor text and rejects null or empty input with an alert. Otherwise it posts a
 * ContactModel holding the stored student ID and the message through App.contactManager, and it
 * closes the modal page only when the reply is the exact string "Success". Both button handlers
 * share the _userTapped flag and the indicator, so while either handler is awaiting, taps on
 * either button return at once.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.Views.Master
{
    public partial class Contact : ContentPage
    {
        /// <summary>
        /// Re-entry guard shared by both button handlers: each handler sets it before its first
        /// await and clears it at its end, so taps that arrive while a handler is still awaiting
        /// are ignored.
        /// </summary>
        bool _userTapped;
        /// <summary>
        /// Created hidden here and placed in the same grid cell as the form, so when a handler
        /// shows it, it sits centered over the content.
        /// </summary>
        ActivityIndicator activity;

        /// <summary>
        /// Holds the editor text captured by the save handler, which reads it again only after its
        /// delay, so it lives as a field rather than a local.
        /// </summary>
        string strMessage = string.Empty;
        Editor txtMessage;

        public Contact()
        {
            InitializeComponent();

            Title = Resx.AppResources.lblContactTitle;

            #region Activity indicator
            activity = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = Color.White
            };
            #endregion

            // Outer form column: the editor block and then the button row are appended to its
            // children below the label, and that order sets their order on screen.
            StackLayout layout = new StackLayout
            {
                Padding = 12,
                Margin = new Thickness(0, 12, 0, 12),
                Children =
                {                    
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 16,
                        Text = Resx.AppResources.lblTypeMessage,
                        HorizontalOptions = LayoutOptions.Center,
                        TextColor = Color.White,
                    }
                }
            };

            StackLayout listMessage = new StackLayout
            {
                Padding = new Thickness(5, 10)
            };

            //Editor para el mensaje que va a ser enviado a la institucion
            txtMessage = new Editor
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                Keyboard = Keyboard.Default,
                WidthRequest = 400,
                HeightRequest = 180
            };

            //Se agrega al stack layout para mantener la separacion
            listMessage.Children.Add(txtMessage);
            layout.Children.Add(listMessage);
            #region Buttons

            Button btnSave = new Button
            {
                Text = Resx.AppResources.lblSendContact,
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200,
                HeightRequest = 50,                
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#034177"),
                BackgroundColor = Color.FromHex("E6E8E7")
            };

            btnSave.Clicked += OnButtonSaveClicked;

            Button btnCancel = new Button
            {
                Text = Resx.AppResources.lblCancelButton,
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                BorderWidth = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200,
                HeightRequest = 50,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("#034177"),
                BackgroundColor = Color.FromHex("E6E8E7")
            };

            btnCancel.Clicked += OnButtonCancelClicked;

            #endregion

            // Two equal star columns split the single row, and the initializer entries are view,
            // column, row, so save sits on the left and cancel on the right.
            Grid gridActions = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children =
                {
                    { btnSave, 0, 0 },
                    { btnCancel, 1, 0 }
                },
                RowSpacing = 10
            };

            StackLayout layoutButton = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    gridActions
                }
            };

            layout.Children.Add(layoutButton);

            StackLayout specialStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children =
                {
                    layout
                }
            };
            
            // Neither child sets a row or column, so both land in the one cell, and the indicator,
            // added second, draws above the form.
            Grid contentStore = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.Transparent,

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },

                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children =
                {
                    specialStack,
                    activity
                }
            };

            ScrollView _scrollView = new ScrollView
            {
                Content = contentStore
            };

            Content = _scrollView;
            // Colors the scroll view that was just assigned, which shows behind the transparent
            // grid as the page background.
            Content.BackgroundColor = Color.FromHex("#DF1C24");

            
        }

        /// <summary>
        /// Metodo que guarda el mensaje y lo manda a la institucion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnButtonSaveClicked(object sender, EventArgs e)
        {
            #region Get values
            // Read before the re-entry guard, so a repeated tap during a pending send still
            // refreshes this field; the pending handler reads the field after its delay and so
            // sends the latest editor text.
            strMessage = txtMessage.Text;
            #endregion
            if (_userTapped)
            {
                return;
            }

            // Set before the first await, and both handlers run on the UI thread, so no second
            // handler can get past the check until this one finishes.
            _userTapped = true;

            #region Activity indicator
            activity.IsRunning = true;
            activity.IsVisible = true;
            #endregion
            // Keeps the indicator showing for at least one second before validation or the request
            // starts.
            await Task.Delay(1000);

            //Se valida si el mensaje es nulo o vacio
            if (string.IsNullOrEmpty(strMessage))
            {
                // Editor.Text is null until the user types, so IsNullOrEmpty covers both an
                // untouched and a cleared editor; whitespace-only text passes and is sent.
                await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblTypeYourMessage, "OK");
            }
            else
            {
                ContactModel surveyMsg = new ContactModel();
                // Settings.StudentID must hold integer text, because int.Parse accepts no other
                // form.
                surveyMsg.StudentID = int.Parse(Settings.StudentID);
                surveyMsg.Message = strMessage;

                string response = await App.contactManager.PostStudentContact(surveyMsg);

                // Only the exact, case-sensitive "Success" counts; any other reply shows the error
                // alert and leaves the page open with the typed text kept for another try.
                if (response == "Success")
                {
                    await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblSuccessMsg, "OK");
                    // Closes the page as a modal, so it must have been shown with PushModalAsync.
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO SEND THE CONTACT FORM", "OK");
                }
            }

            // Reached on every path, including after the page has been popped, and re-enables both
            // buttons.
            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }

        /// <summary>
        /// Metodo que cancela y regresa a la vista anterior
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnButtonCancelClicked(object sender, EventArgs e)
        {
            if (_userTapped)
            {
                return;
            }

            // Shares the flag with the save handler, so cancel is ignored while a send is in
            // progress, and the reverse.
            _userTapped = true;

            #region Activity indicator
            activity.IsRunning = true;
            activity.IsVisible = true;
            #endregion
            // A half-second wait keeps the indicator visible briefly before the modal page closes.
            await Task.Delay(500);

            await Navigation.PopModalAsync();

            activity.IsRunning = false;
            activity.IsVisible = false;
            _userTapped = false;
        }
    }
}
