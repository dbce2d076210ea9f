/*
 * Reads game data from the service with authorised HTTP GET requests. Each method first resets its
 * result, then builds a new client and passes it through AuthData from BaseManager. It builds the
 * URL from Constants.BaseUri, a fixed path, the locale from CultureHelper and the ID, and
 * deserializes the JSON body with Json.NET only on a success status. Items, Winners and Prizes
 * keep the last result of their method until that method runs again.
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
    /// Client for the game endpoints: the student's games, a game's scoreboard and prizes, and one
    /// prize. Every call returns an empty result instead of throwing.
    /// </summary>
    public class GameManager : BaseManager
    {
        /// <summary>
        /// Replaced at the start of every call, so it holds only the client of the latest request.
        /// </summary>
        HttpClient client;

        public List<GameModel> Items { get; private set; }
        public List<WinnerModel> Winners { get; private set; }
        public List<GamePrizeModel> Prizes { get; private set; }

        public async Task<List<GameModel>> GetGamesList(string studentID)
        {
            // Reset before the request, so a non-success status or an exception gives an empty
            // list rather than the previous student's games.
            Items = new List<GameModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // The locale segment comes before the student ID, as in
                // ".../api/game/culture/student/{locale}/{studentID}".
                string url = Constants.BaseUri + "api/game/culture/student/" + CultureHelper.GetCurrentLocale() + "/" + studentID;

                HttpResponseMessage response = await client.GetAsync(url);
                // Only 2xx statuses are read; any other status keeps the empty list set above.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<GameModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Items;
        }

        /// <summary>
        /// The students ranked by their results in the game, first place first.
        /// </summary>
        public async Task<List<WinnerModel>> GetGameResults(string quizID)
        {
            // Reset first for the same reason as in GetGamesList, so Winners never keeps the
            // scoreboard of a different quiz after a failure.
            Winners = new List<WinnerModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/game/results/culture/quiz/" + CultureHelper.GetCurrentLocale() + "/" + quizID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The list keeps the order in which the service sends it; nothing here sorts
                    // it.
                    Winners = JsonConvert.DeserializeObject<List<WinnerModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Winners;
        }

        public async Task<List<GamePrizeModel>> GetGamePrizes(string quizID)
        {
            Prizes = new List<GamePrizeModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/game/prizes/culture/quiz/" + CultureHelper.GetCurrentLocale() + "/" + quizID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Prizes = JsonConvert.DeserializeObject<List<GamePrizeModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Prizes;
        }

        public async Task<PrizeModel> GetSpecificPrize(string prizeID)
        {
            // On a failure this fresh model is returned, with 0 and null fields, so the result is
            // never null on those paths.
            PrizeModel model = new PrizeModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/game/prize/culture/" + CultureHelper.GetCurrentLocale() + "/" + prizeID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<PrizeModel>(content);
                }
            }
            catch (Exception)
            { }
            return model;
        }
    }
}
