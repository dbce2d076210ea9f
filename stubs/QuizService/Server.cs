// Stand-in for the REST service the IxvoVel app talks to: builds the web app, its JSON
// settings, the Basic sign-in check and the routes. Each Build has its own fresh state.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace QuizService;

/// <summary>Marks a route that needs no sign-in.</summary>
public sealed class OpenRoute { }

public static class Server
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => UseAppJson(o.SerializerOptions));
        var app = builder.Build();

        var store = Store.Load(UseAppJson(new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip }));
        var gate = new SemaphoreSlim(1, 1); // one request at a time touches the store

        app.UseRouting();
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                var endpoint = ctx.GetEndpoint();
                if (endpoint != null && endpoint.Metadata.GetMetadata<OpenRoute>() == null)
                {
                    var student = SignedIn(store, ctx.Request.Headers.Authorization);
                    if (student == null) { ctx.Response.StatusCode = 401; return; }
                    ctx.Items["student"] = student;
                }
                await next(ctx);
            }
            finally { gate.Release(); }
        });

        AccountRoutes.Map(app, store);
        GameRoutes.Map(app, store);
        SurveyRoutes.Map(app, store);
        return app;
    }

    /// <summary>PascalCase names as in the app's models, enums by name, bodies read ignoring case.</summary>
    static JsonSerializerOptions UseAppJson(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null;
        o.PropertyNameCaseInsensitive = true;
        o.Converters.Add(new JsonStringEnumConverter());
        o.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All); // Greek stays readable
        return o;
    }

    /// <summary>The enabled student of a "Basic base64(PIN:password)" header, or null.</summary>
    static Student? SignedIn(Store store, string? header)
    {
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
            var colon = pair.IndexOf(':');
            return colon < 0 ? null : store.SignIn(pair[..colon], pair[(colon + 1)..]);
        }
        catch (FormatException) { return null; }
    }

    /// <summary>The student who signed in for this request.</summary>
    public static Student Me(HttpContext ctx) => (Student)ctx.Items["student"]!;

    public static RouteHandlerBuilder Open(this RouteHandlerBuilder route) => route.WithMetadata(new OpenRoute());

    /// <summary>302: the answer was already given.</summary>
    public static IResult AlreadyAnswered() => Results.StatusCode(302);
}
