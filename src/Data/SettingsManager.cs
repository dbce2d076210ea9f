/*
 * Fetches locale-specific settings from the web API with GETs whose URL ends in the current locale
 * from CultureHelper. Both methods swallow every exception and return a freshly built default, so
 * callers get an empty model or list when the request or parsing fails.
 */
using System;
using IxvoVel.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using IxvoVel.Models;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    public class SettingsManager : BaseManager
    {

        private HttpClient client;

        public async Task<SettingsModel> GetTerms()
        {
            // Returned unchanged on a non-success status or an exception; a JSON body of null
            // would instead make the result null.
            SettingsModel terms = new SettingsModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/settings/getterms/culture/" + CultureHelper.GetCurrentLocale().ToString();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    terms = JsonConvert.DeserializeObject<SettingsModel>(content);
                }
            }
            catch (Exception)
            {
            }
            return terms;
        }

        public async Task<List<SettingsModel>> GetRegistrationSettings()
        {
            List<SettingsModel> settings = new List<SettingsModel>();
            try
            {
                // This request is sent without passing the client through AuthData, unlike
                // GetTerms.
                client = new HttpClient();
                string url = Constants.BaseUri + "api/settings/getregistrationsettings/culture/" + CultureHelper.GetCurrentLocale().ToString();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // IsSuccessStatusCode accepts any 2xx code, not only the 200 that the POST
                    // managers check for.
                    settings = JsonConvert.DeserializeObject<List<SettingsModel>>(content);
                }
            }
            catch (Exception)
            {
            }
            return settings;
        }


    }
}
