using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Net.Http;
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

        public AppFixture()
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=postgres;Username=settlement;Password=settlement"))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS settlementrules_test WITH (FORCE)", connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE settlementrules_test", connection).ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection",
                "Host=127.0.0.1;Port=5432;Database=settlementrules_test;Username=settlement;Password=settlement");
            Factory = new WebApplicationFactory<Program>();
            Factory.CreateClient().Dispose();
        }

        public IServiceScope Scope() => Factory.Services.CreateScope();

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
            Assert.Equal(System.Net.HttpStatusCode.Redirect, register.StatusCode);
            return client;
        }

        /// <summary>
        /// GETs the form page for its antiforgery token, then posts the fields with it.
        /// </summary>
        public static async Task<HttpResponseMessage> PostForm(HttpClient client, string formUrl, string postUrl, Dictionary<string, string> fields)
        {
            var page = await client.GetStringAsync(formUrl);
            fields["__RequestVerificationToken"] = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await client.PostAsync(postUrl, new FormUrlEncodedContent(fields));
        }

        public void Dispose() => Factory.Dispose();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
