/*
 * Fetches news items for a student from the REST service and reports a news item's status back
 * with a PUT. Each method creates a new HttpClient, passes it through the inherited AuthData and
 * uses the client that call returns, so the client field holds only the one from the latest call.
 * Read URLs place the current locale from CultureHelper ahead of the IDs. Every method turns an
 * unsuccessful status or any exception into a default result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using IxvoVel.Models;
using IxvoVel.Helpers;
using Newtonsoft.Json;
using System.Text;

namespace IxvoVel.Data
{
    public class NewsManager : BaseManager
    {
        /// <summary>
        /// Replaced with a new empty list at the start of each GetNewsList call, so after a failed
        /// request it is empty rather than still holding earlier results.
        /// </summary>
        public List<NewsModel> Items { get; private set; }

        HttpClient client;

        //*********Languages keyword is added for the culture*****************

        public async Task<List<NewsModel>> GetNewsList(string studentID)
        {
            Items = new List<NewsModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Path order is locale, then studentID: for locale en and student 42 the URL is
                // BaseUri followed by api/studentnews/culture/student/en/42, so BaseUri needs a
                // trailing slash for the parts to join.
                string url = Constants.BaseUri + "api/studentnews/culture/student/" + CultureHelper.GetCurrentLocale() + "/" + studentID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<NewsModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Items;
        }

        /// <summary>
        /// Returns a new empty NewsModel rather than null when the request is unsuccessful or
        /// throws; the path order is locale, newID, then studentID.
        /// </summary>
        public async Task<NewsModel> GetSpecificNew(string newID, string studentID)
        {
            NewsModel model = new NewsModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/studentnews/culture/new/student/" + CultureHelper.GetCurrentLocale() + "/" + newID + "/" + studentID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<NewsModel>(content);
                }
            }
            catch (Exception)
            { }

            return model;
        }


        public async Task<string> PutNewStatus(NewsModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string postData = JsonConvert.SerializeObject(model);
                var content = new StringContent(postData, Encoding.UTF8, "application/json");
                // The ID appears only in the URL path here, while the whole model, including that
                // ID, is serialized as the JSON body.
                string url = Constants.BaseUri + "api/studentnews/putnewstatus/" + model.NewID.ToString();

                HttpResponseMessage response = await client.PutAsync(url, content);
                // Only an exact 200 counts as Success, so any other status, including other 2xx
                // codes, gives Fail, and an exception keeps the initial Fail.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Response = "Success";
                }
                else
                {
                    Response = "Fail";
                }
            }
            catch (Exception)
            { }
            return Response;
        }

    }
}
