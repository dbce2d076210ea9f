// Stand-in for the REST service the IxvoVel app talks to: sign-in, students, news, settings,
// device registration, account requests, contact messages and start actions.
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;

namespace QuizService;

public record LoginBody(string? PinNumber, string? Password);
public record StudentBody(int StudentID, string? Username, string? Password, string? HairColor, int HeroImage);

public static class AccountRoutes
{
    public static void Map(WebApplication app, Store db)
    {
        // Sign-in
        app.MapPost("api/login", (LoginBody b) =>
            db.SignIn(b.PinNumber, b.Password) == null ? Results.Unauthorized() : Results.Ok()).Open();

        app.MapPost("api/login/student", (LoginBody b) => db.SignIn(b.PinNumber, b.Password) is { } s
            ? Results.Ok(new[] { StudentModel(s) })
            : Results.Unauthorized()).Open();

        app.MapPost("api/Action", ([FromBody] JsonElement action) => { db.Actions.Add(action.Clone()); return Results.Ok(); });
        app.MapPost("api/Contact", (ContactMessage m) => { db.Contacts.Add(m); return Results.Ok(); });

        // News
        object News(NewsItem n, int loc, int studentID) => new
        {
            n.NewID,
            NewTitle = n.Title.In(loc),
            NewDescription = n.Description.In(loc),
            SentDate = Store.Day(n.SentDate),
            Status = db.NewsReads.Any(r => r.NewID == n.NewID && r.StudentID == studentID) ? "Read" : "Sent",
        };

        app.MapGet("api/studentnews/culture/student/{loc:int}/{studentID:int}", (int loc, int studentID) =>
            db.Student(studentID) == null ? Results.NotFound() : Results.Ok(db.News.Select(n => News(n, loc, studentID)).ToList()));

        app.MapGet("api/studentnews/culture/new/student/{loc:int}/{newID:int}/{studentID:int}", (int loc, int newID, int studentID) =>
            db.News.FirstOrDefault(n => n.NewID == newID) is { } n && db.Student(studentID) != null
                ? Results.Ok(News(n, loc, studentID))
                : Results.NotFound());

        app.MapPut("api/studentnews/putnewstatus/{newID:int}", (int newID, HttpContext ctx) =>
        {
            if (!db.News.Any(n => n.NewID == newID)) return Results.NotFound();
            var me = Server.Me(ctx).StudentID;
            if (!db.NewsReads.Any(r => r.NewID == newID && r.StudentID == me)) db.NewsReads.Add(new NewsRead { StudentID = me, NewID = newID });
            return Results.Ok();
        });

        // Settings
        object Setting(Setting s, int loc) => new { s.SettingsID, s.Label, s.IsEnabled, Description = s.Description.In(loc), Title = s.Title.In(loc) };

        app.MapGet("api/settings/getterms/culture/{loc:int}", (int loc) =>
            db.Settings.FirstOrDefault(s => s.Label == "terms") is { } terms ? Results.Ok(Setting(terms, loc)) : Results.NotFound());

        app.MapGet("api/settings/getregistrationsettings/culture/{loc:int}", (int loc) =>
            Results.Ok(db.Settings.Where(s => s.Label is "registration" or "version").Select(s => Setting(s, loc)).ToList())).Open();

        // Registration
        app.MapPost("api/registration/isregistered", (Registration r) =>
            db.Registrations.Any(x => x.DeviceID == r.DeviceID && x.UserID == r.UserID) ? Results.Ok() : Results.NotFound());

        app.MapPost("api/registration/postregistration", (Registration r) =>
        {
            r.RegistrationID = db.Registrations.Select(x => x.RegistrationID).DefaultIfEmpty().Max() + 1;
            r.Timestamp = Store.Stamp(DateTime.Now);
            db.Registrations.Add(r);
            return Results.Ok();
        });

        app.MapPost("api/registration/applicationregistration", (AccountRequest r) =>
        {
            if (db.AccountRequests.Any(x => string.Equals(x.Email, r.Email, StringComparison.OrdinalIgnoreCase))) return Results.Conflict();
            db.AccountRequests.Add(r);
            return Results.Ok();
        }).Open();

        // Student
        IResult Change(int id, Action<Student> change)
        {
            if (db.Student(id) is not { } s) return Results.NotFound();
            change(s);
            return Results.Ok();
        }

        app.MapPut("api/student/{id:int}", (int id, StudentBody b) => Change(id, s => s.Username = b.Username ?? ""));
        app.MapPut("api/student/postheroimage/{id:int}", (int id, StudentBody b) => Change(id, s => s.HeroImage = b.HeroImage));
        app.MapPut("api/student/putherohaircolor/{id:int}", (int id, StudentBody b) => Change(id, s => s.HairColor = b.HairColor ?? ""));
        app.MapPut("api/student/putpassword/{id:int}", (int id, StudentBody b) => Change(id, s => { s.Password = b.Password ?? ""; s.TempPassword = false; }));

        app.MapPost("api/student/checkusername", (StudentBody b) =>
        {
            var taken = db.Students.Any(s => s.StudentID != b.StudentID && string.Equals(s.Username, b.Username, StringComparison.OrdinalIgnoreCase));
            return taken ? Results.Conflict() : Results.Ok();
        });

        app.MapGet("api/student/profile/culture/student/{loc:int}/{id:int}", (int loc, int id) =>
        {
            if (db.Student(id) is not { } s) return Results.NotFound();
            var group = db.Groups.FirstOrDefault(g => g.GroupID == s.GroupID);
            var subGroup = group?.SubGroups.FirstOrDefault(g => g.SubGroupID == s.SubGroupID);
            return Results.Ok(new
            {
                s.StudentID, s.PinNumber, s.Username, s.Password, s.IsEnabled, s.Name, s.Surname, s.HairColor, s.HeroImage,
                GroupName = group?.Name.In(loc) ?? "",
                SubGroupsName = subGroup?.Name.In(loc) ?? "",
            });
        });
    }

    static object StudentModel(Student s) => new
    {
        s.StudentID, s.PinNumber, s.Username, s.Password, s.IsEnabled, s.Name, s.Surname,
        s.Mappings, s.GroupID, s.HairColor, s.HeroImage, s.TempPassword,
    };
}
