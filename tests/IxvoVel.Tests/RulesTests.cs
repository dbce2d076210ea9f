using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IxvoVel.Data;
using IxvoVel.Helpers;
using IxvoVel.Models;
using Xunit;

namespace IxvoVel.Tests
{
    // Rules, branches and error paths the jobs rest on.
    public class RulesTests
    {
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void AuthDataSendsTheStoredPinAndPasswordAsBasicOnlyWhenBothAreSet()
        {
            Settings.PinNumber = "ST001";
            Settings.Password = "pass1";
            var client = new BaseManager().AuthData(new HttpClient());
            Assert.Equal("Basic", client.DefaultRequestHeaders.Authorization.Scheme);
            Assert.Equal("ST001:pass1", Encoding.UTF8.GetString(Convert.FromBase64String(client.DefaultRequestHeaders.Authorization.Parameter)));

            Settings.Password = string.Empty;
            var plain = new HttpClient();
            Assert.Same(plain, new BaseManager().AuthData(plain));
            Assert.Null(plain.DefaultRequestHeaders.Authorization);
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public void LocaleCodesAndResourceTextsFollowTheChosenLanguage()
        {
            CultureHelper.SetLocale("en");
            Assert.Equal(2, CultureHelper.GetCurrentLocale());
            Assert.Equal("Connect", Resx.AppResources.lblConnect);

            CultureHelper.SetLocale("el");
            Assert.Equal(1, CultureHelper.GetCurrentLocale());
            Assert.Equal("Σύνδεση", Resx.AppResources.lblConnect);

            CultureHelper.SetLocale("");
            Assert.Equal(1, CultureHelper.GetCurrentLocale());
        }

        [Fact]
        public async Task ManagersMapTheServiceAnswersToTheirResults()
        {
            using var s = new Session(phone: false);
            Assert.Equal("Fail", await new LoginManager().StudentLogin(new StudentLoginModel { PinNumber = "ST001", Password = "wrong" }));
            Assert.Empty(await new LoginManager().GetStudentData(new StudentLoginModel { PinNumber = "ST001", Password = "wrong" }));
            Assert.Equal("Success", await new LoginManager().StudentLogin(new StudentLoginModel { PinNumber = "st001", Password = "pass1" }));
            Settings.PinNumber = "ST001";
            Settings.Password = "pass1";

            var answer = new StudentAnswerModel { StudentID = 1, QuestionID = 1, Answer = "1" };
            Assert.Equal("Success", await new QuestionManager().PostStudentAnswer(answer));
            Assert.Equal("AlreadySubmitted", await new QuestionManager().PostStudentAnswer(answer));
            Assert.Equal("Fail", await new QuestionManager().PostLevelFinished(new StudentLevelResultModel { StudentID = 1, LevelID = 1 }));

            var surveyAnswer = new SurveyStudentAnswerModel { StudentID = 1, SurveyID = 1, QuestionID = 51, Answer = "501" };
            Assert.Equal("Success", await new SurveyManager().PostStudentAnswer(surveyAnswer));
            Assert.Equal("AlreadySubmitted", await new SurveyManager().PostStudentAnswer(surveyAnswer));

            Assert.Equal("Duplicate", await new StudentManager().CheckUserName(new StudentModel { StudentID = 1, Username = "NIKOS" }));
            Assert.Equal("Ok", await new StudentManager().CheckUserName(new StudentModel { StudentID = 1, Username = "MARIA" }));
            Assert.Equal("NotExists", await new RegistrationManager().IsRegistered(new RegistrationModel { UserID = 1, DeviceID = "other" }));

            Settings.Password = "wrong";
            Assert.Empty(await new NewsManager().GetNewsList("1"));
            Assert.Equal("Fail", await new ContactManager().PostStudentContact(new ContactModel { StudentID = 1, Message = "hi" }));
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public async Task LevelResultsRateTheShareOfRightAnswersAndTheScoreboardRanksBySum()
        {
            using var s = new Session(phone: false);
            Settings.PinNumber = "ST001";
            Settings.Password = "pass1";
            var questions = new QuestionManager();
            async Task Play(int student, params string[] answers)
            {
                for (int q = 0; q < answers.Length; q++)
                    Assert.Equal("Success", await questions.PostStudentAnswer(new StudentAnswerModel { StudentID = student, QuestionID = q + 1, Answer = answers[q] }));
                Assert.Equal("Success", await questions.PostLevelFinished(new StudentLevelResultModel { StudentID = student, LevelID = 1 }));
            }

            await Play(3, "1", "6,4", "9");
            await Play(1, "2", "4", "8");
            var best = await questions.GetLevelResults("1", "3");
            Assert.Equal((3, 0, 30m, LevelResultsPageModel.ResultStatus.Excellent), (best.CorrectAnswers, best.InCorrectAnswers, best.Result, best.Status));
            var worst = await questions.GetLevelResults("1", "1");
            Assert.Equal((0, 3, 0m, LevelResultsPageModel.ResultStatus.Average), (worst.CorrectAnswers, worst.InCorrectAnswers, worst.Result, worst.Status));
            Assert.True((await questions.GetNextQuestion("1", "1")).IsFinished);

            var board = await new GameManager().GetGameResults("1");
            Assert.Equal(new[] { "3:1:30", "1:2:0" }, board.Select(w => w.WinnerID + ":" + w.Position + ":" + w.Score));
            Assert.Equal("Available", (await new LevelManager().GetLevelsList("1", "1"))[1].Status.ToString());
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public void StartSendsALoginChangedElsewhereBackToLoginAndAnOfflineStartToNoNetwork()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            Assert.Contains("=== NoNetworkConnection", s.Run("offline", "restart"));

            s.Run("online");
            s.Call(HttpMethod.Put, "api/student/putpassword/1", "{\"StudentID\":1,\"Password\":\"other\"}", "ST001", "pass1");
            var start = s.Run("restart");
            Assert.Contains("alert: Information: Please log in again", start);
            Assert.Contains("=== Login", s.Screen);
            Assert.False(Settings.IsLogged);
        }

        [Fact]
        public void TheSideMenuFollowsTheProfileLanguageAfterTheFirstTimeSetUpToo()
        {
            using var s = new Session();
            s.LogIn("ST002", "temp2");
            s.Run("type 1 secret2", "tap Save", "type 1 GIORGO", "tap Save", "tap girl.png", "tap Save", "tap #000000", "tap Save");

            s.Run("menu", "tap Profile", "pick EL", "menu");
            Assert.Contains("row 4: image: icon_settings.png | Προφίλ", s.Screen);
        }

        [Fact]
        public void APrizeThatNobodyHoldsYetShowsNoWinner()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var prizes = s.Run("tap Game", "tap Prizes", "tap 1");
            Assert.Contains("row 1: Telescope | View more | image: " + s.Address + "Images/prize_telescope.png" + NL, prizes);
        }
    }
}
