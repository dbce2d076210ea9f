using System;
using IxvoVel.Models;
using IxvoVel.ViewModels;
using Xamarin.Forms;

namespace IxvoVel.Views.Master
{
    /// <summary>
    /// The main page after login: the side menu bound to MasterViewModel, and the Dashboard in a
    /// navigation page as the detail. A menu item opens its page as the new detail; Logout clears
    /// the stored login and shows Login.
    /// </summary>
    public partial class MainPage : MasterDetailPage
    {
        public MainPage() : this(new Dashboard())
        {
        }

        protected MainPage(Page detail)
        {
            InitializeComponent();

            var menuTemplate = new DataTemplate(() =>
            {
                var icon = new Image { WidthRequest = 30, HeightRequest = 30 };
                icon.SetBinding(Image.SourceProperty, "IconSource");
                var title = new Label { FontSize = 18, VerticalOptions = LayoutOptions.Center };
                title.SetBinding(Label.TextProperty, "Title");
                return new ViewCell { View = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 10, Children = { icon, title } } };
            });

            var menu = new ListView { ItemTemplate = menuTemplate, SeparatorVisibility = SeparatorVisibility.None };
            menu.SetBinding(ListView.ItemsSourceProperty, "masterPageItems");
            menu.ItemTapped += (sender, e) =>
            {
                var item = e.Item as MasterPageItem;
                ((ListView)sender).SelectedItem = null;
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                IsPresented = false;
            };

            var btnLogout = new Button { TextColor = Color.White, BackgroundColor = Color.FromHex("#DF1C24") };
            btnLogout.SetBinding(Button.TextProperty, "lblLogout");
            btnLogout.Clicked += OnButtonLogoutClicked;

            // The menu page needs its title before it becomes Master, so it is bound first.
            var menuPage = new ContentPage
            {
                BindingContext = new MasterViewModel(),
                Content = new StackLayout { Padding = new Thickness(0, 20, 0, 10), Children = { menu, btnLogout } }
            };
            menuPage.SetBinding(TitleProperty, "Title");

            Master = menuPage;
            Detail = new NavigationPage(detail);
        }

        void OnButtonLogoutClicked(object sender, EventArgs e)
        {
            if (new StudentLoginViewModel().Logout())
            {
                Application.Current.MainPage = new Login();
            }
        }
    }
}
