/*
 * Reads and updates student records through the web API, with one HttpClient per call stored in
 * the shared client field after passing through AuthData. Updates send the whole StudentModel as
 * JSON in a PUT to a route ending in StudentID and reduce the reply to "Success" or "Fail"; only
 * status 200 counts as success. Reads deserialize the body into list or profile models. Most
 * methods swallow exceptions and return their default, but ManageUsers and the request in
 * CheckUserName let them reach the caller.
 */
using System;
using System.Collections.Generic;
using IxvoVel.Models;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Text;
using IxvoVel.Helpers;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    public class StudentManager : BaseManager
    {

        private HttpClient client;
        public List<StudentModel> Items { get; private set; }

        public async Task<List<StudentModel>> ManageUsers()
        {
            // The format string has no placeholder, so string.Empty is ignored and the URI is
            // BaseUri followed by "api/student".
            var uri = new Uri(string.Format(Constants.BaseUri + "api/student", string.Empty));
            client = new HttpClient();
            client = AuthData(client);
            // The status code is not checked and there is no try block. An error body goes to the
            // deserializer, and a failed request or unparseable body throws to the caller.
            var response = await client.GetAsync(uri);
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<StudentModel>>(content);
        }

        public async Task<string> PutUserName(StudentModel model)
        {
            // This default is kept when the request throws, because the empty catch below only
            // swallows the exception.
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                // For a StudentID of 42 the route is BaseUri + "api/student/42", and the body
                // carries the same model, ID included.
                var uri = Constants.BaseUri + "api/student/" + model.StudentID.ToString();
                var response = await client.PutAsync(uri, content);
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Success";
                }
                else
                    Response = "Fail";
            }
            catch (Exception)
            {
            }
            return Response;
        }

        public async Task<string> CheckUserName(StudentModel model)
        {
            // Starts as "Duplicate", so any reply other than 200 reads as a name that is already
            // taken.
            string Response = "Duplicate";
            client = new HttpClient();
            client = AuthData(client);
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var uri = Constants.BaseUri + "api/student/checkusername";
            // Sent outside the try block, so a failed request throws to the caller instead of
            // returning "Duplicate".
            var response = await client.PostAsync(uri, content);
            try
            {
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Ok";
                }
                else
                    Response = "Duplicate";
            }
            catch (Exception)
            {
            }
            return Response;
        }

        public async Task<string> PostHeroImage(StudentModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var uri = Constants.BaseUri + "api/student/postheroimage/" + model.StudentID.ToString();
                // Uses PUT, not POST, on the postheroimage route with the ID appended.
                var response = await client.PutAsync(uri, content);
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Success";
                }
                else
                    Response = "Fail";
            }
            catch (Exception)
            {
            }
            return Response;
        }

        public async Task<string> PutHeroHairColor(StudentModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var uri = Constants.BaseUri + "api/student/putherohaircolor/" + model.StudentID.ToString();
                var response = await client.PutAsync(uri, content);
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Success";
                }
                else
                    Response = "Fail";
            }
            catch (Exception)
            {
            }
            return Response;
        }

        public async Task<StudentProfileModel> GetProfileData(string studentID)
        {
            // An empty profile is returned on a non-2xx status or an exception; a body of null
            // makes the result null.
            StudentProfileModel model = new StudentProfileModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Route segment names come first and the values follow in the same order, locale
                // then studentID, e.g. ".../profile/culture/student/<locale>/7" for ID "7".
                string url = Constants.BaseUri + "api/student/profile/culture/student/" + CultureHelper.GetCurrentLocale().ToString() + "/" + studentID;
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<StudentProfileModel>(content);
                }
            }
            catch (Exception)
            {
            }
            return model;
        }

        public async Task<string> PutPassword(StudentModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                // Same pattern as PutUserName but on the putpassword route; the whole model is
                // serialized, not only the password.
                var uri = Constants.BaseUri + "api/student/putpassword/" + model.StudentID.ToString();
                var response = await client.PutAsync(uri, content);
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Success";
                }
                else
                    Response = "Fail";
            }
            catch (Exception)
            {
            }
            return Response;
        }


    }
}
