/*
 * Adds HTTP Basic authentication to a client, using the credentials stored in Settings.
 */
using IxvoVel.Helpers;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace IxvoVel.Data
{
    public class BaseManager
    {
        public HttpClient AuthData(HttpClient client)
        {
            // If either value is empty, the argument comes back unchanged and its requests carry
            // no authorization.
            if (Settings.PinNumber != string.Empty && Settings.Password != string.Empty)
            {
                // Example: "1234" and "abc" become "1234:abc", which is encoded as "MTIzNDphYmM=".
                var authData = string.Format("{0}:{1}", Settings.PinNumber, Settings.Password);
                var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
                // The client that was passed in is discarded here; the new one limits buffered
                // responses to 256000 bytes.
                client = new HttpClient();
                client.MaxResponseContentBufferSize = 256000;
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
            }
            return client;
        }
    }
}
