/*
 * Restores or clears the student's session stored in the app settings. IsLoggedAndValid logs in
 * again with the saved PIN and password; after a successful login, FillStudentData refreshes the
 * stored student fields. Logout resets those fields and the login flags.
 */
using IxvoVel.Models;
using IxvoVel.Resx;
using IxvoVel.Views;
using IxvoVel.Views.User;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxvoVel.ViewModels
{
    public class StudentLoginViewModel
    {
        public async Task<bool> IsLoggedAndValid()
        {
            bool isReady = false;

            // The server is skipped only when both the PIN and the password are empty; if just one
            // of them is set, a login is still attempted.
            if (string.IsNullOrEmpty(Helpers.Settings.PinNumber) && string.IsNullOrEmpty(Helpers.Settings.Password))
            {
                isReady = false;
            }
            else
            {
                StudentLoginModel loginModel = new StudentLoginModel();
                // The saved PIN is sent upper-cased, so "ab12" is sent as "AB12".
                loginModel.PinNumber = Helpers.Settings.PinNumber.ToUpper();
                loginModel.Password = Helpers.Settings.Password;

                string result = await App.loginManager.StudentLogin(loginModel);

                // Only the exact text "Success" counts as a valid login. Any other result returns
                // false and leaves the settings untouched.
                if(result == "Success")
                {
                    await FillStudentData(loginModel);
                    isReady = true;
                }
                else
                {
                    isReady = false;
                }
            }

            return isReady;
        }

        /// <summary>
        /// Overwrites the stored settings with the first record returned for the login, including
        /// the StudentID that the other view models use to load their data. Exceptions are caught
        /// and ignored, so the caller still returns true even if this stops partway.
        /// </summary>
        async Task FillStudentData(StudentLoginModel model)
        {
            try
            {
                var temp = await App.loginManager.GetStudentData(model);
                var student = temp.FirstOrDefault();

                Helpers.Settings.PinNumber = student.PinNumber;
                Helpers.Settings.Password = student.Password;
                Helpers.Settings.StudentID = student.StudentID.ToString();
                Helpers.Settings.Name = student.Name;
                Helpers.Settings.Surname = student.Surname;
                Helpers.Settings.UserName = student.Username;
                Helpers.Settings.HeroImage = student.HeroImage.ToString();
                Helpers.Settings.HairColor = student.HairColor;
                Helpers.Settings.TempPassword = student.TempPassword;
            }
            catch(Exception)
            {
               
            }
        }

        public bool Logout()
        {
            bool isLogged = false;

            try
            {
                Helpers.Settings.PinNumber = string.Empty;
                Helpers.Settings.Password = string.Empty;
                Helpers.Settings.StudentID = string.Empty;
                Helpers.Settings.Name = string.Empty;
                Helpers.Settings.Surname = string.Empty;
                Helpers.Settings.UserName = string.Empty;
                // HeroImage is reset to "0" rather than to an empty string, matching the numeric
                // text that FillStudentData stores through ToString.
                Helpers.Settings.HeroImage = "0";
                Helpers.Settings.HairColor = string.Empty;
                Helpers.Settings.IsLogged = false;
                Helpers.Settings.IsRegistered = false;
                Helpers.Settings.TempPassword = false;

                isLogged = true;
            }
            catch (Exception)
            {

            }

            return isLogged;
        }
    }
}
