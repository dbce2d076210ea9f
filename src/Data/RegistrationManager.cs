/*
 * Sends registration data to the web API as JSON POSTs and reduces each HTTP reply to a short
 * status string for the caller. Each method builds a new HttpClient in the shared client field and
 * serializes its model with Json.NET. Only status 200 counts as success, so a 201 or 204 reply is
 * reported as failure.
 */
using System;
using IxvoVel.Helpers;
using IxvoVel.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    public class RegistrationManager : BaseManager
    {

        private HttpClient client;
        public async Task<string> PostRegistration(RegistrationModel model)
        {
            // Stays "Fail" if any step throws, since the empty catch swallows the exception and
            // falls through to the return.
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var uri = Constants.BaseUri + "api/registration/postregistration";
                var response = await client.PostAsync(uri, content);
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

        public async Task<string> IsRegistered(RegistrationModel model)
        {
            // There is no try block here, so a network or serialization exception reaches the
            // caller instead of becoming "NotExists".
            client = new HttpClient();
            client = AuthData(client);
            var uri = Constants.BaseUri + "api/registration/isregistered";
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(uri, content);
            if (((int)response.StatusCode) == 200)
            {
                return "Exists";
            }
            else
                return "NotExists";
        }

        public async Task<string> ApplicationRegistration(ApplicationRegistrationModel model)
        {
            // Unlike the other two calls, this client is not passed through AuthData. A non-200
            // reply returns the status enum name, such as "BadRequest", rather than "Fail".
            client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var uri = Constants.BaseUri + "api/registration/applicationregistration";
            var response = await client.PostAsync(uri, content);
            if (((int)response.StatusCode) == 200)
            {
                return "Success";
            }
            else
                return response.StatusCode.ToString();
        }


    }

}
