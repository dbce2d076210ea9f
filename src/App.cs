/*
 * Builds the app's shared state at startup. It creates one instance of each manager and exposes it
 * through a static property so other code can reach it via App. It registers a green colour under
 * a key and a NavigationPage style, then applies the saved language and picks the first page from
 * the saved login flag. The managers, resources and locale are all set before that first page is
 * constructed. On sleep it stops audio playback when sound is enabled and the player reports
 * sound.
 */
using IxvoVel.Data;
using IxvoVel.Helpers;
using IxvoVel.Views;
using IxvoVel.Views.Master;
using Xamarin.Forms;

namespace IxvoVel
{
    public class App : Application
    {
        /// <summary>
        /// Settable from anywhere and not assigned in this class, so it stays null until other code
        /// sets it.
        /// </summary>
        public static INavigation Navigation { get; set; }

        /// <summary>
        /// The private setters mean only App assigns the managers, and each App construction
        /// replaces all of them with fresh instances.
        /// </summary>
        public static GameManager gameManager { get; private set; }

        public static LevelManager levelManager { get; private set;}

        public static LoginManager loginManager { get; private set; }

        public static QuestionManager questionManager { get; private set; }

        public static StudentManager studentManager { get; private set; }

        public static SurveyManager surveyManager { get; private set; }

        public static ActionManager actionManager { get; private set; }

        public static NewsManager newsManager { get; private set; }

        public static RegistrationManager registrationManager { get; private set; }

        public static SettingsManager settingsManager { get; private set; }

        public static ContactManager contactManager { get; private set; }

        public App()
        {
            gameManager = new GameManager();
            levelManager = new LevelManager();
            loginManager = new LoginManager();
            questionManager = new QuestionManager();
            studentManager = new StudentManager();
            surveyManager = new SurveyManager();
            actionManager = new ActionManager();
            newsManager = new NewsManager();
            registrationManager = new RegistrationManager();
            settingsManager = new SettingsManager();
            contactManager = new ContactManager();

            // Replacing the dictionary drops any resources added earlier, so it must run before
            // the Add calls below.
            Xamarin.Forms.Application.Current.Resources = new ResourceDictionary ();
            // Green shared colour with the key "CalsavikColor", looked up by that key.
            Xamarin.Forms.Application.Current.Resources.Add("CalsavikColor",Color.FromRgb(121,248,81));

            Style pageStyle = new Style (typeof(NavigationPage)) {
                Setters = {
                    new Setter {
                        Property = NavigationPage.BarTextColorProperty,
                        Value = Color.White
                    },
                    new Setter {
                        Property = NavigationPage.BarBackgroundColorProperty,
                        Value = Color.FromHex("#014493")
                    }
                }
            };
            // Added without a key, the style is implicit and applies to every NavigationPage,
            // giving white bar text on a dark blue bar.
            Xamarin.Forms.Application.Current.Resources.Add (pageStyle);

            // Translation mechanishm
            // https://stackoverflow.com/questions/20136662/change-application-locale-at-runtime-in-xamarin-forms
            CultureHelper.SetLocale(Settings.Language);

            // The root page of your application
            if (Settings.IsLogged == true) {
                // Wrapping Start in a NavigationPage gives it the styled bar, while Login below is
                // shown bare with no navigation bar.
                MainPage = new NavigationPage (new Views.Master.Start ());
            } else {
                MainPage = new Login ();
            }
        }

        protected override void OnStart ()
        {
            // Handle when your app starts
        }

        protected override void OnSleep ()
        {
            // Handle when your app sleeps
            if (Settings.SoundEnabled && DependencyService.Get<IAudio> ().PlayerHasSound ()) {
                // SoundEnabled is checked first, so the audio service is only queried when sound
                // is on.
                DependencyService.Get<IAudio> ().PlayerStop ();
            }
        }

        protected override void OnResume ()
        {
            // Handle when your app resumes
        }
    }
}
