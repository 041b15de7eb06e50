/*
 * Lets merchant clients get a bearer token, ask for a settlement and page through their settlement
 * report. Both settle endpoints share one flow. It confirms the client, rejects a reused
 * reference, computes the split and logs the request as pending. It then builds a Bank3D batch for
 * the parties not yet settled, pays it, and writes one pending transaction row per rule party
 * whatever the payment outcome. The two endpoints differ only in how the split is computed, how
 * the payment call is made and which corporate id the batch carries. The client code always comes
 * from the token's claim.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using SettlementRules.Core.Configuration;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Enums;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Web.Controllers.Handlers;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace SettlementRules.Web.Controllers.Api
{
    /// <summary>
    /// The API for merchant clients: a token for their credentials, then settlements and their report.
    /// </summary>
    [ApiController]
    [Route("api")]
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public class SettlementApiController : ControllerBase
    {
        /// <summary>
        /// Claim name shared by Token, which writes it, and ClientCode, which reads it.
        /// </summary>
        private const string ClientCodeClaim = "ClientCode";
        private readonly ICoreClient _coreClient;
        private readonly ICoreRule _coreRule;
        private readonly ICoreBank3DPaymentService _paymentService;
        private readonly ICoreSettlementTransactionLog _coreSettlementTransactionLog;
        private readonly IJwtSettings _jwtSettings;
        private readonly IAPISettings _apiSettings;
        /// <summary>
        /// Static and shared by all instances. Each constructor call replaces it.
        /// </summary>
        private static ILogger log;

        public SettlementApiController(IHostingEnvironment host, ICoreClient coreClient, ICoreRule coreRule, ICoreBank3DPaymentService paymentService,
            ICoreSettlementTransactionLog coreSettlementTransactionLog, IJwtSettings jwtSettings, IAPISettings apiSettings)
        {
            _coreClient = coreClient;
            _coreRule = coreRule;
            _paymentService = paymentService;
            _coreSettlementTransactionLog = coreSettlementTransactionLog;
            _jwtSettings = jwtSettings;
            _apiSettings = apiSettings;
            log = new FileLogger(host);
        }

        /// <summary>
        /// Null when the token carries no such claim.
        /// </summary>
        private string ClientCode => User.FindFirst(ClientCodeClaim)?.Value;

        /// <summary>
        /// Every failure response uses this shape, with the enum name of the code as text.
        /// </summary>
        private static APIResponse Failure(ErrorCode code, string message) => new APIResponse { Error = true, ErrorCode = code.ToString(), ErrorMessage = message };

        /// <summary>
        /// A JWT carrying the client code, for a client code and its hmac.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("token")]
        public IActionResult Token(CredentialModel model)
        {
            if (!_coreClient.AuthenticateClientCode(model))
            {
                return Unauthorized(Failure(ErrorCode.EC007, "Client invalid or not verified"));
            }
            // No issuer or audience is set. The bearer validation at startup checks neither, only
            // the signing key and the lifetime.
            var token = new JwtSecurityToken(
                claims: new[] { new Claim(ClientCodeClaim, model.ClientCode) },
                expires: DateTime.UtcNow.AddMinutes(_jwtSettings.ExpirePeriod),
                signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtSettings.Key)), SecurityAlgorithms.HmacSha256));
            // Expiry repeats ExpirePeriod, the same number of minutes that sets the token's
            // lifetime.
            return Ok(new APIResponse
            {
                ErrorCode = ErrorCode.EC000.ToString(),
                ResponseObject = new AuthTokenResponseModel { AuthToken = new JwtSecurityTokenHandler().WriteToken(token), Expiry = _jwtSettings.ExpirePeriod }
            });
        }

        /// <summary>
        /// Splits the amount by the rule's shares and pays the parties with the rule's Bank3D client.
        /// </summary>
        [HttpPost("settle")]
        public Task<IActionResult> Settle(ComputeRuleRequestModel model)
        {
            // A corporate id of 0 tells the shared flow to use the one the computation returns.
            return Settle(model, () => _coreRule.ComputeRuleAsync(model, ClientCode),
                (request, computed) => _paymentService.Payment(request, computed), 0);
        }

        /// <summary>
        /// Splits the amount by the number of transactions and pays with the settlement engine's own credentials.
        /// </summary>
        [HttpPost("settle/transactions")]
        public Task<IActionResult> SettleByTransactions(ComputeRuleRequestModel model)
        {
            // The computation is synchronous, so it is wrapped in a finished task. The configured
            // CorporateId replaces the computed one.
            return Settle(model, () => Task.FromResult(_coreRule.ComputeRuleWithTransactionNumbers(model, ClientCode)),
                (request, computed) => _paymentService.Payment(request), _apiSettings.CorporateId);
        }

        /// <summary>
        /// The compute delegate produces the split and the pay delegate sends the built batch. A
        /// corporateId other than 0 replaces the computed corporate id.
        /// </summary>
        private async Task<IActionResult> Settle(ComputeRuleRequestModel model, Func<Task<ComputeRuleResponseModel>> compute,
            Func<SettlementRequestModel, ComputeRuleResponseModel, Task<SettlementResponseModel>> pay, long corporateId)
        {
            var clientCode = ClientCode;
            // Checked on every call before any work, even though a token is only issued after a
            // check.
            if (!_coreClient.AuthenticateClientCode(clientCode))
            {
                return Unauthorized(Failure(ErrorCode.EC007, "Client invalid or not verified"));
            }
            // A reference this client has already used is refused before anything is computed or
            // logged.
            if (_coreRule.ConfirmReferenceNumber(model.ReferenceNumber, clientCode))
            {
                return BadRequest(Failure(ErrorCode.EC001, "Transaction already performed"));
            }

            ComputeRuleResponseModel computed;
            try
            {
                computed = await compute();
            }
            catch (NoRecordFoundException ex)
            {
                // The rule lookup and the party lookup both raise NoRecordFoundException.
                return BadRequest(Failure(ex.Message == "Rule Code does not exist" ? ErrorCode.EC003 : ErrorCode.EC004, ex.Message));
            }
            catch (ClientDetailsMismatchException ex)
            {
                // Uses EC007, the same code returned for an unverified client.
                return BadRequest(Failure(ErrorCode.EC007, ex.Message));
            }
            catch (Exception ex)
            {
                // Only unexpected errors are logged. Their message still goes back to the caller
                // as EC008.
                log.Error("Compute rule unsuccessful", ex);
                return BadRequest(Failure(ErrorCode.EC008, ex.Message));
            }

            var settlementLog = new SettlementLog
            {
                ClientCode = clientCode,
                ClientRequest = JsonConvert.SerializeObject(model),
                ComputeResponse = JsonConvert.SerializeObject(computed),
                MerchantRef = model.ReferenceNumber,
                RequeryStatusId = (int)RequeryStatus.Pending
            };
            // Saved before payment, so the request and the computed split are on record even if
            // payment fails. The provider fields are set later and saved by UpdateLogAsync.
            await _coreRule.LogAsync(settlementLog);

            // Thirty-two hex digits without hyphens, shared by the batch and by every item
            // reference in it.
            var batchRef = Guid.NewGuid().ToString("N");
            // Builds the item reference for each rule party: party 17 gets the batch reference
            // followed by -17. The same reference is used to match the provider's items back to
            // the parties.
            string ItemRef(long rulePartyId) => $"{batchRef}-{rulePartyId}";
            // A Bulk settlement debits the source once as a batch, and any other mode debits item
            // by item. Presettled parties are left out of the batch.
            var request = new SettlementRequestModel
            {
                BatchReference = batchRef,
                ReferenceNumber = model.ReferenceNumber,
                PaymentType = computed.PaymentType,
                DebitMode = (computed.SettlementMode == SettlementMode.Bulk.ToString() ? DebitMode.BATCH : DebitMode.ITEM).ToString(),
                FromAccountNumber = computed.SourceAccountNumber,
                FromBankCode = computed.SourceBankCode,
                Narration = model.Narration,
                CorporateId = corporateId == 0 ? computed.CorporateId : corporateId,
                ProcessDate = computed.SettlemenTime,
                Parties = computed.RuleParties.Where(p => !p.Ispresettled).Select(p => new SettlementParticipantRequestModel
                {
                    ParticipantName = p.Participantname,
                    ParticipantReference = p.ParticipantId.ToString(),
                    Reference = ItemRef(p.RulePartyId),
                    Amount = p.Amount,
                    Narration = model.Narration,
                    AccountNumber = p.Accountnumber,
                    BankCode = p.Bankcode
                }).ToList()
            };
            // Kept on the log even if the payment call throws.
            settlementLog.ProviderRequest = JsonConvert.SerializeObject(request);

            SettlementResponseModel response = null;
            try
            {
                // A throw leaves response null and carries on, so the transaction rows are still
                // written.
                response = await pay(request, computed);
                settlementLog.ProviderResponse = JsonConvert.SerializeObject(response);
            }
            catch (Exception ex)
            {
                // The log keeps no provider response, so the verification job marks the parties failed.
                log.Error($"Payment of batch {batchRef} failed", ex);
            }

            // The client row is read only for its id.
            var client = _coreClient.GetClient(clientCode);
            // Writes one row per rule party, including the presettled ones left out of the batch.
            // All rows start as PENDING.
            await _coreSettlementTransactionLog.CreateTransactionLogAsync(computed.RuleParties.Select(p =>
            {
                var itemRef = ItemRef(p.RulePartyId);
                // Null when the payment failed or the provider returned no item with this
                // reference, which leaves Bank3DPaymentId at 0.
                var item = response?.Parties.FirstOrDefault(x => x.Reference == itemRef);
                return new SettlementTransactionLog
                {
                    Client = new Client { Id = client.Id },
                    BatchRef = batchRef,
                    ItemRef = itemRef,
                    MerchantRef = model.ReferenceNumber,
                    RuleCode = computed.Rulecode,
                    StatusCode = PaymentStatus.PENDING.ToString(),
                    StatusDescription = PaymentStatus.PENDING.ToDescription(),
                    RuleParties = new RuleParties { Id = p.RulePartyId },
                    Bank3DPaymentId = item?.Id ?? 0,
                    PaymentStatusId = (int)PaymentStatus.PENDING,
                    SettlementAmount = p.Amount,
                    IsPresettled = p.Ispresettled,
                    SettlementLogs = settlementLog
                };
            }).ToList());
            // Saves ProviderRequest and ProviderResponse, which were set after the first save.
            await _coreRule.UpdateLogAsync(settlementLog);

            // A failed payment answers 502 with EC005, but only after all records are written.
            if (response == null)
            {
                return StatusCode(502, Failure(ErrorCode.EC005, "The payment gateway did not take the batch"));
            }
            // Success returns every computed rule party, presettled ones included.
            return Ok(new APIResponse { ErrorCode = ErrorCode.EC000.ToString(), ResponseObject = computed.RuleParties });
        }

        /// <summary>
        /// The calling client's settlements, a page at a time. A missing date is today; the end date covers its whole day.
        /// </summary>
        [HttpPost("report")]
        public IActionResult Report(PaymentReportModel model)
        {
            // A page below 1 becomes 1, so 0 or -3 both give 1, and that page is echoed back in
            // the report.
            var page = model.Page < 1 ? 1 : model.Page;
            var searchParams = ReportHandler.SearchParams(model.FromRange, model.EndRange, page, model.PageSize);
            searchParams.RuleCode = model.RuleCode;
            // The report is limited to the client named in the token, whatever the body says.
            searchParams.SettlementEngineClientId = _coreClient.GetClient(ClientCode).Id;
            // The numeric id is cast straight to the enum.
            searchParams.SelectedPaymentStatus = (PaymentStatus)model.PaymentStatusId;
            var report = _coreSettlementTransactionLog.GetReport(searchParams);
            // The dates sent back are the ranges actually searched, in yyyy-MM-dd form.
            report.FromRange = searchParams.FromRange.Value.ToString("yyyy-MM-dd");
            report.EndRange = searchParams.EndRange.Value.ToString("yyyy-MM-dd");
            report.RuleCode = model.RuleCode;
            report.PaymentStatusId = model.PaymentStatusId;
            report.Page = page;
            report.PageSize = model.PageSize;
            return Ok(report);
        }
    }
}
