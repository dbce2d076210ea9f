// Stand-in for the REST service the IxvoVel app talks to: the data it holds, seeded from
// data.json, and the small queries the routes share. Everything lives in memory.
using System.Globalization;
using System.Text.Json;

namespace QuizService;

/// <summary>A text the app shows, held in Greek and English.</summary>
public class Text
{
    public string El { get; set; } = "";
    public string En { get; set; } = "";

    /// <summary>The text for the app's {loc}: 2 is English, 1 is Greek.</summary>
    public string In(int loc) => loc == 2 ? En : El;
}

public class Student
{
    public int StudentID { get; set; }
    public string PinNumber { get; set; } = "";
    public string Password { get; set; } = "";
    public string Username { get; set; } = "";
    public bool IsEnabled { get; set; }
    public string Name { get; set; } = "";
    public string Surname { get; set; } = "";
    public string Mappings { get; set; } = "";
    public int GroupID { get; set; }
    public int SubGroupID { get; set; }
    public string HairColor { get; set; } = "";
    public int HeroImage { get; set; }
    public bool TempPassword { get; set; }
}

public class Group
{
    public int GroupID { get; set; }
    public Text Name { get; set; } = new();
    public List<SubGroup> SubGroups { get; set; } = new();
}

public class SubGroup
{
    public int SubGroupID { get; set; }
    public Text Name { get; set; } = new();
}

public class Setting
{
    public int SettingsID { get; set; }
    public string Label { get; set; } = "";
    public bool IsEnabled { get; set; }
    public Text Title { get; set; } = new();
    public Text Description { get; set; } = new();
}

public class NewsItem
{
    public int NewID { get; set; }
    public Text Title { get; set; } = new();
    public Text Description { get; set; } = new();
    public DateTime SentDate { get; set; }
}

public class Answer
{
    public int AnswerID { get; set; }
    public Text Text { get; set; } = new();
    public bool IsCorrect { get; set; }
    public string Image { get; set; } = "";
}

/// <summary>A game or survey question. For a survey, ExerciseID is its SurveyExerciseID.</summary>
public class Question
{
    public int QuestionID { get; set; }
    public int ExerciseID { get; set; }
    public int ExerciseType { get; set; }
    public Text Text { get; set; } = new();
    public decimal Points { get; set; }
    public List<Answer> Answers { get; set; } = new();
}

public class Level
{
    public int LevelID { get; set; }
    public Text Name { get; set; } = new();
    public List<Question> Questions { get; set; } = new();
}

public class Prize
{
    public int PrizeID { get; set; }
    public int Place { get; set; }
    public Text Name { get; set; } = new();
    public string Image { get; set; } = "";
    public Text Description { get; set; } = new();
}

public class Game
{
    public int QuizID { get; set; }
    public Text Name { get; set; } = new();
    public Text Description { get; set; } = new();
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public List<Level> Levels { get; set; } = new();
    public List<Prize> Prizes { get; set; } = new();
}

public class Survey
{
    public int SurveyID { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsEnabled { get; set; }
    public string Image { get; set; } = "";
    public Text Title { get; set; } = new();
    public Text Description { get; set; } = new();
    public bool ShowStats { get; set; }
    public List<Question> Questions { get; set; } = new();
}

public class GameAnswer
{
    public int StudentID { get; set; }
    public int LevelID { get; set; }
    public int QuestionID { get; set; }
    public string Answer { get; set; } = "";
    public bool IsCorrect { get; set; }
    public decimal Points { get; set; }
    public DateTime Timestamp { get; set; }
}

public class LevelResult
{
    public int StudentID { get; set; }
    public int LevelID { get; set; }
    public decimal Result { get; set; }
    public DateTime Timestamp { get; set; }
}

public class SurveyAnswer
{
    public int StudentID { get; set; }
    public int SurveyID { get; set; }
    public int QuestionID { get; set; }
    public string Answer { get; set; } = "";
}

public class NewsRead
{
    public int StudentID { get; set; }
    public int NewID { get; set; }
}

/// <summary>A device registration, as the app's RegistrationModel sends it.</summary>
public class Registration
{
    public int RegistrationID { get; set; }
    public int UserID { get; set; }
    public string? DeviceModel { get; set; }
    public string? Version { get; set; }
    public string? VersionNumber { get; set; }
    public string? Platform { get; set; }
    public string? IpAddress { get; set; }
    public string? DeviceID { get; set; }
    public string? Tag { get; set; }
    public string? Type { get; set; }
    public string? Timestamp { get; set; }
}

public record AccountRequest(string? Email, int LanguageID);
public record ContactMessage(int StudentID, string? Message);

/// <summary>A student's place in a game's scoreboard.</summary>
public record Rank(Student Student, decimal Sum, DateTime Last);

public class Store
{
    public List<Group> Groups { get; set; } = new();
    public List<Student> Students { get; set; } = new();
    public List<Setting> Settings { get; set; } = new();
    public List<NewsItem> News { get; set; } = new();
    public List<Game> Games { get; set; } = new();
    public List<Survey> Surveys { get; set; } = new();

