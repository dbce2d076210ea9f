/*
 * Keeps the app's preferences and the signed-in student's data in the platform settings store
 * provided by Plugin.Settings. Every property goes through AppSettings: the getter calls
 * GetValueOrDefault with the property's key and default, and the setter calls AddOrUpdateValue, so
 * values outlive the app session and any code can read them statically. BaseManager.AuthData reads
 * PinNumber and Password to build the Basic authorization header, so both must be stored before
 * calls that need authentication. Nothing is cached in this class; each read goes to the store.
 */
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace IxvoVel.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Resolved on each access rather than held in a field, so every property reads and writes
        /// the store directly.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// The key strings identify stored entries. Renaming one makes values saved under the old
        /// key unreachable, and the getter then returns the default instead.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private const string UserNameKey = "username_key";
        private static readonly string UserNameDefault = string.Empty;

        private const string HeroImageKey = "heroimage_key";
        /// <summary>
        /// HeroImage is stored as text with default "0", while StudentModel.HeroImage is an int, so
        /// values must be converted when copied between them.
        /// </summary>
        private static readonly string HeroImageDefault = "0";

        private const string HairColorKey = "haircolor_key";
        private static readonly string HairColorDefault = string.Empty;

        /// <summary>
        /// While PinNumber or Password still holds this empty default, AuthData attaches no
        /// authorization header.
        /// </summary>
        private const string PinNumberKey = "pinnumber_key";
        private static readonly string PinNumberDefault = string.Empty;

        private const string PasswordKey = "password_key";
        private static readonly string PasswordDefault = string.Empty;

        private const string StudentIDKey = "studentid_key";
        private static readonly string StudentIDDefault = string.Empty;
        private const string NameKey = "name_key";
        private static readonly string NameDefault = string.Empty;

        private const string SurnameKey = "surname_key";
        private static readonly string SurnameDefault = string.Empty;

        private const string IsLoggedKey = "islogged_key";
        /// <summary>
        /// The bool entries are read with GetValueOrDefault&lt;bool&gt;, so each key is written
        /// only through its bool property.
        /// </summary>
        private static readonly bool IsLoggedDefault = false;

        private const string LanguageKey = "language_key";
        /// <summary>
        /// "el" is one of the two keys in CultureHelper.Languages and matches that class's fallback
        /// culture.
        /// </summary>
        private static readonly string LanguageDefault = "el";

        private const string SoundEnabledKey = "soundEnabled_key";
        private static readonly bool SoundEnabledDefault = true;

        private const string IsRegisteredKey = "isRegistered_key";
        private static readonly bool IsRegisteredDefault = false;

        /// <summary>
        /// The key contains a space before "_key". Stored values live under that exact string, so
        /// changing it loses them.
        /// </summary>
        private const string ShowTermsKey = "showTerms _key";
        private static readonly bool ShowTermsDefault = true;

        private const string TempPasswordKey = "tempPassword_key";
        /// <summary>
        /// TempPassword defaults to true, as do SoundEnabled and ShowTerms; IsLogged and
        /// IsRegistered default to false.
        /// </summary>
        private static readonly bool TempPasswordDefault = true;
        
        #endregion




        /// <summary>
        /// Generic string slot under settings_key, empty until written.
        /// </summary>
        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
            }
        }

        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(UserNameKey, UserNameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(UserNameKey, value);
            }
        }

        public static string HeroImage
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(HeroImageKey, HeroImageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(HeroImageKey, value);
            }
        }

        public static string HairColor
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(HairColorKey, HairColorDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(HairColorKey, value);
            }
        }

        /// <summary>
        /// AuthData reads this together with Password, and both must be non-empty for authenticated
        /// requests.
        /// </summary>
        public static string PinNumber
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(PinNumberKey, PinNumberDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(PinNumberKey, value);
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(PasswordKey, PasswordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(PasswordKey, value);
            }
        }

        public static string StudentID
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(StudentIDKey, StudentIDDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(StudentIDKey, value);
            }
        }

        public static string Name
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(NameKey, NameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(NameKey, value);
            }
        }

        public static string Surname
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(SurnameKey, SurnameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SurnameKey, value);
            }
        }

        /// <summary>
        /// False on a fresh install, because no value exists yet under islogged_key.
        /// </summary>
        public static bool IsLogged
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(IsLoggedKey, IsLoggedDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(IsLoggedKey, value);
            }
        }

        /// <summary>
        /// Any string is accepted, but only "el" and "en" are keys of CultureHelper.Languages,
        /// whose SetLocale indexes that dictionary directly.
        /// </summary>
        public static string Language
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(LanguageKey, LanguageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(LanguageKey, value);
            }
        }

        public static bool SoundEnabled
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(SoundEnabledKey, SoundEnabledDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(SoundEnabledKey, value);
            }
        }

        public static bool IsRegistered
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(IsRegisteredKey, IsRegisteredDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(IsRegisteredKey, value);
            }
        }

        public static bool ShowTerms
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(ShowTermsKey, ShowTermsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(ShowTermsKey, value);
            }
        }

        /// <summary>
        /// Typed bool, the same as StudentModel.TempPassword, so a server value can be copied
        /// without conversion.
        /// </summary>
        public static bool TempPassword
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(TempPasswordKey, TempPasswordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(TempPasswordKey, value);
            }
        }

        
        
        

    }
}
