/*
 * Checks that the portal sends an anonymous request to the Identity login page, and that a
 * signed-in user gets client pages as JSON. The paging test seeds clients through the service,
 * then compares the JSON's total, page count and item count with the live row count.
 */
using Microsoft.Extensions.DependencyInjection;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Models;
using System;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace SettlementRules.Tests
{
    [Collection("app")]
    public class SignInAndPagingTests
    {
        private readonly AppFixture _app;

        public SignInAndPagingTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public async Task AnonymousRequestGoesToTheLoginPage()
        {
            var response = await _app.Anonymous().GetAsync("/Client/GetClientsMoveToNextPage");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.StartsWith("/Identity/Account/Login", response.Headers.Location.PathAndQuery);
        }

        [Fact]
        public async Task SignedInUserPagesThroughClientsAsJson()
        {
            // The scope is disposed before the HTTP call, so the seeded clients exist before the
            // page is requested.
            using (var scope = _app.Scope())
            {
                var clients = scope.ServiceProvider.GetRequiredService<ICoreClient>();
                for (var i = 0; i < 21; i++)
                {
                    clients.CreateClient(new Client { Name = $"Paging client {Guid.NewGuid():N}" });
                }
            }
            // At least 21 clients now exist, so page 2 is never empty.
            var count = Database.Count("client");

            var client = await _app.SignedIn();
            var page = await client.GetFromJsonAsync<JsonElement>("/Client/GetClientsMoveToNextPage?page=2");

            Assert.Equal(count, page.GetProperty("dataSize").GetInt64());
            // pageSize is the number of pages, that is, the count divided by 20 and rounded up.
            Assert.Equal((long)Math.Ceiling(count / 20.0), page.GetProperty("pageSize").GetInt64());
            // Page 2 holds the rows after the first 20, up to 20 of them; for example, 25 clients
            // leave 5, and 45 or more fill it.
            Assert.Equal(Math.Min(20, count - 20), page.GetProperty("clients").GetArrayLength());
        }
    }
}
