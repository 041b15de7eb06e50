/*
 * Drives the portal's account, client, gateway-client, participant and settlement-rule screens
 * through a signed-in HttpClient from the shared fixture. Each test builds what it needs through
 * the same forms, such as an account before a participant and a rule before its parties. It then
 * reads ids and stored values straight from the database with Database.Scalar, because the screens
 * only show pages. Successful posts are expected to redirect. Refused posts are expected to
 * re-render the form with an error, so those tests call AppFixture.PostForm directly and read the
 * body instead of following a redirect. Names carry ten GUID hex digits so that tests sharing one
 * database do not clash.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace SettlementRules.Tests
{
    /// <summary>
    /// The portal's screens, used as a signed-in user would: GET the form, POST it with its token,
    /// follow the redirect and read the page.
    /// </summary>
    [Collection("app")]
    public class ScreenTests
    {
        private readonly AppFixture _app;

        public ScreenTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Keeps the prefix plus the first ten hex digits of a new GUID. Unique("") therefore gives
        /// a bare ten-character string, which serves as an account number.
        /// </summary>
        private static string Unique(string prefix) => $"{prefix}{Guid.NewGuid():N}".Substring(0, prefix.Length + 10);

        /// <summary>
        /// Posts the form and returns the page it redirects to.
        /// </summary>
        private static async Task<string> Submit(HttpClient client, string formUrl, Dictionary<string, string> fields, string postUrl = null)
        {
            // The form URL is fetched first for its token, and the fields are then posted to
            // postUrl, which defaults to the form itself.
            var response = await AppFixture.PostForm(client, formUrl, postUrl ?? formUrl, fields);
            // On failure the message is the response body, so a re-rendered form with its
            // validation error appears in the test output.
            Assert.True(response.StatusCode == HttpStatusCode.Redirect, await response.Content.ReadAsStringAsync());
            return await client.GetStringAsync(response.Headers.Location);
        }

        private static async Task<string> Account(HttpClient client)
        {
            var number = Unique("");
            await Submit(client, "/Account/CreateAccount", new Dictionary<string, string> { ["AccountName"] = "Settlement", ["AccountNumber"] = number, ["BankId"] = "1" });
            // The screen never shows the new id, so it is looked up by the unique account number
            // that was just posted.
            return Database.Scalar("SELECT id FROM accountdetails WHERE accountnumber = @p0", number).ToString();
        }

        private static async Task<string> Participant(HttpClient client, string accountId)
        {
            var name = Unique("Party ");
            await Submit(client, "/Participant/CreateParticipant", new Dictionary<string, string> { ["Name"] = name, ["Description"] = "share", ["AccountId"] = accountId });
            return Database.Scalar("SELECT id FROM participants WHERE name = @p0", name).ToString();
        }

        [Fact]
        public async Task AccountIsCreatedEditedAndRefusesAnotherAccountsNumber()
        {
            var client = await _app.SignedIn();
            var id = await Account(client);
            var number = Unique("");

            // The edit changes the name, the number and the bank id. The redirected list must show
            // the new number and the name of bank 2.
            var list = await Submit(client, $"/Account/Edit/{id}", new Dictionary<string, string> { ["ID"] = id, ["AccountName"] = "Renamed", ["AccountNumber"] = number, ["BankId"] = "2" });
            Assert.Contains(number, list);
            Assert.Contains("Ecobank Nigeria", list);

            var other = await Account(client);
            // A second account tries to take the number just given to the first. The refusal comes
            // back on the form itself, so the raw response is read instead of following a
            // redirect.
            var response = await AppFixture.PostForm(client, $"/Account/Edit/{other}", $"/Account/Edit/{other}", new Dictionary<string, string> { ["ID"] = other, ["AccountName"] = "Other", ["AccountNumber"] = number, ["BankId"] = "1" });
            Assert.Contains($"Account number {number} already exist", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ClientIsCreatedWithItsCodeAndSecretEditedAndAnEmptyNameIsRefused()
        {
            var client = await _app.SignedIn();
            var name = Unique("Merchant ");
            var list = await Submit(client, "/Client/CreateClient", new Dictionary<string, string> { ["Name"] = name });
            var code = Database.Scalar("SELECT code FROM client WHERE name = @p0", name).ToString();
            var secret = Database.Scalar("SELECT secretkey FROM client WHERE name = @p0", name).ToString();
            Assert.Contains($"{name} client created successfully", list);

            // Ceiling division by the list's page size of 20; for example, 41 clients give (41 +
            // 19) / 20 = 3 pages. The test expects the newest client on that last page, together
            // with its generated code and secret.
            var lastPage = (Database.Count("client") + 19) / 20;
            list = await client.GetStringAsync($"/Client/Index?page={lastPage}");
            Assert.Contains(code, list);
            Assert.Contains(secret, list);

            var id = Database.Scalar("SELECT id FROM client WHERE name = @p0", name).ToString();
            list = await Submit(client, $"/Client/Edit/{id}", new Dictionary<string, string> { ["Id"] = id, ["Name"] = name + " Ltd" });
            Assert.Contains($"{name} Ltd updated successfully", list);

            // An empty name must be refused with the form's error rather than creating a client.
            var response = await AppFixture.PostForm(client, "/Client/CreateClient", "/Client/CreateClient", new Dictionary<string, string> { ["Name"] = "" });
            Assert.Contains("Invalid client details, Kindly fill the form correctly", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Bank3DClientIsCreatedAndEdited()
        {
            var client = await _app.SignedIn();
            var name = Unique("Gateway ");
            var list = await Submit(client, "/Client/CreateBank3DClient", new Dictionary<string, string>
            {
                ["Name"] = name, ["ClientId"] = "1001", ["ClientSecret"] = "secret", ["CorporateId"] = "2001", ["PaymentType"] = "VENDOR"
            }, "/Client/CreateBank3DClient");
            Assert.Contains($"{name} client created successfully", list);

            var id = Database.Scalar("SELECT id FROM bank3dclient WHERE name = @p0", name).ToString();
            await Submit(client, $"/Client/EditBank3DClient/{id}", new Dictionary<string, string>
            {
                ["Id"] = id, ["Name"] = name, ["ClientId"] = "1001", ["ClientSecret"] = "secret", ["CorporateId"] = "2002", ["PaymentType"] = "SALARY"
            });
            // Only the database shows the change, so the stored payment type is checked after the
            // edit.
            Assert.Equal("SALARY", Database.Scalar("SELECT paymenttype FROM bank3dclient WHERE id = @p0", int.Parse(id)));
        }

        [Fact]
        public async Task ParticipantIsCreatedEditedAndADuplicateNameIsRefused()
        {
            var client = await _app.SignedIn();
            var account = await Account(client);
            var id = await Participant(client, account);
            // Reads back the generated name so that the next post repeats it exactly.
            var name = Database.Scalar("SELECT name FROM participants WHERE id = @p0", long.Parse(id)).ToString();

            var response = await AppFixture.PostForm(client, "/Participant/CreateParticipant", "/Participant/CreateParticipant",
                new Dictionary<string, string> { ["Name"] = name, ["AccountId"] = account });
            Assert.Contains($"Participant {name} already exist", await response.Content.ReadAsStringAsync());

            // The edit keeps the participant's own name, which must not trip the duplicate check,
            // and changes only the description.
            await Submit(client, $"/Participant/Edit/{id}", new Dictionary<string, string> { ["ID"] = id, ["Name"] = name, ["Description"] = "changed", ["AccountDetailId"] = account });
            Assert.Equal("changed", Database.Scalar("SELECT description FROM participants WHERE id = @p0", long.Parse(id)));
        }

        [Fact]
        public async Task RuleIsEditedAndGetsTwoPartiesWhoseSharesAndStateCanChange()
        {
            var client = await _app.SignedIn();
            var account = await Account(client);
            var merchant = Unique("Owner ");
            await Submit(client, "/Client/CreateClient", new Dictionary<string, string> { ["Name"] = merchant });
            var gateway = Unique("Gateway ");
            await Submit(client, "/Client/CreateBank3DClient", new Dictionary<string, string>
            {
                ["Name"] = gateway, ["ClientId"] = "1001", ["ClientSecret"] = "secret", ["CorporateId"] = "2001", ["PaymentType"] = "VENDOR"
            });
            var code = Unique("R");
            // The create form names its fields Time, Mode, AccountId and ShareType, while the edit
            // form below uses SettlementTimeId, SettlementMode, SourceAccountId and ShareTypeId.
            // Each post must use its own form's names.
            var rules = await Submit(client, "/SettlementRule/CreateRule", new Dictionary<string, string>
            {
                ["Name"] = "Split " + code, ["Code"] = code, ["Description"] = "two ways", ["Time"] = "2", ["Mode"] = "1", ["AccountId"] = account,
                ["SettlementEngineClientId"] = Database.Scalar("SELECT id FROM client WHERE name = @p0", merchant).ToString(),
                ["Bank3DClientId"] = Database.Scalar("SELECT id FROM bank3dclient WHERE name = @p0", gateway).ToString(),
                ["ShareType"] = "1", ["Deduction"] = "0"
            });
            Assert.Contains("Split " + code + " rule created successfully", rules);
            var rule = Database.Scalar("SELECT id FROM ruledetails WHERE rulecode = @p0", code).ToString();
            // Time option 2 is stored as a cron expression: minute 0 of hour 12, every day.
            Assert.Equal("0 12 * * *", Database.Scalar("SELECT settlementtimecronexpression FROM ruledetails WHERE id = @p0", long.Parse(rule)));

            // The client and gateway-client ids are read back from the rule itself, so the edit
            // leaves them unchanged while switching to time option 3.
            var edited = await Submit(client, $"/SettlementRule/Edit/{rule}", new Dictionary<string, string>
            {
                ["ID"] = rule, ["RuleName"] = "Split " + code, ["RuleCode"] = code, ["Description"] = "sixty forty", ["SettlementTimeId"] = "3", ["SettlementMode"] = "2",
                ["SourceAccountId"] = account, ["Bank3DClientId"] = Database.Scalar("SELECT bank3dclientid FROM ruledetails WHERE id = @p0", long.Parse(rule)).ToString(),
                ["SettlementEngineClientId"] = Database.Scalar("SELECT clientid FROM ruledetails WHERE id = @p0", long.Parse(rule)).ToString(),
                ["ShareTypeId"] = "1", ["SettlementShareType"] = "1", ["Deduction"] = "0"
            });
            Assert.Contains("Split " + code + " updated successfully", edited);
            // Time option 3 becomes 18:00 daily in the same cron form.
            Assert.Equal("0 18 * * *", Database.Scalar("SELECT settlementtimecronexpression FROM ruledetails WHERE id = @p0", long.Parse(rule)));

            foreach (var share in new[] { "60", "40" })
            {
                // The form is fetched with the rule id in its query string but posted to the bare
                // action. Each share gets a new participant on the same account.
                var parties = await Submit(client, $"/SettlementRule/AddParticipant?ruleId={rule}", new Dictionary<string, string>
                {
                    ["RuleId"] = rule, ["ParticipantId"] = await Participant(client, account), ["Percentage"] = share, ["FlatShare"] = "0", ["IsPresettled"] = "false"
                }, "/SettlementRule/AddParticipant");
                Assert.Contains("Rule party created successfully", parties);
            }
            // The lowest party id on the rule is the first one added, the 60% share.
            var party = Database.Scalar("SELECT min(id) FROM ruleparties WHERE ruledetailsid = @p0", long.Parse(rule)).ToString();

            var edit = await AppFixture.PostForm(client, $"/SettlementRule/EditRuleParty/{party}", $"/SettlementRule/EditRuleParty/{party}", new Dictionary<string, string>
            {
                ["ID"] = party, ["RuleDetailId"] = rule, ["ParticipantId"] = Database.Scalar("SELECT participantsid FROM ruleparties WHERE id = @p0", long.Parse(party)).ToString(),
                ["PercentageShare"] = "150", ["FlatShare"] = "0"
            });
            // A percentage over 100 is refused on the re-rendered form.
            Assert.Contains("a percentage cannot exceed 100", await edit.Content.ReadAsStringAsync());
            edit = await AppFixture.PostForm(client, $"/SettlementRule/EditRuleParty/{party}", $"/SettlementRule/EditRuleParty/{party}", new Dictionary<string, string>
            {
                ["ID"] = "0", ["RuleDetailId"] = rule, ["ParticipantId"] = "0", ["PercentageShare"] = "50", ["FlatShare"] = "0"
            });
            // With zero for both the party and the participant, the post is not redirected. The
            // re-rendered form must still offer the rule as an option labelled "name | code".
            Assert.Contains($">Split {code} | {code}</option>", await edit.Content.ReadAsStringAsync());
            await Submit(client, $"/SettlementRule/EditRuleParty/{party}", new Dictionary<string, string>
            {
                ["ID"] = party, ["RuleDetailId"] = rule, ["ParticipantId"] = Database.Scalar("SELECT participantsid FROM ruleparties WHERE id = @p0", long.Parse(party)).ToString(),
                ["PercentageShare"] = "55", ["FlatShare"] = "5"
            });
            // The stored share comes back as a decimal, so the expected value is 55m rather than
            // an int.
            Assert.Equal(55m, Database.Scalar("SELECT percentageshare FROM ruleparties WHERE id = @p0", long.Parse(party)));

            // A GET on the toggle is answered with 405, so the action only accepts POST.
            Assert.Equal(HttpStatusCode.MethodNotAllowed, (await client.GetAsync($"/SettlementRule/EnableDisableParticipant/{party}")).StatusCode);
            // The token is taken from the rule's participants page and an empty form is posted to
            // the toggle. Each post flips the party's state, so the first one disables it and
            // shows an Enable button.
            var page = await Submit(client, $"/SettlementRule/Participants/{rule}", new Dictionary<string, string>(), $"/SettlementRule/EnableDisableParticipant/{party}");
            Assert.Contains("disabled successfully", page);
            Assert.Contains(">Enable</button>", page);
            Assert.Contains("enabled successfully", await Submit(client, $"/SettlementRule/Participants/{rule}", new Dictionary<string, string>(), $"/SettlementRule/EnableDisableParticipant/{party}"));
            // The second toggle re-enabled the party, so it ends active.
            Assert.Equal(true, Database.Scalar("SELECT isactive FROM ruleparties WHERE id = @p0", long.Parse(party)));
        }

        [Fact]
        public async Task ListMovesToTheNextPageOfTwenty()
        {
            var client = await _app.SignedIn();
            var account = await Account(client);
            // Twenty-one participants ensure at least two pages of 20, even on an empty table.
            for (var i = 0; i < 21; i++)
            {
                await Participant(client, account);
            }
            // Ceiling division gives the number of pages the pager should report.
            var pages = (Database.Count("participants") + 19) / 20;

            var first = await client.GetStringAsync("/Participant/Index");
            Assert.Contains($"Page 1 of {pages}", first);
            Assert.Contains("?page=2\">Next</a>", first);
            var second = await client.GetStringAsync("/Participant/Index?page=2");
            Assert.Contains("?page=1\">Previous</a>", second);
        }
    }
}
