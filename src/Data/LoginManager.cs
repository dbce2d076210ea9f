using IxvoVel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    /// <summary>
    /// Client for the login endpoints: checks a PIN and password and fetches the student they
    /// belong to.
    /// </summary>
    public class LoginManager : BaseManager
    {
        HttpClient client;

        public List<StudentModel> Items { get; private set; }

        /// <summary>
        /// Returns "Success" only for HTTP 200. Any other status, or any exception, gives "Fail".
        /// </summary>
        public async Task<string> StudentLogin(StudentLoginModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var url = Constants.BaseUri + "api/login";

                HttpResponseMessage response = await client.PostAsync(url, content);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Response = "Success";
                }
                else
                {
                    Response = "Fail";
                }
            }
            catch (Exception)
            {
            }
            return Response;
        }

        /// <summary>
        /// The student of this PIN and password, as a one-item list; empty when the request fails.
        /// </summary>
        public async Task<List<StudentModel>> GetStudentData(StudentLoginModel model)
        {
            Items = new List<StudentModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var url = Constants.BaseUri + "api/login/student";

                HttpResponseMessage response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<StudentModel>>(json);
                }
            }
            catch (Exception)
            {
            }
            return Items;
        }
    }
}
