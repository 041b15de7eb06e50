/*
 * End-to-end tests that drive the running app over HTTP as a merchant or a signed-in staff user,
 * then read its PostgreSQL tables to check what was stored. Each test builds its own client,
 * Bank3D client, rule and parties with a random rule code, so tests sharing one database never see
 * each other's rows. The usual order is: Rule sets up, Merchant gets a bearer token, Settle posts
 * a settlement. Then Amounts, Status and Database.Scalar check the split, the logged statuses and
 * the requery state, with Verify running a verification job on demand.
 */
using Microsoft.Extensions.DependencyInjection;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Utilities;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace SettlementRules.Tests
{
    /// <summary>
    /// The merchant API, the verification jobs and the report, with the Bank3D stand-in running.
    /// </summary>
    [Collection("app")]
    public class ApiTests
    {
        private readonly AppFixture _app;

        public ApiTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// This always gives ten digits, since the upper bound is exclusive. The Bank3D program
        /// under stubs reports an item PAID only for a ten-digit account with a bank code and a
        /// positive amount.
        /// </summary>
        private static string AccountNumber() => Random.Shared.NextInt64(1000000000, 9999999999).ToString();

        /// <summary>
        /// A client with a Bulk rule of the given share type and parties (percentage, flat, presettled); its
        /// deduction is the sum of the flat shares.
        /// </summary>
        private (Client client, string ruleCode) Rule(int shareType, params (decimal percentage, decimal flat, bool presettled)[] parties)
        {
            // All creation runs in one DI scope that is disposed on return. The rule code is the
            // first ten hex digits of a GUID.
            using var scope = _app.Scope();
            var services = scope.ServiceProvider;
            var unique = Guid.NewGuid().ToString("N").Substring(0, 10);
            var accounts = services.GetRequiredService<ICoreAccount>();
            // Each call makes a fresh account at bank 1; CreateAccount wraps the new entity in
            // ResponseObject.
            AccountDetails Account() => (AccountDetails)accounts.CreateAccount(new AccountDetails { AccountName = "Account", AccountNumber = AccountNumber(), Banks = new Banks { Id = 1 } }).ResponseObject;

            var client = services.GetRequiredService<ICoreClient>().CreateClient(new Client { Name = "Merchant " + unique });
            var gateway = services.GetRequiredService<ICoreBank3DClient>().CreateClient(new Bank3DClient { Name = "Gateway " + unique, ClientId = 77, ClientSecret = "secret", CorporateId = 88, PaymentType = "VENDOR" });
            // FlatShareDeduction is the sum of the parties' flat shares; for example, flats of 2,
            // 0 and 0 give 2.
            var rule = new RuleDetails { RuleName = "Rule " + unique, RuleCode = unique, AccountDetails = Account(), SettlementModeId = 1, SettlementShareTypeId = shareType, SettlementTimeId = 1, Client = client, Bank3DClient = gateway, FlatShareDeduction = parties.Sum(p => p.flat) };
            services.GetRequiredService<ICoreRuleDetail>().CreateRuleDetails(rule);
            foreach (var party in parties)
            {
                var participant = (Participants)services.GetRequiredService<ICoreParticipant>().CreateParticipant(new Participants { Name = "Party " + Guid.NewGuid().ToString("N"), AccountDetails = Account() }).ResponseObject;
                services.GetRequiredService<ICoreRuleParty>().CreateRuleParties(new RuleParties
                {
                    RuleDetails = rule, Participants = participant, PercentageShare = party.percentage, FlatShare = party.flat, IsPresettled = party.presettled, IsActive = true
                });
            }
            return (client, unique);
        }

        /// <summary>
        /// Share type 1 with shares of 10, 50 and 40 percent, the first one presettled, splits 1000
        /// into 100, 500 and 400.
        /// </summary>
        private (Client client, string ruleCode) PercentageRule() => Rule(1, (10, 0, true), (50, 0, false), (40, 0, false));

        private async Task<HttpClient> Merchant(Client merchant)
        {
            var http = _app.Anonymous();
            // The client proves itself with an HMAC of its code keyed with its secret. The token
            // is read from responseObject.Token.
            var answer = await (await http.PostAsJsonAsync("/api/token", new { ClientCode = merchant.Code, hmac = Util.ComputeHash(merchant.Code, merchant.SecretKey) })).Content.ReadFromJsonAsync<JsonElement>();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", answer.GetProperty("responseObject").GetProperty("Token").GetString());
            return http;
        }

        private static async Task<JsonElement> Settle(HttpClient http, string ruleCode, decimal amount, string reference = null, string path = "/api/settle", int transactions = 0, DateTime? date = null)
        {
            // Each call uses a fresh reference unless one is given. The settlement date is five
            // minutes ahead, in sortable format, unless date is set.
            var response = await http.PostAsJsonAsync(path, new
            {
                RuleCode = ruleCode, Amount = amount, ReferenceNumber = reference ?? Guid.NewGuid().ToString("N"), Narration = "settlement",
                SettlementDate = (date ?? DateTime.Now.AddMinutes(5)).ToString("s"), NumberofTransactions = transactions
            });
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        private static decimal[] Amounts(JsonElement answer) =>
            answer.GetProperty("responseObject").EnumerateArray().Select(party => party.GetProperty("amount").GetDecimal()).ToArray();

        private static string Status(string reference, bool presettled) =>
            (string)Database.Scalar("SELECT string_agg(DISTINCT statuscode, ',') FROM settlementtransactionlog WHERE merchantref = @p0 AND ispresettled = @p1", reference, presettled);

        private async Task Verify(Func<ICoreBank3DPaymentService, Task> job)
        {
            using var scope = _app.Scope();
            // The job runs at once in its own scope, since the fixture sets the recurring schedule
            // never to fire.
            await job(scope.ServiceProvider.GetRequiredService<ICoreBank3DPaymentService>());
        }

        [Fact]
        public async Task TokenIsIssuedOnlyForTheClientsHmac()
        {
            var (merchant, _) = PercentageRule();
            var response = await _app.Anonymous().PostAsJsonAsync("/api/token", new { ClientCode = merchant.Code, hmac = Util.ComputeHash(merchant.Code, "not the secret") });
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal("EC007", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errorCode").GetString());

            var http = await Merchant(merchant);
            Assert.NotNull(http.DefaultRequestHeaders.Authorization.Parameter);
        }

        [Fact]
        public async Task SettleSplitsTheAmountLogsItAndPaysTheParties()
        {
            var (merchant, rule) = PercentageRule();
            var reference = Guid.NewGuid().ToString("N");
            var answer = await Settle(await Merchant(merchant), rule, 1000, reference);

            Assert.Equal("EC000", answer.GetProperty("errorCode").GetString());
            Assert.Equal(new[] { 100m, 500m, 400m }, Amounts(answer));
            // The requery status is 1 right after settling; the verification tests expect 3 once a
            // job has run.
            Assert.Equal(1, Database.Scalar("SELECT requerystatusid FROM settlementlog WHERE merchantref = @p0", reference));
            var providerRequest = JsonDocument.Parse((string)Database.Scalar("SELECT providerrequest FROM settlementlog WHERE merchantref = @p0", reference)).RootElement;
            Assert.Equal("BATCH", providerRequest.GetProperty("DebitMode").GetString());
            // There are two items for three parties: the presettled 10% party is left out of the
            // provider batch, yet its log row is PENDING like the others.
            Assert.Equal(2, providerRequest.GetProperty("Items").GetArrayLength());
            Assert.Equal("PENDING", Status(reference, true));
            Assert.Equal("PENDING", Status(reference, false));

            var (flatMerchant, flat) = Rule(2, (0, 1.25m, false), (0, 0, false));
            // Flat share type 2 over 10 transactions: 1.25 × 10 = 12.5 goes to the first party,
            // and the rest, 1000 − 12.5 = 987.5, goes to the party with no flat share.
            answer = await Settle(await Merchant(flatMerchant), flat, 1000, transactions: 10);
            Assert.Equal(new[] { 12.5m, 987.5m }, Amounts(answer));

            var (hybridMerchant, hybrid) = Rule(3, (0, 2, false), (60, 0, false), (40, 0, false));
            // Hybrid type 3 over 50 transactions: the flat 2 × 50 = 100 comes off first, then the
            // remaining 900 splits 60/40 into 540 and 360.
            answer = await Settle(await Merchant(hybridMerchant), hybrid, 1000, transactions: 50, date: DateTime.Now);
            Assert.Equal(new[] { 100m, 540m, 360m }, Amounts(answer));
        }

        [Fact]
        public async Task SettleAnswersTheErrorCodeOfWhatItCannotDo()
        {
            var (merchant, rule) = PercentageRule();
            var http = await Merchant(merchant);
            var reference = Guid.NewGuid().ToString("N");
            await Settle(http, rule, 1000, reference);

            // Posting the same reference again gives EC001, an unknown rule code gives EC003, an
            // amount as fine as 0.00005 gives EC008, and a rule with no parties gives EC004.
            Assert.Equal("EC001", (await Settle(http, rule, 1000, reference)).GetProperty("errorCode").GetString());
            Assert.Equal("EC003", (await Settle(http, "NO-SUCH-RULE", 1000)).GetProperty("errorCode").GetString());
            Assert.Equal("EC008", (await Settle(http, rule, 1000.00005m)).GetProperty("errorCode").GetString());
            var (other, empty) = Rule(1);
            Assert.Equal("EC004", (await Settle(await Merchant(other), empty, 1000)).GetProperty("errorCode").GetString());
        }

        [Fact]
        public async Task SettleByTransactionCountPaysWithTheEngineCredentials()
        {
            var (merchant, rule) = Rule(2, (0, 5, false), (0, 0, false));
            var reference = Guid.NewGuid().ToString("N");
            // This path carries a transaction count: 5 × 10 = 50 goes to the flat party and 950 to
            // the other.
            var answer = await Settle(await Merchant(merchant), rule, 1000, reference, "/api/settle/transactions", 10);

            Assert.Equal("EC000", answer.GetProperty("errorCode").GetString());
            Assert.Equal(new[] { 50m, 950m }, Amounts(answer));
            var providerRequest = JsonDocument.Parse((string)Database.Scalar("SELECT providerrequest FROM settlementlog WHERE merchantref = @p0", reference)).RootElement;
            // CorporateID is 2001 rather than the 88 stored with the rule's Bank3D client, which
            // shows this path pays with the engine's own credentials.
            Assert.Equal(2001, providerRequest.GetProperty("CorporateID").GetInt64());

            var (other, _) = Rule(1);
            // A second merchant posting the first merchant's rule code is refused with EC007.
            Assert.Equal("EC007", (await Settle(await Merchant(other), rule, 1000, path: "/api/settle/transactions", transactions: 10)).GetProperty("errorCode").GetString());
        }

        [Fact]
        public async Task ApiReportListsTheClientsOwnSettlements()
        {
            var (merchant, rule) = PercentageRule();
            var http = await Merchant(merchant);
            await Settle(http, rule, 1000);

            // One settlement over three parties gives three report rows for this merchant's token.
            // The rows carry the status text, not its numeric id.
            var report = await (await http.PostAsJsonAsync("/api/report", new { Page = 1, PageSize = 20 })).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(3, report.GetProperty("totalRecord").GetInt64());
            foreach (var row in report.GetProperty("transactions").EnumerateArray())
            {
                Assert.Equal(rule, row.GetProperty("ruleCode").GetString());
                Assert.Equal("PENDING", row.GetProperty("paymentStatus").GetString());
                Assert.False(row.TryGetProperty("paymentStatusId", out _));
            }
        }

        [Fact]
        public async Task ReportScreenShowsTheSettledParties()
        {
            var (merchant, rule) = PercentageRule();
            await Settle(await Merchant(merchant), rule, 1000);

            // Staff filter the report page by rule and client id; the amount shows with two
            // decimals.
            var page = await (await _app.SignedIn()).GetStringAsync($"/Report/Index?RuleCode={rule}&ClientId={merchant.Id}");
            Assert.Contains("3 record(s), page 1", page);
            Assert.Contains("<td>500.00</td>", page);
            Assert.Contains("<td>PENDING</td>", page);
        }

        [Fact]
        public async Task VerificationJobMarksPaidPartiesAndPresettledOnesPaid()
        {
            var (merchant, rule) = PercentageRule();
            var reference = Guid.NewGuid().ToString("N");
            await Settle(await Merchant(merchant), rule, 1000, reference);

            // The Bank3D program reports every sent item PAID, since the amounts are positive and
            // the accounts have ten digits. The presettled rows, which were never sent, are marked
            // PAID as well, and the requery status moves from 1 to 3.
            await Verify(service => service.VerifyPaymentStatus());

            Assert.Equal("PAID", Status(reference, false));
            Assert.Equal("PAID", Status(reference, true));
            Assert.Equal(3, Database.Scalar("SELECT requerystatusid FROM settlementlog WHERE merchantref = @p0", reference));
        }

        [Fact]
        public async Task OldRecordsJobWritesTheProvidersOutcome()
        {
            var (merchant, rule) = PercentageRule();
            var reference = Guid.NewGuid().ToString("N");
            await Settle(await Merchant(merchant), rule, 1000, reference);
            // Deleting the transaction rows and setting requery status 2 leaves only the
            // settlement log for the job to work from.
            Database.Scalar("DELETE FROM settlementtransactionlog WHERE merchantref = @p0", reference);
            Database.Scalar("UPDATE settlementlog SET requerystatusid = 2 WHERE merchantref = @p0", reference);

            await Verify(service => service.VerifyOldRecordsPaymentStatus());

            Assert.Equal("PAID", Status(reference, false));
            // Only the two batch items come back as rows, since the presettled party was never
            // sent. count(*) is bigint, hence 2L.
            Assert.Equal(2L, Database.Scalar("SELECT count(*) FROM settlementtransactionlog WHERE merchantref = @p0", reference));
            Assert.Equal(3, Database.Scalar("SELECT requerystatusid FROM settlementlog WHERE merchantref = @p0", reference));
        }

        [Fact]
        public async Task DashboardRefusesAnonymousRequestsAndListsTheJobs()
        {
            // The Hangfire dashboard answers 401 without sign-in, and shows a signed-in user both
            // recurring jobs by id.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Anonymous().GetAsync("/hangfire")).StatusCode);
            var recurring = await (await _app.SignedIn()).GetStringAsync("/hangfire/recurring");
            Assert.Contains("verify-payment-status", recurring);
            Assert.Contains("verify-old-records-payment-status", recurring);
        }
    }
}
