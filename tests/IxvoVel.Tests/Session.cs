using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using IxvoVel.Helpers;
using IxvoVel.ViewModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Connectivity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxvoVel.Tests
{
    /// <summary>
    /// A fresh service stand-in on a free loopback port with the app pointed at it, the stored
    /// settings of a phone that was never logged in, and the phone stand-in running the app.
    /// </summary>
    public sealed class Session : IDisposable
    {
        readonly WebApplication service;

        public Phone.Phone Phone { get; private set; }
        public string Screen { get; private set; }
        public string Address { get; }
        public List<string> Requests { get; } = new List<string>();

        public Session(string language = "en", string platform = "Android", bool phone = true)
        {
            // Port 0 makes the system choose a free port; the real address is read back once the
            // server has started.
            service = QuizService.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            // The lock is needed because requests are added on server threads while Count reads
            // the list from the test thread.
            service.Use(async (context, next) =>
            {
                lock (Requests)
                    Requests.Add(context.Request.Method + " " + context.Request.Path);
                await next(context);
            });
            service.StartAsync().GetAwaiter().GetResult();
            Address = service.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            typeof(App).Assembly.GetType("IxvoVel.Constants").GetField("BaseUri").SetValue(null, Address);

            new StudentLoginViewModel().Logout();
            Settings.Language = language;
            Settings.SoundEnabled = true;
            CrossConnectivity.Current.IsConnected = true;
            CultureHelper.SetLocale(language);
            if (phone)
                Start(platform);
        }

        public void Start(string platform = "Android")
        {
            Phone = new Phone.Phone(platform);
            // An empty command captures the app's first screen.
            Screen = Phone.Run("");
        }

        /// <summary>
        /// Runs the commands in turn and returns everything they printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            var all = new StringBuilder();
            foreach (var command in commands)
                all.Append(Screen = Phone.Run(command));
            return all.ToString();
        }

        public string LogIn(string pin, string password) => Run("type 1 " + pin, "type 2 " + password, "tap Connect");

        public int Count(string request)
        {
            lock (Requests)
                return Requests.Count(r => string.Equals(r, request, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A call to the service as another device would make it, signed in as the given student.
        /// </summary>
        public HttpResponseMessage Call(HttpMethod method, string route, string json, string pin, string password)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, Address + route) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
                // Basic credentials are the base64 form of "pin:password".
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(pin + ":" + password)));
                return client.SendAsync(request).GetAwaiter().GetResult();
            }
        }

        public void Dispose()
        {
            // Phone is null if the session was created with phone false and Start was never
            // called.
            Phone?.Dispose();
            service.StopAsync().GetAwaiter().GetResult();
        }
    }
}
