/*
 * Calls the client, account, participant and rule services directly, each resolved from a fresh
 * scope of the shared "app" fixture, with no HTTP in between. Every row gets a GUID-suffixed name
 * so that tests sharing one database do not collide. Counts are read back through Database.Count,
 * so the assertions hold however many rows are already there.
 */
using Microsoft.Extensions.DependencyInjection;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Utilities;
using System;
using Xunit;

namespace SettlementRules.Tests
{
    [Collection("app")]
    public class CoreRulesTests
    {
        private readonly AppFixture _app;

        public CoreRulesTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Adds a space and the 32 hex digits of a new GUID, so each call gives a name no other row
        /// has.
        /// </summary>
        private static string Unique(string prefix) => $"{prefix} {Guid.NewGuid():N}";

        [Fact]
        public void PageCountRoundsUpAndIsOneForAPartialPage()
        {
            using var scope = _app.Scope();
            var clients = scope.ServiceProvider.GetRequiredService<ICoreClient>();
            clients.CreateClient(new Client { Name = Unique("Count a") });
            clients.CreateClient(new Client { Name = Unique("Count b") });
            // Two clients were just created, so count is at least 2 and the page size count - 1
            // below is never zero.
            var count = (int)Database.Count("client");

            // PageSize here is a page count that rounds up: a page bigger than the table gives 1,
            // and a page one row short gives 2 (for example, 7 rows at 6 per page).
            Assert.Equal(1, clients.GetClients(1, count + 5).PageSize);
            Assert.Equal(2, clients.GetClients(1, count - 1).PageSize);
        }

        [Fact]
        public void ClientCredentialsPassOnlyWithTheRightHmac()
        {
            using var scope = _app.Scope();
            var clients = scope.ServiceProvider.GetRequiredService<ICoreClient>();
            var created = clients.CreateClient(new Client { Name = Unique("Hmac") });

            // The code hashed with its own secret must pass. The same code hashed with another
            // secret must fail, and so must a code that has no client.
            Assert.True(clients.AuthenticateClientCode(new CredentialModel { ClientCode = created.Code, hmac = Util.ComputeHash(created.Code, created.SecretKey) }));
            Assert.False(clients.AuthenticateClientCode(new CredentialModel { ClientCode = created.Code, hmac = Util.ComputeHash(created.Code, "wrong secret") }));
            Assert.False(clients.AuthenticateClientCode(new CredentialModel { ClientCode = "UNKNOWN", hmac = "x" }));
        }

        [Fact]
        public void DuplicateNamesAreRejectedButARecordKeepsItsOwn()
        {
            using var scope = _app.Scope();
            var services = scope.ServiceProvider;
            var clients = services.GetRequiredService<ICoreClient>();
            var name = Unique("Client");
            clients.CreateClient(new Client { Name = name });
            Assert.Throws<ClientDetailsAlreadyExistException>(() => clients.CreateClient(new Client { Name = name }));

            var accounts = services.GetRequiredService<ICoreAccount>();
            var number = Guid.NewGuid().ToString("N").Substring(0, 10);
            var account = (AccountDetails)accounts.CreateAccount(new AccountDetails { AccountName = "Main", AccountNumber = number, Banks = new Banks { Id = 1 } }).ResponseObject;
            Assert.Throws<AccountDetailsAlreadyExistException>(() => accounts.CreateAccount(new AccountDetails { AccountName = "Other", AccountNumber = number, Banks = new Banks { Id = 1 } }));

            var participants = services.GetRequiredService<ICoreParticipant>();
            var first = (Participants)participants.CreateParticipant(new Participants { Name = Unique("First"), AccountDetails = account }).ResponseObject;
            var second = (Participants)participants.CreateParticipant(new Participants { Name = Unique("Second"), AccountDetails = account }).ResponseObject;
            Assert.Throws<ParticipantAlreadyExistException>(() => participants.CreateParticipant(new Participants { Name = first.Name, AccountDetails = account }));
            // Saving a participant under the name it already has must succeed, because a record's
            // own name is not counted as a duplicate.
            Assert.True(participants.UpdateParticipant(new ParticipantDetailsModel { ID = first.Id, Name = first.Name, AccountDetailId = account.Id }));
            Assert.Throws<ParticipantAlreadyExistException>(() => participants.UpdateParticipant(new ParticipantDetailsModel { ID = first.Id, Name = second.Name, AccountDetailId = account.Id }));

            var rules = services.GetRequiredService<ICoreRuleDetail>();
            var rule = new RuleDetails { RuleName = Unique("Rule"), RuleCode = Unique("R"), AccountDetails = account, SettlementModeId = 1, SettlementShareTypeId = 1, SettlementTimeId = 1 };
            rules.CreateRuleDetails(rule);
            Assert.Throws<RuleDetailsAlreadyExistException>(() => rules.CreateRuleDetails(new RuleDetails { RuleName = rule.RuleName, RuleCode = rule.RuleCode, AccountDetails = account }));
            Assert.Equal("Every hour", rules.GetRuleDetail(rule.Id).SettlementTime);
            // Asking for page 1 with a page size equal to the row count returns every rule, so the
            // new rule is found wherever it sorts. It was given no client, so its client name must
            // be null.
            Assert.Contains(rules.GetRuleDetails(1, (int)Database.Count("ruledetails")).rules, r => r.ID == rule.Id && r.SettlementEngineClientName == null);
        }
    }
}
