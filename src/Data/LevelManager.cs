/*
 * Fetches one student's levels of a game with a single authorised GET, following the same reset,
 * request and deserialize steps as the other managers.
 */
using IxvoVel.Helpers;
using IxvoVel.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoVel.Data
{
    /// <summary>
    /// Client for the level endpoint: a game's levels in order, each with its status for the
    /// student.
    /// </summary>
    public class LevelManager : BaseManager
    {
        HttpClient client;

        public List<LevelModel> Items { get; private set; }

        public async Task<List<LevelModel>> GetLevelsList(string quizID, string studentID)
        {
            // Reset first so a failed request returns an empty list, not the levels of an earlier
            // quiz.
            Items = new List<LevelModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // The order is the locale, then quiz ID, then student ID.
                string url = Constants.BaseUri + "api/level/culture/quiz/student/" + CultureHelper.GetCurrentLocale() + "/" + quizID + "/" + studentID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<LevelModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Items;
        }
    }
}
