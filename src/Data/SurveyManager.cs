/*
 * Drives the survey flow against the web API: listing a student's surveys, fetching the next
 * question and its answers, posting an answer and reading statistics. Each call builds a new
 * HttpClient in the shared client field and passes it through AuthData. GET routes name their
 * segments first and then append the current locale and the IDs in that order. List results are
 * also kept in Items, Answers and Statistics, which each call first resets to an empty list, so
 * they hold only the latest call's data. Exceptions are swallowed and the reset or default value
 * is returned.
 */
using System;
using System.Net.Http;
using IxvoVel.Helpers;
using IxvoVel.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;

namespace IxvoVel.Data
{
    public class SurveyManager : BaseManager
    {
        private HttpClient client;
        public List<SurveyModel> Items { get; private set; }
        public List<SurveyQuestionAnswersModel> Answers { get; private set; }
        /// <summary>
        /// Shared by both statistics methods, so whichever one ran last decides its contents.
        /// </summary>
        public List<SurveyStatisticsModel> Statistics { get; private set; }

        public async Task<List<SurveyModel>> GetSurveysList(string studentID)
        {
            // Reset before the request so a failed call leaves an empty list rather than the
            // previous student's surveys; a body of null sets it to null.
            Items = new List<SurveyModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/studentsurvey/culture/student/" + CultureHelper.GetCurrentLocale().ToString() + "/" + studentID;
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Items = JsonConvert.DeserializeObject<List<SurveyModel>>(content);
                }
            }
            catch (Exception)
            {
            }
            return Items;
        }

        public async Task<SurveyQuestionModel> GetNextQuestion(string surveyID, string studentID)
        {
            // Stays an empty question when the status is not 2xx or the call throws.
            SurveyQuestionModel model = new SurveyQuestionModel();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // For surveyID "5" and studentID "12" the URL ends
                // ".../culture/survey/student/<locale>/5/12".
                string url = Constants.BaseUri + "api/studentsurvey/culture/survey/student/" + CultureHelper.GetCurrentLocale().ToString() + "/" + surveyID + "/" + studentID;
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    model = JsonConvert.DeserializeObject<SurveyQuestionModel>(content);
                }
            }
            catch (Exception)
            {
            }
            return model;
        }

        public async Task<List<SurveyQuestionAnswersModel>> GetNextQuestionAnswers(int exerciseType, int questionID)
        {
            Answers = new List<SurveyQuestionAnswersModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                string url = Constants.BaseUri + "api/studentsurvey/culture/exercisetype/question/" + CultureHelper.GetCurrentLocale().ToString() + "/" + exerciseType.ToString() + "/" + questionID.ToString();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The ?? keeps the empty list when the body is null, so the loop below never
                    // sees a null collection.
                    Answers = JsonConvert.DeserializeObject<List<SurveyQuestionAnswersModel>>(content) ?? Answers;
                }
            }
            catch (Exception)
            {
            }
            // Runs even after a failure, on the empty list in that case. Each image entry becomes
            // a full URL: Image "a.png" with HasImage set turns into BaseUri + surveyImgPath +
            // "a.png", and entries without an image get the local "noImage.png".
            foreach (SurveyQuestionAnswersModel model in Answers)
            {
                if (model.HasImage)
                {
                    model.Image = Constants.BaseUri + Constants.surveyImgPath + model.Image;
                }
                else
                {
                    model.Image = "noImage.png";
                }
            }
            return Answers;
        }

        public async Task<string> PostStudentAnswer(SurveyStudentAnswerModel model)
        {
            // Also returned when the request throws, since the catch is empty.
            string Response = "Fail";
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                var uri = Constants.BaseUri + "api/StudentSurvey";
                var response = await client.PostAsync(uri, content);
                // These are exact code checks: 200 maps to "Success", 302 to "AlreadySubmitted",
                // and every other code, 201 included, to "Fail".
                if (((int)response.StatusCode) == 200)
                {
                    Response = "Success";
                }
                else if (((int)response.StatusCode) == 302)
                {
                    Response = "AlreadySubmitted";
                }
                else
                    Response = "Fail";
            }
            catch (Exception)
            {
            }
            return Response;
        }

        public async Task<List<SurveyStatisticsModel>> GetSurveyStatistics(int surveyID, int questionID, int exerciseID)
        {
            Statistics = new List<SurveyStatisticsModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Values follow the segment names in order: locale, surveyID, questionID,
                // exerciseID, e.g. ".../<locale>/3/8/2" for survey 3, question 8, exercise 2.
                string url = Constants.BaseUri + "api/studentsurvey/stats/culture/survey/question/exercise/" + CultureHelper.GetCurrentLocale().ToString() + "/" + surveyID.ToString() + "/" + questionID.ToString() + "/" + exerciseID.ToString();
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Statistics = JsonConvert.DeserializeObject<List<SurveyStatisticsModel>>(content);
                }
            }
            catch (Exception)
            {
            }
            return Statistics;
        }

        public async Task<List<SurveyStatisticsModel>> GetSurveyStatisticsFromID(string surveyID)
        {
            Statistics = new List<SurveyStatisticsModel>();
            try
            {
                client = new HttpClient();
                client = AuthData(client);
                // Takes the survey ID as a string and appends it unchanged after the locale.
                string url = Constants.BaseUri + "api/studentsurvey/statsfromid/culture/survey/" + CultureHelper.GetCurrentLocale().ToString() + "/" + surveyID;
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Statistics = JsonConvert.DeserializeObject<List<SurveyStatisticsModel>>(content);
                }
            }
            catch (Exception)
            {
            }
            return Statistics;
        }


    }
}
