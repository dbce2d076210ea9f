/*
 * Drives the student's profile page, which shows localized button and label texts, the profile
 * values and the state of the game-sounds switch. The constructor sets every text from the
 * resources and reads the sound setting. LoadProfile is called afterwards: it fetches the profile
 * of the student whose StudentID is stored in settings and copies its fields into display
 * properties. Each property setter raises a change notification only when the new value differs
 * from the stored one.
 */
using System;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class ProfileViewModel: PageViewModel
    {
        /// <summary>
        /// The btn properties hold the button captions for changing the password, user name, hero
        /// and hair colour; only their texts are set here.
        /// </summary>
        string _btnPassword;
        public string btnPassword
        {
            get { return _btnPassword; }
            set
            {
                if (_btnPassword != value)
                {
                    _btnPassword = value;
                    OnPropertyChanged("btnPassword");
                }
            }
        }

        string _btnUserName;
        public string btnUserName
        {
            get { return _btnUserName; }
            set
            {
                if (_btnUserName != value)
                {
                    _btnUserName = value;
                    OnPropertyChanged("btnUserName");
                }
            }
        }

        string _btnChangeHero;
        public string btnChangeHero
        {
            get { return _btnChangeHero; }
            set
            {
                if (_btnChangeHero != value)
                {
                    _btnChangeHero = value;
                    OnPropertyChanged("btnChangeHero");
                }
            }
        }

        string _btnChangeHairColor;
        public string btnChangeHairColor
        {
            get { return _btnChangeHairColor; }
            set
            {
                if (_btnChangeHairColor != value)
                {
                    _btnChangeHairColor = value;
                    OnPropertyChanged("btnChangeHairColor");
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

        /// <summary>
        /// Holds the full profile returned by the student manager. The display strings below are
        /// copied from it once in LoadProfile and are not updated if this property is set again
        /// elsewhere.
        /// </summary>
        IxvoVel.Models.StudentProfileModel _profile;
        public IxvoVel.Models.StudentProfileModel profile
        {
            get { return _profile; }
            set
            {
                if (_profile != value)
                {
                    _profile = value;
                    OnPropertyChanged("profile");
                }
            }
        }

        /// <summary>
        /// Display text that joins the first name and the surname, filled by LoadProfile.
        /// </summary>
        string _nameSurname;
        public string nameSurname
        {
            get { return _nameSurname; }
            set
            {
                if (_nameSurname != value)
                {
                    _nameSurname = value;
                    OnPropertyChanged("nameSurname");
                }
            }
        }

        /// <summary>
        /// The lbl properties hold the resource captions shown next to the matching profile values,
        /// such as group and pinNumber.
        /// </summary>
        string _lblNameSurname;
        public string lblNameSurname
        {
            get { return _lblNameSurname; }
            set
            {
                if (_lblNameSurname != value)
                {
                    _lblNameSurname = value;
                    OnPropertyChanged("lblNameSurname");
                }
            }
        }

        string _lblGroup;
        public string lblGroup
        {
            get { return _lblGroup; }
            set
            {
                if (_lblGroup != value)
                {
                    _lblGroup = value;
                    OnPropertyChanged("lblGroup");
                }
            }
        }

        string _lblSubGroup;
        public string lblSubGroup
        {
            get { return _lblSubGroup; }
            set
            {
                if (_lblSubGroup != value)
                {
                    _lblSubGroup = value;
                    OnPropertyChanged("lblSubGroup");
                }
            }
        }

        string _lblPinNumber;
        public string lblPinNumber
        {
            get { return _lblPinNumber; }
            set
            {
                if (_lblPinNumber != value)
                {
                    _lblPinNumber = value;
                    OnPropertyChanged("lblPinNumber");
                }
            }
        }

        string _lblUserName;
        public string lblUserName
        {
            get { return _lblUserName; }
            set
            {
                if (_lblUserName != value)
                {
                    _lblUserName = value;
                    OnPropertyChanged("lblUserName");
                }
            }
        }

        /// <summary>
        /// The group, subGroup, pinNumber and userName values come from the loaded profile and stay
        /// null until LoadProfile finishes.
        /// </summary>
        string _group;
        public string group
        {
            get { return _group; }
            set
            {
                if (_group != value)
                {
                    _group = value;
                    OnPropertyChanged("group");
                }
            }
        }

        string _subGroup;
        public string subGroup
        {
            get { return _subGroup; }
            set
            {
                if (_subGroup != value)
                {
                    _subGroup = value;
                    OnPropertyChanged("subGroup");
                }
            }
        }

        string _pinNumber;
        public string pinNumber
        {
            get { return _pinNumber; }
            set
            {
                if (_pinNumber != value)
                {
                    _pinNumber = value;
                    OnPropertyChanged("pinNumber");
                }
            }
        }

        string _userName;
        public string userName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged("userName");
                }
            }
        }

        /// <summary>
        /// Awaits the profile for the stored StudentID, publishes it through the profile property
        /// and then copies its fields into the display strings. Because the method is async void,
        /// callers cannot await it. The display properties may therefore still be empty right after
        /// the call returns; they are filled through change notifications once the fetch completes.
        /// </summary>
        public async void LoadProfile()
        {
            profile = await App.studentManager.GetProfileData(IxvoVel.Helpers.Settings.StudentID);

            // Joins the name and surname with one space, so Name "A" and Surname "B" give "A B".
            nameSurname = profile.Name + " " + profile.Surname;
            group = profile.GroupName;
            subGroup = profile.SubGroupsName;
            pinNumber = profile.PinNumber;
            // The user name is shown with a leading "#", so Username "star" becomes "#star".
            userName = "#" + profile.Username;
        }

        string _lblGameSounds;
        public string lblGameSounds
        {
            get { return _lblGameSounds; }
            set
            {
                if (_lblGameSounds != value)
                {
                    _lblGameSounds = value;
                    OnPropertyChanged("lblGameSounds");
                }
            }
        }

        /// <summary>
        /// State of the game-sounds switch. It is read from Settings.SoundEnabled only in the
        /// constructor, and this class does not write changes back to the setting.
        /// </summary>
        bool _isToggled;
        public bool isToggled
        {
            get { return _isToggled; }
            set
            {
                if (_isToggled != value)
                {
                    _isToggled = value;
                    OnPropertyChanged("isToggled");
                }
            }
        }

        /// <summary>
        /// Fills every caption once from the resources; the profile values are left for
        /// LoadProfile.
        /// </summary>
        public ProfileViewModel()
        {
            Title = Resx.AppResources.lblProfile;
            btnPassword = Resx.AppResources.btnChangePassword;
            btnUserName = Resx.AppResources.btnChangeUsername;
            btnChangeHero = Resx.AppResources.btnChangeHero;
            btnChangeHairColor = Resx.AppResources.btnChangeHairColor;
            selectLanguage = Resx.AppResources.lblSelectLanguage;
            lblNameSurname = Resx.AppResources.lblNameSurname;
            lblGroup = Resx.AppResources.lblGroup;
            lblSubGroup = Resx.AppResources.lblSubGroup;
            lblPinNumber = Resx.AppResources.lblPinNumber;
            lblUserName = Resx.AppResources.lblUserName;
            lblGameSounds = Resx.AppResources.lblGameSounds;

            // The switch starts from the saved sound preference, so the page opens showing the
            // current setting.
            isToggled = Helpers.Settings.SoundEnabled;
        }
    }
}
