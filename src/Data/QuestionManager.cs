/*
 * Walks a student through a level against the GameNextQuestion service. It fetches the next
 * question, then that question's answers by exercise type and question ID. It also posts each
 * answer, posts the finished level and reads the level results. Every call creates a new
 * HttpClient, passes it through the inherited AuthData and keeps the returned client in the shared
 * client field. GET methods put the current locale from CultureHelper ahead of the IDs and return
 * an empty model or list when the status is unsuccessful or an exception is thrown, while POST
 * methods map the status to a string that starts as Fail.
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
    public class QuestionManager : BaseManager
    {
        HttpClient client;

        /// <summary>
        /// Reset to an empty list on every GetNextQuestionAnswers call and then replaced by the
        /// deserialized list, so it reflects only the latest request.
        /// </summary>
        public List<CurrentQuestionAnswersModel> Answers { get; private set; }

        //***********Languages keyword is added for the Culture*****************

        public async Task<CurrentQuestionModel> GetNextQuestion(string levelID, string studentID)
        {
            CurrentQuestionModel model = new CurrentQuestionModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Path order is locale, then levelID, then studentID: for locale en, level 3 and
                // student 42 the URL ends in culture/level/student/en/3/42.
                string url = Constants.BaseUri + "api/GameNextQuestion/culture/level/student/" + CultureHelper.GetCurrentLocale() + "/" + levelID + "/" + studentID;
                
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<CurrentQuestionModel>(content);
                }
            }
            catch (Exception)
            { }
            return model;
        }

        public async Task<List<CurrentQuestionAnswersModel>> GetNextQuestionAnswers(int exerciseType, int questionID)
        {
            Answers = new List<CurrentQuestionAnswersModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Both integers are converted with ToString and appended after the locale, so
                // exercise type 2 and question 15 give a path ending in en/2/15 for locale en.
                string url = Constants.BaseUri + "api/GameNextQuestion/culture/exercisetype/question/" + CultureHelper.GetCurrentLocale() + "/" + exerciseType.ToString() + "/" + questionID.ToString();
                
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Answers = JsonConvert.DeserializeObject<List<CurrentQuestionAnswersModel>>(content);
                }
            }
            catch (Exception)
            { }
            return Answers;
        }

        public async Task<string> PostStudentAnswer(StudentAnswerModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string postData = JsonConvert.SerializeObject(model);
                var content = new StringContent(postData, Encoding.UTF8, "application/json");
                string url = Constants.BaseUri + "api/GameNextQuestion";

                HttpResponseMessage response = await client.PostAsync(url, content);

                // Status 200 yields Success and 302 Redirect yields AlreadySubmitted, which
                // callers can handle apart from Fail. Every other status, and any exception
                // through the initial value, leaves Fail.
                if(response.StatusCode == HttpStatusCode.OK)
                {
                    Response = "Success";
                }
                else if(response.StatusCode == HttpStatusCode.Redirect)
                {
                    Response = "AlreadySubmitted";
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

        /// <summary>
        /// Posts the level result to the finishlevel endpoint. Unlike PostStudentAnswer it has no
        /// AlreadySubmitted case, so only an exact 200 gives Success.
        /// </summary>
        public async Task<string> PostLevelFinished(StudentLevelResultModel model)
        {
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string postData = JsonConvert.SerializeObject(model);
                var content = new StringContent(postData, Encoding.UTF8, "application/json");
                string url = Constants.BaseUri + "api/GameNextQuestion/finishlevel";

                HttpResponseMessage response = await client.PostAsync(url, content);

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

        public async Task<LevelResultsPageModel> GetLevelResults(string levelID, string studentID)
        {
            LevelResultsPageModel model = new LevelResultsPageModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Uses the same locale, level and student order as GetNextQuestion under the
                // levelresults prefix. An unsuccessful status or an exception returns the new
                // empty LevelResultsPageModel.
                string url = Constants.BaseUri + "api/GameNextQuestion/levelresults/culture/level/student/" + CultureHelper.GetCurrentLocale()  + "/" + levelID + "/" + studentID;

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<LevelResultsPageModel>(content);
                }
            }
            catch (Exception)
            { }
            return model;
        }

    }
}
