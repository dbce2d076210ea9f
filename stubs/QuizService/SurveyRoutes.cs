// Stand-in for the REST service the IxvoVel app talks to: surveys, their questions, the
// students' answers and the answer statistics.
namespace QuizService;

public record SurveyAnswerBody(int StudentID, int SurveyID, int SurveyExerciseID, int QuestionID, string? Answer);

public static class SurveyRoutes
{
    public static void Map(WebApplication app, Store db)
    {
        app.MapGet("api/studentsurvey/culture/student/{loc:int}/{studentID:int}", (int loc, int studentID) =>
            db.Student(studentID) == null ? Results.NotFound() : Results.Ok(db.Surveys.Select(s =>
            {
                var answered = s.Questions.Count(q => db.Answered(studentID, s, q));
                return new
                {
                    s.SurveyID,
                    StartDate = Store.Day(s.StartDate),
                    EndDate = Store.Day(s.EndDate),
                    s.IsEnabled,
                    s.Image,
                    SurveyTitle = s.Title.In(loc),
                    SurveyDescription = s.Description.In(loc),
                    Status = answered == s.Questions.Count ? "Completed" : Store.ByDate(s.StartDate, s.EndDate),
                    Result = (decimal)answered,
                    s.ShowStats,
                };
            }).ToList()));

        app.MapGet("api/studentsurvey/culture/survey/student/{loc:int}/{surveyID:int}/{studentID:int}", (int loc, int surveyID, int studentID) =>
        {
            if (db.Survey(surveyID) is not { } survey || db.Student(studentID) == null) return Results.NotFound();
            var next = survey.Questions.FirstOrDefault(q => !db.Answered(studentID, survey, q));
            var count = survey.Questions.Count;
            return Results.Ok(new
            {
                survey.SurveyID,
                SurveyExerciseID = next?.ExerciseID ?? 0,
                ExerciseType = next?.ExerciseType ?? 0,
                Question = next?.Text.In(loc) ?? "",
                QuestionID = next?.QuestionID ?? 0,
                NumberOfQuestions = count,
                CurrentQuestion = next == null ? count : survey.Questions.Count(q => db.Answered(studentID, survey, q)) + 1,
                SurveyTitle = survey.Title.In(loc),
                IsFinished = next == null,
            });
        });

        app.MapGet("api/studentsurvey/culture/exercisetype/question/{loc:int}/{exerciseType:int}/{questionID:int}", (int loc, int exerciseType, int questionID) =>
            db.Surveys.SelectMany(s => s.Questions).FirstOrDefault(q => q.QuestionID == questionID && q.ExerciseType == exerciseType) is { } question
                ? Results.Ok(question.Answers.Select(a => new
                {
                    question.QuestionID, question.ExerciseType, a.AnswerID, Answer = a.Text.In(loc), a.Image, IsSelected = false, HasImage = a.Image != "",
                }).ToList())
                : Results.NotFound());

        app.MapPost("api/StudentSurvey", (SurveyAnswerBody b) =>
        {
            var survey = db.Survey(b.SurveyID);
            var question = survey?.Questions.FirstOrDefault(q => q.QuestionID == b.QuestionID);
            if (survey == null || question == null || db.Student(b.StudentID) == null) return Results.NotFound();
            if (db.Answered(b.StudentID, survey, question)) return Server.AlreadyAnswered();
            if (Store.Choice(b.Answer, question) == null) return Results.BadRequest();
            db.SurveyAnswers.Add(new SurveyAnswer { StudentID = b.StudentID, SurveyID = survey.SurveyID, QuestionID = question.QuestionID, Answer = b.Answer ?? "" });
            return Results.Ok();
        });

        // Statistics: how many stored answers chose each answer, out of the students who answered the question.
        List<object> Stats(Survey s, Question q, int loc)
        {
            var given = db.SurveyAnswers.Where(a => a.SurveyID == s.SurveyID && a.QuestionID == q.QuestionID).ToList();
            var total = given.Select(a => a.StudentID).Distinct().Count();
            return q.Answers.Select(a => (object)new
            {
                s.SurveyID,
                q.QuestionID,
                SurveyExerciseID = q.ExerciseID,
                a.AnswerID,
                Answer = a.Text.In(loc),
                Question = q.Text.In(loc),
                NumberOfAnswers = given.Count(g => Store.Ids(g.Answer)?.Contains(a.AnswerID) == true),
                TotalAnswers = total,
            }).ToList();
        }

        app.MapGet("api/studentsurvey/stats/culture/survey/question/exercise/{loc:int}/{surveyID:int}/{questionID:int}/{exerciseID:int}", (int loc, int surveyID, int questionID, int exerciseID) =>
            db.Survey(surveyID) is { } survey && survey.Questions.FirstOrDefault(q => q.QuestionID == questionID && q.ExerciseID == exerciseID) is { } question
                ? Results.Ok(Stats(survey, question, loc))
                : Results.NotFound());

        app.MapGet("api/studentsurvey/statsfromid/culture/survey/{loc:int}/{surveyID:int}", (int loc, int surveyID) =>
            db.Survey(surveyID) is { } survey
                ? Results.Ok(survey.Questions.SelectMany(q => Stats(survey, q, loc)).ToList())
                : Results.NotFound());
    }
}
