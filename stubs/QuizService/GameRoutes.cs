// Stand-in for the REST service the IxvoVel app talks to: games, their levels and questions,
// the students' answers and level results, the scoreboard and the prizes.
namespace QuizService;

public record GameAnswerBody(int StudentID, int QuizID, int LevelID, int ExerciseID, int QuestionID, string? Answer);
public record LevelBody(int StudentID, int LevelID);

public static class GameRoutes
{
    public static void Map(WebApplication app, Store db)
    {
        // The next question of a level for a student
        app.MapGet("api/GameNextQuestion/culture/level/student/{loc:int}/{levelID:int}/{studentID:int}", (int loc, int levelID, int studentID) =>
        {
            if (db.Level(levelID) is not { } level || db.Student(studentID) == null) return Results.NotFound();
            var next = level.Questions.FirstOrDefault(q => !db.Answered(studentID, q));
            var count = level.Questions.Count;
            return Results.Ok(new
            {
                db.GameOf(level).QuizID,
                level.LevelID,
                LevelTitle = level.Name.In(loc),
                ExerciseID = next?.ExerciseID ?? 0,
                ExerciseType = next?.ExerciseType ?? 0,
                QuestionID = next?.QuestionID ?? 0,
                Question = next?.Text.In(loc) ?? "",
                NumberOfQuestions = count,
                CurrentQuestion = next == null ? count : level.Questions.Count(q => db.Answered(studentID, q)) + 1,
                IsFinished = next == null,
            });
        });

        app.MapGet("api/GameNextQuestion/culture/exercisetype/question/{loc:int}/{exerciseType:int}/{questionID:int}", (int loc, int exerciseType, int questionID) =>
            db.Levels.SelectMany(l => l.Questions).FirstOrDefault(q => q.QuestionID == questionID && q.ExerciseType == exerciseType) is { } question
                ? Results.Ok(question.Answers.Select(a => new { a.AnswerID, Answer = a.Text.In(loc) }).ToList())
                : Results.NotFound());

        app.MapPost("api/GameNextQuestion", (GameAnswerBody b) =>
        {
            var level = db.Levels.FirstOrDefault(l => l.Questions.Any(q => q.QuestionID == b.QuestionID));
            if (level == null || db.Student(b.StudentID) == null) return Results.NotFound();
            var question = level.Questions.First(q => q.QuestionID == b.QuestionID);
            if (db.Answered(b.StudentID, question)) return Server.AlreadyAnswered();
            if (Store.Choice(b.Answer, question) is not { } chosen) return Results.BadRequest();
            var correct = chosen.SetEquals(question.Answers.Where(a => a.IsCorrect).Select(a => a.AnswerID));
            db.GameAnswers.Add(new GameAnswer
            {
                StudentID = b.StudentID, LevelID = level.LevelID, QuestionID = question.QuestionID, Answer = b.Answer ?? "",
                IsCorrect = correct, Points = correct ? question.Points : 0, Timestamp = DateTime.Now,
            });
            return Results.Ok();
        });

        app.MapPost("api/GameNextQuestion/finishlevel", (LevelBody b) =>
        {
            if (db.Level(b.LevelID) is not { } level || db.Student(b.StudentID) == null) return Results.NotFound();
            var answers = db.AnswersOf(b.StudentID, level);
            if (answers.Count < level.Questions.Count) return Results.BadRequest();
            db.LevelResults.RemoveAll(r => r.StudentID == b.StudentID && r.LevelID == level.LevelID);
            db.LevelResults.Add(new LevelResult { StudentID = b.StudentID, LevelID = level.LevelID, Result = answers.Sum(a => a.Points), Timestamp = DateTime.Now });
            return Results.Ok();
        });

        app.MapGet("api/GameNextQuestion/levelresults/culture/level/student/{loc:int}/{levelID:int}/{studentID:int}", (int loc, int levelID, int studentID) =>
        {
            if (db.Level(levelID) is not { } level || db.Result(studentID, levelID) is not { } result) return Results.NotFound();
            var answers = db.AnswersOf(studentID, level);
            int correct = answers.Count(a => a.IsCorrect), count = level.Questions.Count;
            return Results.Ok(new
            {
                LevelName = level.Name.In(loc),
                CorrectAnswers = correct,
                InCorrectAnswers = answers.Count - correct,
                NumberOfQuestions = count,
                result.Result,
                Status = correct * 100 >= count * 80 ? "Excellent" : correct * 100 >= count * 50 ? "Good" : "Average",
            });
        });

        // Games and levels
        app.MapGet("api/game/culture/student/{loc:int}/{studentID:int}", (int loc, int studentID) =>
            db.Student(studentID) == null ? Results.NotFound() : Results.Ok(db.Games.Select(g => new
            {
                g.QuizID,
                GameName = g.Name.In(loc),
                GameDescription = g.Description.In(loc),
                StartDate = Store.Day(g.StartDate),
                EndDate = Store.Day(g.EndDate),
                Status = g.Levels.All(l => db.Result(studentID, l.LevelID) != null) ? "Completed" : Store.ByDate(g.StartDate, g.EndDate),
            }).ToList()));

        app.MapGet("api/level/culture/quiz/student/{loc:int}/{quizID:int}/{studentID:int}", (int loc, int quizID, int studentID) =>
        {
            if (db.Game(quizID) is not { } game || db.Student(studentID) == null) return Results.NotFound();
            var byDate = Store.ByDate(game.StartDate, game.EndDate);
            var firstOpen = game.Levels.FirstOrDefault(l => db.Result(studentID, l.LevelID) == null);
            return Results.Ok(game.Levels.Select(l => new
            {
                l.LevelID,
                LevelName = l.Name.In(loc),
                Status = byDate == "LockedbyDate" ? "Locked"
                    : db.Result(studentID, l.LevelID) != null ? "Completed"
                    : byDate == "Expired" ? "Expired"
                    : l == firstOpen ? "Available" : "Locked",
            }).ToList());
        });

        // Scoreboard and prizes
        app.MapGet("api/game/results/culture/quiz/{loc:int}/{quizID:int}", (int quizID) =>
            db.Game(quizID) is { } game
                ? Results.Ok(db.Ranking(game).Select((r, i) => new
                {
                    ID = i + 1,
                    WinnerID = r.Student.StudentID,
                    WinnerFullName = r.Student.Name + " " + r.Student.Surname,
                    WinnerImage = r.Student.HeroImage,
                    WinnerHairColor = r.Student.HairColor,
                    UserName = r.Student.Username,
                    GameResults = r.Sum,
                    FinalTimestamp = Store.Stamp(r.Last),
                    Position = (i + 1).ToString(),
                    Score = Store.Number(r.Sum),
                }).ToList())
                : Results.NotFound());

        app.MapGet("api/game/prizes/culture/quiz/{loc:int}/{quizID:int}", (int loc, int quizID) =>
        {
            if (db.Game(quizID) is not { } game) return Results.NotFound();
            var ranking = db.Ranking(game);
            return Results.Ok(game.Prizes.OrderBy(p => p.Place).Select(p =>
            {
                var w = p.Place >= 1 && p.Place <= ranking.Count ? ranking[p.Place - 1] : null;
                return new
                {
                    p.PrizeID,
                    PrizeName = p.Name.In(loc),
                    PrizeImage = p.Image,
                    WinnerID = w?.Student.StudentID ?? 0,
                    WinnerFullName = w == null ? "" : w.Student.Name + " " + w.Student.Surname,
                    UserName = w?.Student.Username ?? "",
                    WinnerImage = w?.Student.HeroImage ?? 0,
                    WinnerHairColor = w?.Student.HairColor ?? "",
                    Score = w == null ? "" : Store.Number(w.Sum),
                };
            }).ToList());
        });

        app.MapGet("api/game/prize/culture/{loc:int}/{prizeID:int}", (int loc, int prizeID) =>
            db.Games.SelectMany(g => g.Prizes).FirstOrDefault(p => p.PrizeID == prizeID) is { } p
                ? Results.Ok(new { p.PrizeID, PrizeTitle = p.Name.In(loc), PrizeImage = p.Image, PrizeDescription = p.Description.In(loc) })
                : Results.NotFound());
    }
}
