/*
 * A shared test host. The constructor starts or reuses the Bank3D program on port 5005, recreates
 * the test database, points the app at it through environment variables and starts the app once.
 * Tests then take scopes, anonymous clients or a newly registered staff client from it.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace SettlementRules.Tests
{
    /// <summary>
    /// The program as it is wired, on a PostgreSQL database of its own created fresh for the run.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public WebApplicationFactory<Program> Factory { get; }
        /// <summary>
        /// This is null when a Bank3D server was already listening, so Dispose leaves running a
        /// server it did not start.
        /// </summary>
        private readonly Process _bank3D;

        public AppFixture()
        {
            _bank3D = StartBank3D();
            // This uses the postgres maintenance database, since a database cannot be dropped over
            // its own connection. FORCE ends any sessions left from an earlier run.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=postgres;Username=settlement;Password=settlement"))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS settlementrules_test WITH (FORCE)", connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE settlementrules_test", connection).ExecuteNonQuery();
            }
            // These are set before the factory is built, so the app's configuration reads them.
            // The double underscore maps to ConnectionStrings:DefaultConnection.
            Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection", Database.ConnectionString);
            // The tests run the verification jobs themselves; Hangfire's own schedule never fires here.
            Environment.SetEnvironmentVariable("PaymentVerificationCron", Hangfire.Cron.Never());
            Factory = new WebApplicationFactory<Program>();
            // The first CreateClient starts the host, so startup happens, and can fail, here
            // rather than in the first test.
            Factory.CreateClient().Dispose();
        }

        public IServiceScope Scope() => Factory.Services.CreateScope();

        /// <summary>
        /// Redirects are not followed, so tests see 302 and 401 answers as they are. The client
        /// keeps its cookies between calls.
        /// </summary>
        public HttpClient Anonymous() => Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>
        /// A client signed in as a newly registered user, through the Identity pages.
        /// </summary>
        public async Task<HttpClient> SignedIn()
        {
            var client = Anonymous();
            var email = $"staff{Guid.NewGuid():N}@example.com";
            var register = await PostForm(client, "/Identity/Account/Register", "/Identity/Account/Register", new Dictionary<string, string>
            {
                ["Input.Email"] = email, ["Input.Password"] = "Passw0rd!", ["Input.ConfirmPassword"] = "Passw0rd!"
            });
            // A redirect means the registration was accepted; later calls rely on the cookies this
            // client kept from it.
            Assert.Equal(System.Net.HttpStatusCode.Redirect, register.StatusCode);
            return client;
        }

        /// <summary>
        /// GETs the form page for its antiforgery token, then posts the fields with it.
        /// </summary>
        public static async Task<HttpResponseMessage> PostForm(HttpClient client, string formUrl, string postUrl, Dictionary<string, string> fields)
        {
            var page = await client.GetStringAsync(formUrl);
            // The pattern expects the attributes in exactly this order, and an empty token is
            // posted if nothing matches. The caller's dictionary gains the token field.
            fields["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await client.PostAsync(postUrl, new FormUrlEncodedContent(fields));
        }

        /// <summary>
        /// Starts the Bank3D stand-in on 127.0.0.1:5005 unless one already answers there.
        /// </summary>
        private static Process StartBank3D()
        {
            if (Answers()) return null;
            // This walks up from the test output folder to the one holding SettlementRules.slnx.
            // The project must already be built, because it runs with --no-build.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "SettlementRules.slnx"))) root = root.Parent;
            var process = Process.Start(new ProcessStartInfo("dotnet", $"run --no-build --project {Path.Combine(root.FullName, "stubs", "Bank3D")}") { UseShellExecute = false });
            // It polls every 200 ms for up to 100 tries, about 20 seconds, and returns the process
            // even if it never answers.
            for (var i = 0; i < 100 && !Answers(); i++) System.Threading.Thread.Sleep(200);
            return process;
        }

        private static bool Answers()
        {
            try
            {
                using var socket = new TcpClient("127.0.0.1", 5005);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            Factory.Dispose();
            // Kill(true) ends the whole process tree, including the program that dotnet run
            // started.
            _bank3D?.Kill(true);
        }
    }

    /// <summary>
    /// Every class marked [Collection("app")] shares one AppFixture, and xUnit runs their tests one
    /// after another.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