    // What the students and devices did; seeded in part, then grown by the routes.
    public List<GameAnswer> GameAnswers { get; set; } = new();
    public List<LevelResult> LevelResults { get; set; } = new();
    public List<SurveyAnswer> SurveyAnswers { get; set; } = new();
    public List<NewsRead> NewsReads { get; set; } = new();
    public List<Registration> Registrations { get; set; } = new();
    public List<AccountRequest> AccountRequests { get; set; } = new();
    public List<ContactMessage> Contacts { get; set; } = new();
    public List<JsonElement> Actions { get; set; } = new();

    public static Store Load(JsonSerializerOptions options) =>
        JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), options)
        ?? throw new InvalidDataException("data.json is empty");

    /// <summary>The enabled student of this PIN (any case) and password (exact), or null.</summary>
    public Student? SignIn(string? pin, string? password) => Students.FirstOrDefault(s =>
        s.IsEnabled && string.Equals(s.PinNumber, pin, StringComparison.OrdinalIgnoreCase) && s.Password == password);

    public Student? Student(int id) => Students.FirstOrDefault(s => s.StudentID == id);
    public Game? Game(int id) => Games.FirstOrDefault(g => g.QuizID == id);
    public Survey? Survey(int id) => Surveys.FirstOrDefault(s => s.SurveyID == id);
    public IEnumerable<Level> Levels => Games.SelectMany(g => g.Levels);
    public Level? Level(int id) => Levels.FirstOrDefault(l => l.LevelID == id);
    public Game GameOf(Level level) => Games.First(g => g.Levels.Contains(level));

    public LevelResult? Result(int studentID, int levelID) =>
        LevelResults.FirstOrDefault(r => r.StudentID == studentID && r.LevelID == levelID);

    public bool Answered(int studentID, Question q) =>
        GameAnswers.Any(a => a.StudentID == studentID && a.QuestionID == q.QuestionID);

    public List<GameAnswer> AnswersOf(int studentID, Level level) =>
        GameAnswers.Where(a => a.StudentID == studentID && level.Questions.Any(q => q.QuestionID == a.QuestionID)).ToList();

    public bool Answered(int studentID, Survey s, Question q) =>
        SurveyAnswers.Any(a => a.StudentID == studentID && a.SurveyID == s.SurveyID && a.QuestionID == q.QuestionID);

    /// <summary>Students with a level result in the game: highest sum first, ties by earlier latest result.</summary>
    public List<Rank> Ranking(Game game) => LevelResults
        .Where(r => game.Levels.Any(l => l.LevelID == r.LevelID) && Student(r.StudentID) != null)
        .GroupBy(r => r.StudentID)
        .Select(g => new Rank(Student(g.Key)!, g.Sum(r => r.Result), g.Max(r => r.Timestamp)))
        .OrderByDescending(r => r.Sum).ThenBy(r => r.Last)
        .ToList();

    /// <summary>Status of something open between two dates, compared with today.</summary>
    public static string ByDate(DateTime start, DateTime end) =>
        DateTime.Today < start.Date ? "LockedbyDate" : DateTime.Today > end.Date ? "Expired" : "Available";

    public static string Day(DateTime d) => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    public static string Stamp(DateTime d) => d.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    public static string Number(decimal d) => d.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>The answer ids of "3" or "3,7,12"; null when any part is not a number.</summary>
    public static HashSet<int>? Ids(string? answer)
    {
        var ids = new HashSet<int>();
        foreach (var part in (answer ?? "").Split(','))
        {
            if (!int.TryParse(part.Trim(), out var id)) return null;
            ids.Add(id);
        }
        return ids;
    }

    /// <summary>The chosen ids when they are answers of the question (exactly one for single choice); else null.</summary>
    public static HashSet<int>? Choice(string? answer, Question q)
    {
        var ids = Ids(answer);
        if (ids == null || ids.Any(id => !q.Answers.Any(a => a.AnswerID == id))) return null;
        return q.ExerciseType == 1 && ids.Count != 1 ? null : ids;
    }
}
