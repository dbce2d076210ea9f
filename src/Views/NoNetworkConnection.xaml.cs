/*
 * Shows a full-screen notice that the device is offline, with a button that closes the page only
 * once connectivity is back. The page is built in code after InitializeComponent and is expected
 * to sit on the modal stack, because dismissal uses PopModalAsync.
 */
using System;
using Xamarin.Forms;

using IxvoVel.Resx;
using Plugin.Connectivity;

namespace IxvoVel.Views
{
	public partial class NoNetworkConnection : ContentPage
	{
		public NoNetworkConnection()
		{
			InitializeComponent ();
			Label label = new Label {Text = AppResources.lblNoInternet, 
				WidthRequest = 300, 
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White, FontSize = 18};
			Button tryAgain = new Button { Text = AppResources.btnTryAgain, Margin = new Thickness (0,15,0,0), WidthRequest = 180, HeightRequest = 80 };
			tryAgain.Clicked += OnButtonTryAgainClicked;

			StackLayout stackLayout = new StackLayout {Spacing = 10, Margin = new Thickness(10,40,10,10), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Center,  Children = { label, tryAgain } };
			ScrollView scroll = new ScrollView {Content = stackLayout };

			this.Content = scroll;
			this.Content.BackgroundColor = Color.FromHex ("#E1031A");
		}

		async void OnButtonTryAgainClicked(Object sender, EventArgs e)
		{
			// Connectivity is checked again at tap time; while still offline the page stays open
			// and the alert repeats the offline message.
			if (!CrossConnectivity.Current.IsConnected) {
				await DisplayAlert (AppResources.lblInformation, AppResources.lblNoInternet, "OK");
			} else {
				await Navigation.PopModalAsync ();
			}
		}
	}
}
