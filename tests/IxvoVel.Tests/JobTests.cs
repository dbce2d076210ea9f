/*
 * Drives the app end to end: each test opens a fresh Session in a using block, logs in where it
 * needs to, feeds it command strings such as tap, type, switch, pick, back, menu, restart, sleep,
 * resume, offline and online, and asserts on the text those runs return or on s.Screen. Count
 * gives how often a request line reached the service, Settings gives the stored values, and Call
 * asks the service directly. Call also plays another device, changing a password or answering a
 * question without the app knowing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IxvoVel.Helpers;
using Xunit;

namespace IxvoVel.Tests
{
    // One test for each job the app offers, run as a user runs it: the real App on the phone
    // stand-in, against the service stand-in.
    public class JobTests
    {
        /// <summary>
        /// Expectations that span several lines join them with Environment.NewLine, the separator
        /// the asserted screen text is expected to use.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void Job01_ColdStartWithASavedLoginRevalidatesAndOpensTheDashboard()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");

            // restart reopens the app with the saved login and lands straight on the dashboard.
            Assert.Contains("=== Dashboard", s.Run("restart"));
            // The counts of two come from the first login plus the check at restart, for both the
            // login post and the Action post.
            Assert.Equal(2, s.Count("POST /api/login"));
            Assert.Equal(2, s.Count("POST /api/Action"));
        }

        [Fact]
        public void Job02_LoginChecksTheFieldsAndThePasswordAndRegistersTheDeviceOnce()
        {
            using var s = new Session();
            // With both fields empty, Connect only alerts; a wrong password alerts too, and
            // neither reaches the dashboard.
            Assert.Contains("alert: Information: Please fill in your details", s.Run("tap Connect"));
            Assert.Contains("alert: Information: Login failed", s.LogIn("ST001", "wrong"));

            Assert.Contains("=== Dashboard", s.LogIn("ST001", "pass1"));
            s.Run("menu", "tap Log out");
            Assert.Contains("=== Dashboard", s.LogIn("ST001", "pass1"));

            // Two successful logins give two isregistered checks and two Action posts, but the
            // device is registered only once, on the first login.
            Assert.Equal(1, s.Count("POST /api/registration/postregistration"));
            Assert.Equal(2, s.Count("POST /api/registration/isregistered"));
            Assert.Equal(2, s.Count("POST /api/Action"));
        }

        [Fact]
        public void Job03_TheLanguagePickerChangesEveryLoginTextAndIsKeptForTheNextStart()
        {
            // The session starts in Greek, so the Connect button shows its Greek caption.
            using var s = new Session(language: "el");
            Assert.Contains("[Σύνδεση]", s.Screen);

            var english = s.Run("pick EN");
            Assert.Contains("entry 1: Enter your PIN", english);
            Assert.Contains("[Connect]", english);
            // The pattern covers the Greek capital and small letter ranges, so any Greek letter
            // left on the English screen fails the test.
            Assert.DoesNotMatch("[Α-Ωα-ω]", english);
            // The account request link is not offered on this default platform; Job04 finds it on
            // iOS.
            Assert.DoesNotContain("Request an account", english);
            // The chosen language outlives a restart.
            Assert.Contains("[Connect]", s.Run("restart"));
        }

        [Fact]
        public void Job04_OnIOSTheAccountRequestChecksTheEmailAndSendsItOnce()
        {
            // The account request is reached on iOS, here after switching to English.
            using var s = new Session(language: "el", platform: "iOS");
            Assert.Contains("=== Registration", s.Run("pick EN", "tap Request an account"));
            Assert.Contains("alert: Information: Please fill in your details", s.Run("tap Send request"));
            Assert.Contains("alert: Information: This e-mail is not valid", s.Run("type 1 kid@school", "tap Send request"));

            Assert.Contains("alert: Information: Your request has been sent", s.Run("type 1 kid@school.info", "tap Send request"));
            Assert.Contains("=== Login", s.Screen);
            // The same address typed in capitals is expected to come back as Conflict, so it
            // counts as the request already sent.
            Assert.Contains("alert: Information: Conflict", s.Run("tap Request an account", "type 1 KID@school.info", "tap Send request"));
            Assert.Contains("=== Login", s.Run("tap Cancel"));
        }

        [Fact]
        public async Task Job05_ANewStudentSetsPasswordNicknameHeroAndHairColourBeforeTheMainPage()
        {
            using var s = new Session();
            // ST002 signs in with a temporary password, so set-up starts at ChangePassword instead
            // of the dashboard.
            Assert.Contains("=== ChangePassword", s.LogIn("ST002", "temp2"));
            Assert.Contains("alert: Information: Please type a password", s.Run("tap Save"));
            Assert.Contains("=== UserNameSelection", s.Run("type 1 secret2", "tap Save"));
            Assert.Contains("alert: Information: Please type a nickname", s.Run("tap Save"));
            // maria is expected to clash with the existing nickname MARIA seen in Job13.
            Assert.Contains("alert: Information: This nickname is taken", s.Run("type 1 maria", "tap Save"));
            // Typing GIORGOS, seven letters, leaves GIORGO in the entry, so the field keeps only
            // six characters.
            Assert.Contains("entry 1:  = \"GIORGO\"", s.Run("type 1 GIORGOS"));
            Assert.Contains("=== HeroSelection", s.Run("tap Save"));
            Assert.Contains("alert: Information: Choose your hero", s.Run("tap Save"));
            Assert.Contains("=== HeroPersonalization", s.Run("tap boy.png", "tap Save"));
            Assert.Contains("alert: Information: Please choose a hair colour", s.Run("tap Save"));
            Assert.Contains("=== Dashboard", s.Run("tap #E5C100", "tap Save"));
            // After set-up ends on the dashboard, back has nothing to return to, so the set-up
            // pages can't be reached again this way.
            Assert.Contains("back: nothing to go back to", s.Run("back"));

            // boy.png is stored as hero 1, and TempPassword is cleared once the new password is
            // saved; Job16 stores girl.png as hero 2.
            Assert.Equal(new[] { "GIORGO", "1", "#E5C100", "False" }, new[] { Settings.UserName, Settings.HeroImage, Settings.HairColor, Settings.TempPassword.ToString() });
            // The profile is read from the service with the new password, so the asserted values
            // are what the service stored, not only what the app keeps in Settings.
            var profile = s.Call(HttpMethod.Get, "api/student/profile/culture/student/2/2", "", "ST002", "secret2");
            Assert.Equal(HttpStatusCode.OK, profile.StatusCode);
            var json = await profile.Content.ReadAsStringAsync();
            Assert.Contains("\"Username\":\"GIORGO\"", json);
            Assert.Contains("\"HairColor\":\"#E5C100\"", json);
            Assert.Contains("\"HeroImage\":1", json);
        }

        [Fact]
        public void Job06_TheMainPageOffersTheSideMenuAndTheDashboardTiles()
        {
            using var s = new Session();
            // The News tile shows the unread count under its title: two unread items before any is
            // opened.
            Assert.Contains("News" + NL + "(2)", s.LogIn("ST001", "pass1"));
            Assert.Contains("=== GameMenu", s.Run("tap Game"));
            Assert.Contains("=== NewsSelection", s.Run("back", "tap News"));
            Assert.Contains("=== SurveySelection", s.Run("back", "tap Surveys"));
            // The button_green2.png tile leads to no page and only alerts.
            Assert.Contains("alert: Information: Coming soon", s.Run("back", "tap button_green2.png"));

            // The side menu lists its four pages in this order and ends with the Log out button;
            // each entry then opens the same page as the matching tile.
            var menu = s.Run("menu");
            Assert.Contains("row 1: image: icon_survey.png | Surveys" + NL + "row 2: image: icon_news.png | News" + NL
                + "row 3: image: icon_gamepad.png | Game" + NL + "row 4: image: icon_settings.png | Profile" + NL + "[Log out]", menu);
            Assert.Contains("=== SurveySelection", s.Run("tap Surveys"));
            Assert.Contains("=== NewsSelection", s.Run("menu", "tap News"));
            Assert.Contains("=== GameMenu", s.Run("menu", "tap Game"));
            Assert.Contains("=== Profile", s.Run("menu", "tap Profile"));
        }

        [Fact]
        public void Job07_TheContactFormSendsAMessageAndCloses()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            // The info icon on the dashboard opens the contact form.
            Assert.Contains("=== Contact", s.Run("tap info_icon.png"));
            Assert.Contains("alert: Information: Please type a message", s.Run("tap Send"));

            // A sent message posts once and closes the form back to the dashboard; Cancel below
            // closes it the same way.
            var sent = s.Run("type 1 Hello teacher", "tap Send");
            Assert.Contains("alert: Information: Your message has been sent", sent);
            Assert.Contains("=== Dashboard", s.Screen);
            Assert.Equal(1, s.Count("POST /api/Contact"));
            Assert.Contains("=== Dashboard", s.Run("tap info_icon.png", "tap Cancel"));
        }

        [Fact]
        public void Job08_OpeningAnUnreadNewsItemMarksItRead()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var list = s.Run("tap News");
            // Welcome is already read and marked with check.png; New game is unread and still
            // shows news.png.
            Assert.Matches("row 1: Welcome .* image: check.png", list);
            Assert.Matches("row 2: New game .* image: news.png", list);

            // Tapping row 2 opens that item, showing its title as page text.
            Assert.Contains("=== ReadNew: News item ===" + NL + "New game", s.Run("tap 2"));
            Assert.Matches("row 2: New game .* image: check.png", s.Run("tap Return"));
            // Back on the dashboard the unread badge drops from 2 to 1.
            Assert.Contains("News" + NL + "(1)", s.Run("back"));
        }

        [Fact]
        public void Job09_ASurveyTakesSingleAndMultipleChoiceAnswers()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var list = s.Run("tap Surveys");
            // The list holds a survey open until 31/12/2099, one that has ended and one not yet
            // open, each with its own status text.
            Assert.Contains("31/12/2099 | [Start survey]", list);
            Assert.Contains("This survey has ended", list);
            Assert.Contains("Not open yet", list);

            var first = s.Run("tap 1 Start survey");
            Assert.Contains("How do you come to school?", first);
            // Only the bus answer has an image, and its address is the service address followed by
            // Images/Survey/bus.png.
            Assert.Contains("row 1: On foot" + NL + "row 2: image: " + s.Address + "Images/Survey/bus.png | By bus" + NL + "row 3: By car" + NL, first);
            // 1/2 is the progress: the first of two questions.
            Assert.Contains("1/2", s.Screen);
            Assert.Contains("alert: Information: Please choose an answer", s.Run("tap submitButton.png"));
            var second = s.Run("tap 2", "tap submitButton.png");
            // The second question is multiple choice, shown as switches that all start off.
            Assert.Contains("row 1: switch 1: off | Maths", second);
            Assert.Contains("2/2", second);
            // Two switches on are sent together; the survey then finishes and the list thanks the
            // student.
            var end = s.Run("switch 1 on", "switch 3 on", "tap submitButton.png");
            Assert.Contains("=== SurveySelection", end);
            Assert.Matches("row 1: Our school .* Thank you for taking part", end);

            // Survey 2 shows its statistics right after its one answer; with this answer the only
            // one counted, Yes holds 1 of 1, that is 100%.
            var statistics = s.Run("tap 2 Start survey", "tap 1", "tap submitButton.png");
            Assert.Contains("=== SurveyStatistics", statistics);
            Assert.Contains("Yes: 1 (100%)", statistics);
            // Three posts in all: two for the first survey, whose two-switch answer goes in a
            // single post, and one for the second.
            Assert.Equal(3, s.Count("POST /api/StudentSurvey"));
        }

        [Fact]
        public void Job10_TheStatisticsOfACompletedSurveyCountTheStoredAnswers()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            // Seasons is already completed, so it offers View results instead of Start survey.
            Assert.Matches("row 3: Seasons .* \\[View results\\]", s.Run("tap Surveys"));

            var chart = s.Run("tap 3 View results");
            // Each percentage is the count over the total: 1 of 2 gives 50%, 0 of 2 gives 0%.
            Assert.Contains("Total answers: 2" + NL + "Spring: 0 (0%)" + NL + "Summer: 1 (50%)" + NL + "Autumn: 0 (0%)" + NL + "Winter: 1 (50%)", chart);

            // The password changed on another device: the statistics come back empty.
            s.Run("back");
            // The Call signs in with the old password to set a new one, so the app's next request
            // with pass1 is expected to fail.
            s.Call(HttpMethod.Put, "api/student/putpassword/1", "{\"StudentID\":1,\"Password\":\"other\"}", "ST001", "pass1");
            // Nothing follows the zero total: no answer rows are listed.
            Assert.Contains("=== SurveyStatistics: Survey statistics ===" + NL + "Total answers: 0" + NL, s.Run("tap 3 View results"));
        }

        [Fact]
        public void Job11_TheGameMenuPlaysMusicWithSoundOnAndShowsTheRules()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            // Opening the game menu starts the looping music, and sleep stops it.
            Assert.Contains("audio: playing game_music.mp3 (loop)", s.Run("tap Game"));
            Assert.Contains("audio: stopped game_music.mp3", s.Run("sleep"));
            // After resume, earth_icon.png opens a pop-up with a close.png button, which hides it
            // again.
            Assert.Contains("[close.png]", s.Run("resume", "tap earth_icon.png"));
            Assert.DoesNotContain("[close.png]", s.Run("tap close.png"));

            // Switch 1 on the profile page is the sound switch; with it off, the game menu opens
            // without playing music.
            var silent = s.Run("menu", "tap Profile", "switch 1 off", "menu", "tap Game");
            Assert.Contains("=== GameMenu", silent);
            Assert.DoesNotContain("audio: playing", silent);
        }

        [Fact]
        public void Job12_PlayingALevelScoresTheAnswersAndOpensTheNextLevel()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var levels = s.Run("tap Game", "tap Start game", "tap 1 Start game");
            // Only Earth is open at first; Moon stays locked until Earth is done.
            Assert.Contains("row 1: Earth | image: level_available.png" + NL + "row 2: Moon | image: level_locked.png", levels);

            // Earth has three questions: the first and third are answered by tapping a row, the
            // second by a switch.
            Assert.Contains("1/3", s.Run("tap 1"));
            Assert.Contains("alert: Information: Please choose an answer", s.Run("tap submitButton.png"));
            Assert.Contains("2/3", s.Run("tap 1", "tap submitButton.png"));
            Assert.Contains("3/3", s.Run("switch 1 on", "tap submitButton.png"));
            var results = s.Run("tap 2", "tap submitButton.png");
            // Two correct and one wrong out of three give 20 points, followed by a line of praise.
            Assert.Contains("Correct answers" + NL + "2" + NL + "Wrong answers" + NL + "1" + NL + "Questions" + NL + "3" + NL + "Points" + NL + "20" + NL + "Well done!", results);

            // Finishing Earth marks it completed and unlocks Moon.
            Assert.Contains("row 1: Earth | image: level_completed.png" + NL + "row 2: Moon | image: level_available.png", s.Run("tap Return"));
            // A completed level opens its results instead of being played again.
            Assert.Contains("=== LevelResults", s.Run("tap 1"));

            // The first Moon question answered on another device meanwhile: the next one follows.
            Assert.Contains("1/2", s.Run("tap Return", "tap 2"));
            // Answers the Moon question now on screen, question 4 of level 2, with the same
            // credentials the app uses.
            s.Call(HttpMethod.Post, "api/GameNextQuestion", "{\"StudentID\":1,\"LevelID\":2,\"QuestionID\":4,\"Answer\":\"11\"}", "ST001", "pass1");
            // The app's own submit of that question is refused as already submitted, and it moves
            // on to the second of two questions.
            Assert.Contains("alert: Information: Already submitted", s.Run("tap 1", "tap submitButton.png"));
            Assert.Contains("2/2", s.Screen);
            // Answering the last Moon question and returning leads back to the level list.
            Assert.Contains("=== LevelSelection", s.Run("switch 1 on", "tap submitButton.png", "tap Return"));
        }

        [Fact]
        public void Job13_TheScoreboardRanksTheStudentsAndShowsTheOwnPlace()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            // tap 2 opens the board of the second entry in the list.
            var board = s.Run("tap Game", "tap Results", "tap 2");
            // The header gives the student's own nickname and place, 2.; rows are ranked by
            // points, 30 before 10, each with hero icon, nickname, full name and points.
            Assert.Contains("#MARIA: 2." + NL
                + "row 1: 1. | image: hero_toolbar_1.png | NIKOS | Nikos Georgiou | 30" + NL
                + "row 2: 2. | image: hero_toolbar_2.png | MARIA | Maria Papadopoulou | 10", board);
        }

        [Fact]
        public void Job14_ThePrizesOfAGameShowTheirWinnersTheirPagesAndTheTerms()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var prizes = s.Run("tap Game", "tap Prizes", "tap 2");
            // The tablet goes with the 30-point NIKOS and the books with the 10-point MARIA,
            // matching their places on the Job13 board.
            Assert.Matches("row 1: Tablet \\| View more \\| .*prize_tablet.png \\| image: hero_toolbar_1.png \\| NIKOS \\| Nikos Georgiou \\| 30", prizes);
            Assert.Matches("row 2: Set of books .* MARIA \\| Maria Papadopoulou \\| 10", prizes);
            // game_icon.png shows the terms of use as an alert.
            Assert.Contains("alert: Terms of use: I use the app for school only", s.Run("tap game_icon.png"));
            // Tapping a prize row opens its page with the prize name and description.
            Assert.Contains("=== PrizePage ===" + NL + "Tablet" + NL + "A tablet for first place.", s.Run("tap 1"));

            // Three backs return to the game menu; in the game list the second game offers View
            // results, which leads to the same prizes page.
            Assert.Contains("=== GamePrizes", s.Run("back", "back", "back", "tap Start game", "tap 2 View results"));
        }

        [Fact]
        public void Job15_TheProfileShowsTheDataFollowsTheLanguageAndKeepsTheSoundSwitch()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            var profile = s.Run("menu", "tap Profile");
            // Each profile label is followed by its value, and the nickname is shown with a
            // leading #.
            Assert.Contains("Maria Papadopoulou" + NL + "Group" + NL + "Athens School" + NL + "Subgroup" + NL + "Class A1" + NL + "PIN" + NL + "ST001" + NL + "Nickname" + NL + "#MARIA", profile);

            // Picking Greek translates the profile buttons and the school name, and the side menu
            // follows.
            var greek = s.Run("pick EL");
            Assert.Contains("[Αλλαγή κωδικού]", greek);
            Assert.Contains("Σχολείο Αθηνών", greek);
            Assert.Contains("row 1: image: icon_survey.png | Έρευνες", s.Run("menu"));

            // The sound switch is turned off; after restart the menu is still Greek, so Profile is
            // reached under its Greek name and the switch is still off.
            s.Run("back", "switch 1 off");
            Assert.Contains("switch 1: off", s.Run("restart", "menu", "tap Προφίλ"));
        }

        [Fact]
        public async Task Job16_EachProfileChangeIsSavedAndReturnsToTheProfile()
        {
            using var s = new Session();
            s.LogIn("ST003", "pass3");
            s.Run("menu", "tap Profile");
            // Each change page saves and returns to the profile.
            Assert.Contains("=== Profile", s.Run("tap Change password", "type 1 newpass", "tap Save"));
            // nik is stored and shown as NIK.
            Assert.Contains("#NIK" + NL, s.Run("tap Change nickname", "type 1 nik", "tap Save"));
            Assert.Contains("=== Profile", s.Run("tap Change hero", "tap girl.png", "tap Save"));
            Assert.Contains("=== Profile", s.Run("tap Change hair colour", "tap #808080", "tap Save"));

            // Reading the profile with newpass shows the password change reached the service,
            // along with the other three changes.
            var json = await s.Call(HttpMethod.Get, "api/student/profile/culture/student/2/3", "", "ST003", "newpass").Content.ReadAsStringAsync();
            Assert.Contains("\"Username\":\"NIK\"", json);
            Assert.Contains("\"HeroImage\":2", json);
            Assert.Contains("\"HairColor\":\"#808080\"", json);
        }

        [Fact]
        public void Job17_LogoutClearsTheStoredLoginAndShowsLogin()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            Assert.Contains("=== Login", s.Run("menu", "tap Log out"));
            // Log out clears the login flag and the PIN, so restart stays on Login.
            Assert.False(Settings.IsLogged);
            Assert.Equal("", Settings.PinNumber);
            Assert.Contains("=== Login", s.Run("restart"));
        }

        [Fact]
        public void Job18_OfflineTheGuardedActionsOpenNoNetworkConnectionUntilOnlineAgain()
        {
            using var s = new Session();
            s.LogIn("ST001", "pass1");
            s.Run("offline");
            // Each pass starts with back, which leaves the previous NoNetworkConnection page
            // before the next tile is tapped.
            foreach (var tile in new[] { "News", "Surveys", "Game" })
                Assert.Contains("=== NoNetworkConnection", s.Run("back", "tap " + tile));

            // Try again while still offline only alerts and keeps the page.
            Assert.Contains("alert: Information: No internet connection", s.Run("tap Try again"));
            Assert.Contains("=== NoNetworkConnection", s.Screen);
            // Once online again, Try again returns to the dashboard.
            Assert.Contains("=== Dashboard", s.Run("online", "tap Try again"));
        }
    }
}
