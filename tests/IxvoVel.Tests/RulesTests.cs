/*
 * Checks single rules the jobs rest on: the Basic header built by BaseManager.AuthData, the
 * language fallback of CultureHelper, and what the managers return for success, a repeated answer
 * or a refused sign-in. Session flows cover start-up, the side-menu language and a prize without a
 * winner. The tests that set the static Settings.PinNumber reset it to empty at the end, so later
 * tests don't start with a stored PIN.
 */
using System;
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
            // The parameter is the Base64 of the UTF-8 text PIN:password, here ST001:pass1.
            Assert.Equal("ST001:pass1", Encoding.UTF8.GetString(Convert.FromBase64String(client.DefaultRequestHeaders.Authorization.Parameter)));

            Settings.Password = string.Empty;
            var plain = new HttpClient();
            // With the password empty, the same client comes back untouched and has no
            // Authorization header.
            Assert.Same(plain, new BaseManager().AuthData(plain));
            Assert.Null(plain.DefaultRequestHeaders.Authorization);
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public void AnEmptyLanguageFallsBackToGreek()
        {
            CultureHelper.SetLocale("");
            // An empty language gives locale 1, which this test takes as Greek.
            Assert.Equal(1, CultureHelper.GetCurrentLocale());
        }

        [Fact]
        public async Task ASecondAnswerToTheSameQuestionIsAlreadySubmittedAndARefusedSignInGivesNothing()
        {
            // Here the managers are called directly, with the credentials put into Settings.
            using var s = new Session(phone: false);
            Settings.PinNumber = "ST001";
            Settings.Password = "pass1";
            var answer = new StudentAnswerModel { StudentID = 1, QuestionID = 1, Answer = "1" };
            Assert.Equal("Success", await new QuestionManager().PostStudentAnswer(answer));
            // Posting the same answer twice gives Success and then AlreadySubmitted, for game
            // questions and survey questions alike.
            Assert.Equal("AlreadySubmitted", await new QuestionManager().PostStudentAnswer(answer));

            var surveyAnswer = new SurveyStudentAnswerModel { StudentID = 1, SurveyID = 1, QuestionID = 51, Answer = "501" };
            Assert.Equal("Success", await new SurveyManager().PostStudentAnswer(surveyAnswer));
            Assert.Equal("AlreadySubmitted", await new SurveyManager().PostStudentAnswer(surveyAnswer));

            // With a wrong password each call is refused: both lists come back empty and the
            // contact post reports Fail.
            Settings.Password = "wrong";
            Assert.Empty(await new LoginManager().GetStudentData(new StudentLoginModel { PinNumber = "ST001", Password = "wrong" }));
            Assert.Empty(await new NewsManager().GetNewsList("1"));
            Assert.Equal("Fail", await new ContactManager().PostStudentContact(new ContactModel { StudentID = 1, Message = "hi" }));
            Settings.PinNumber = string.Empty;
        }

        [Fact]
        public void StartSendsALoginChangedElsewhereBackToLoginAndAnOfflineStartToNoNetwork()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            // A saved login started offline lands on NoNetworkConnection.
            Assert.Contains("=== NoNetworkConnection", s.Run("offline", "restart"));

            s.Run("online");
            // After the password is changed elsewhere, restart fails to revalidate, alerts,
            // returns to Login and clears IsLogged.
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
            // Runs the whole first-time set-up of ST002 in one go before the language is switched.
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
            // The row ends after the prize image: no hero icon, nickname, name or points follow.
            Assert.Contains("row 1: Telescope | View more | image: " + s.Address + "Images/prize_telescope.png" + NL, prizes);
        }
    }
}
