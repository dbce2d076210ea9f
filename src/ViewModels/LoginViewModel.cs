/*
 * Holds the localized texts for the login screen and decides whether the registration option is
 * shown. The constructor fills every text property from the resource strings once, and each setter
 * raises a change notification only when the value actually changes. LoadRegistration is a
 * separate step that must be awaited after construction: it reads the registration settings and
 * sets registrationVisible, which stays false until then.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class LoginViewModel : PageViewModel
    {
        string _pinNumberTitle;
        public string pinNumberTitle
        {
            get { return _pinNumberTitle; }
            set
            {
                if (_pinNumberTitle != value)
                {
                    _pinNumberTitle = value;
                    OnPropertyChanged("pinNumberTitle");
                }
            }
        }

        string _registration;
        public string registration
        {
            get { return _registration; }
            set
            {
                if (_registration != value)
                {
                    _registration = value;
                    OnPropertyChanged("registration");
                }
            }
        }

        /// <summary>
        /// Starts false, so the registration option stays hidden until LoadRegistration has run and
        /// found every condition met.
        /// </summary>
        bool _registrationVisible;
        public bool registrationVisible
        {
            get { return _registrationVisible; }
            set
            {
                if (_registrationVisible != value)
                {
                    _registrationVisible = value;
                    OnPropertyChanged("registrationVisible");
                }
            }
        }

        string _pinNumberEntry;
        public string pinNumberEntry
        {
            get { return _pinNumberEntry; }
            set
            {
                if (_pinNumberEntry != value)
                {
                    _pinNumberEntry = value;
                    OnPropertyChanged("pinNumberEntry");
                }
            }
        }

        string _passwordTitle;
        public string passwordTitle
        {
            get { return _passwordTitle; }
            set
            {
                if (_passwordTitle != value)
                {
                    _passwordTitle = value;
                    OnPropertyChanged("passwordTitle");
                }
            }
        }

        string _passwordEntry;
        public string passwordEntry
        {
            get { return _passwordEntry; }
            set
            {
                if (_passwordEntry != value)
                {
                    _passwordEntry = value;
                    OnPropertyChanged("passwordEntry");
                }
            }
        }

        string _selectLanguage;
        public string selectLanguage
        {
            get { return _selectLanguage; }
            set
            {
                if (_selectLanguage != value)
                {
                    _selectLanguage = value;
                    OnPropertyChanged("selectLanguage");
                }
            }
        }

        string _btnConnect;
        public string btnConnect
        {
            get { return _btnConnect; }
            set
            {
                if (_btnConnect != value)
                {
                    _btnConnect = value;
                    OnPropertyChanged("btnConnect");
                }
            }
        }

        /// <summary>
        /// Sets registrationVisible to true only when four things hold: the setting labelled
        /// "registration" is enabled, the setting labelled "version" is enabled, that version
        /// setting's Description equals the app's version code as text, and the device runs iOS.
        /// For example, Description "12" with AppVersionCode 12 compares "12" to "12" and shows the
        /// option on iOS, while the same values on Android hide it.
        /// </summary>
        public async Task LoadRegistration()
        {
            var list = await App.settingsManager.GetRegistrationSettings();

            if (list.Any())
            {
                // The nesting means the version checks are only reached when registration is
                // enabled; any condition that fails drops out to the false assignment below.
                if (list.Where(s => s.Label == "registration").FirstOrDefault().IsEnabled)
                {
                    if (list.Where(s => s.Label == "version").FirstOrDefault().IsEnabled)
                    {
                        // The version code is turned into text with ToString so it can be compared
                        // exactly with the Description string.
                        if (list.Where(s => s.Label == "version").FirstOrDefault().Description == Xamarin.Forms.DependencyService.Get<Helpers.IInfoService>().AppVersionCode.ToString()
                            && Device.OS == TargetPlatform.iOS)
                        {
                            registrationVisible = true;
                            // Returning here skips the false assignment below, which otherwise
                            // runs for every failed condition.
                            return;
                        }
                    }
                }

                registrationVisible = false;
            }
            else
            {
                // An empty settings list hides registration without looking up any label.
                registrationVisible = false;
            }
        }

        /// <summary>
        /// The texts are copied from the resources when the view model is created, so a later
        /// language change only shows up in a view model built afterwards.
        /// </summary>
        public LoginViewModel()
        {
            pinNumberTitle = Resx.AppResources.lblPinNumber;
            pinNumberEntry = Resx.AppResources.lblEnterPinNumber;

            passwordTitle = Resx.AppResources.lblPassword;
            passwordEntry = Resx.AppResources.lblEnterPassword;
            
            btnConnect = Resx.AppResources.lblConnect;

            selectLanguage = Resx.AppResources.lblSelectLanguage;

            registration = Resx.AppResources.lblRegistration;
        }
    }
}
