/*
 * Posts a ContactModel as UTF-8 JSON to api/Contact under Constants.BaseUri and reports "Success"
 * only for HTTP 200. Any other status, or any exception, returns "Fail".
 */
using IxvoVel.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    public class ContactManager: BaseManager
    {
        HttpClient client;

        public async Task<String> PostStudentContact(ContactModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                // AuthData returns this instance unchanged when no credentials are stored;
                // otherwise it returns a new client that carries the Basic header.
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var url = Constants.BaseUri + "api/Contact";

                HttpResponseMessage httpresponse = await client.PostAsync(url, content);
                // Only status 200 counts as success, so a 201 or 204 from the server still yields
                // "Fail".
                if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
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
    }
}
