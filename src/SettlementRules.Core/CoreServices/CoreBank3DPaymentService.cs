/*
 * Talks to the Bank3D payment API and keeps the local settlement records in step with it. Each
 * outgoing call first posts client credentials to the token URL, then sends the returned bearer
 * token on a fresh HttpClient. The credentials come from API settings or from a rule's details.
 * Payment posts a settlement request, while the two verification jobs read settlement logs
 * awaiting requery and query each payment's status endpoint. The old-records job inserts a
 * transaction row for each party, and the current job updates existing rows and marks presettled
 * rows PAID. Each job sets the settlement log's requery status to Completed only after its
 * transaction rows are saved.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using SettlementRules.Core.Configuration;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services;
using SettlementRules.Core.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SettlementRules.Core.Enums;

namespace SettlementRules.Core.CoreServices
{
    public class CoreBank3DPaymentService : ICoreBank3DPaymentService
    {
        /// <summary>
        /// Static, so every instance shares one logger, and each constructor call replaces it with
        /// a FileLogger for the given host.
        /// </summary>
        static ILogger log;
        IAPISettings _apiSettings;
        private readonly ISettlementLogManager<SettlementLog> _settlementLogManager;
        private readonly ISettlementTransactionLogManager<SettlementTransactionLog> _settlementTransactionLogManager;
        private readonly IRuleDetailManager<RuleDetails> _ruleDetailsManager;
        private readonly IHttpClientFactory _clientFactory;
        private readonly ICoreSettlementTransactionLog _coreSettlementTransactionLog;

        public CoreBank3DPaymentService(IHostingEnvironment host, ICoreSettlementTransactionLog coreSettlementTransactionLog,
            IHttpClientFactory clientFactory, ISettlementTransactionLogManager<SettlementTransactionLog> settlementTransactionLogManager, 
            IRuleDetailManager<RuleDetails> ruleDetailsManager,
            IAPISettings apiSettings, ISettlementLogManager<SettlementLog> settlementLogManager)
        {
            _apiSettings = apiSettings;
            _settlementLogManager = settlementLogManager;
            log = new FileLogger(host);
            _ruleDetailsManager = ruleDetailsManager;
            _settlementTransactionLogManager = settlementTransactionLogManager;
            _clientFactory = clientFactory;
            _coreSettlementTransactionLog = coreSettlementTransactionLog;
        }

        /// <summary>
        /// Uses the service-wide client id and secret from API settings. The request is a JSON body
        /// with the id, secret and expiry, posted to TokenUrl.
        /// </summary>
        public async Task<AuthTokenResponseModel> GetToken()
        {
            try
            {
                var model = new AuthTokenRequestModel
                {
                    ClientId = _apiSettings.ClientId,
                    ClientSecret = _apiSettings.ClientSecret,
                    Expiry = _apiSettings.Expiry
                };

                StringContent req = new StringContent(JsonConvert.SerializeObject(model), System.Text.Encoding.UTF8, "application/json");
                var client = _clientFactory.CreateClient();

                var response = await client.PostAsync(_apiSettings.TokenUrl, req);

                // A non-success status throws HttpRequestException, which the catch logs and
                // rethrows with `throw;`, so the original stack trace is kept.
                response.EnsureSuccessStatusCode();
                string result = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<AuthTokenResponseModel>(result);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ex.StackTrace + ex.Source);
                throw;
            }
        }

        /// <summary>
        /// Same exchange as the parameterless overload, but the client id and secret come from the
        /// compute-rule result, and only the expiry still comes from settings.
        /// </summary>
        public async Task<AuthTokenResponseModel> GetToken(ComputeRuleResponseModel computeRuleResponseModel)
        {
            try
            {
                var model = new AuthTokenRequestModel
                {
                    ClientId = computeRuleResponseModel.ClientId.ToString(),
                    ClientSecret = computeRuleResponseModel.ClientSecret,
                    Expiry = _apiSettings.Expiry
                };

                StringContent req = new StringContent(JsonConvert.SerializeObject(model), System.Text.Encoding.UTF8, "application/json");
                var client = _clientFactory.CreateClient();

                var response = await client.PostAsync(_apiSettings.TokenUrl, req);

                response.EnsureSuccessStatusCode();
                string result = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<AuthTokenResponseModel>(result);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ex.StackTrace + ex.Source);
                throw;
            }
        }

        public async Task<SettlementResponseModel> Payment(SettlementRequestModel settlementRequestModel)
        {
            try
            {
                var token = await GetToken();
                var client = _clientFactory.CreateClient();
                // A null token skips the Authorization header, but the payment request is still
                // posted.
                if (token != null)
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.AuthToken);
                }

                StringContent req = new StringContent(JsonConvert.SerializeObject(settlementRequestModel), System.Text.Encoding.UTF8, "application/json");

                var response = await client.PostAsync(_apiSettings.PaymentUrl, req);
                response.EnsureSuccessStatusCode();
                string result = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SettlementResponseModel>(result);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ex.StackTrace + ex.Source);
                throw;
            }
        }

        public async Task<SettlementResponseModel> Payment(SettlementRequestModel settlementRequestModel, ComputeRuleResponseModel computeRuleResponseModel)
        {
            try
            {
                // Authenticates with the rule-specific credentials in computeRuleResponseModel
                // instead of the settings credentials, then posts to the same PaymentUrl.
                var token = await GetToken(computeRuleResponseModel);
                var client = _clientFactory.CreateClient();
                if (token != null)
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.AuthToken);
                }

                StringContent req = new StringContent(JsonConvert.SerializeObject(settlementRequestModel), System.Text.Encoding.UTF8, "application/json");

                var response = await client.PostAsync(_apiSettings.PaymentUrl, req);
                response.EnsureSuccessStatusCode();
                string result = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SettlementResponseModel>(result);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ex.StackTrace + ex.Source);
                throw;
            }
        }

        /// <summary>
        /// Used to verify payment of unverified old payment records (IsNewPayment=false)
        /// </summary>
        /// <returns></returns>
        public async Task VerifyOldRecordsPaymentStatus()
        {
            try
            {
                var unverifiedRecords = _settlementLogManager.GetUnverifiedOldPayments();
                log.Info($"About to fire payment verification job for {unverifiedRecords.Count()} job(s) of old records");

                // Each record has its own try/catch, so one failing record is logged and the loop
                // moves on to the next.
                foreach (var settlementLog in unverifiedRecords)
                {
                    try
                    {
                        // A record with no provider response has nothing to query, so it is marked
                        // Completed without calling the API.
                        if (string.IsNullOrEmpty(settlementLog.ProviderResponse))
                        {
                            await UpdateSettlementLogAsync(settlementLog.Id,
                                RequeryStatus.Completed);
                            continue;
                        }
                        await AddPaymentTransactionLog(settlementLog);
                    }
                    catch (NoRecordFoundException nrx)
                    {
                        log.Error(nrx.Message??"", nrx);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message??"", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the job always completes from the
                // caller's side.
                log.Error(ex.Message??"", ex);
            }
        }

        private async Task<bool> AddPaymentTransactionLog(SettlementLogVM settlementLog)
        {
            try
            {
                //1. get Client details from Client module
                var computeRuleRequest = JsonConvert.DeserializeObject<ComputeRuleRequestModel>(settlementLog.ClientRequest);
                // The rule code is read from the stored client request and used to find the rule's
                // API credentials and settlement-engine client id. An unknown code throws
                // NoRecordFoundException before any HTTP call is made.
                var ruleDetail = _ruleDetailsManager.GetRuleDetail(computeRuleRequest.RuleCode);
                if (ruleDetail == null)
                {
                    throw new NoRecordFoundException($"Status verification: Rule code {computeRuleRequest.RuleCode} not found.");
                }

                var apiClient = _clientFactory.CreateClient();
                var token = await GetToken(new ComputeRuleResponseModel
                {
                    ClientId = ruleDetail.ClientId,
                    ClientSecret = ruleDetail.ClientSecret
                });
                apiClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.AuthToken);
                var paymentResponse = JsonConvert.DeserializeObject<SettlementResponseModel>(settlementLog.ProviderResponse);
                // The payment id comes from the stored provider response. For example, id 42 gives
                // {PaymentUrl}/42/status.
                var url = $"{_apiSettings.PaymentUrl}/{paymentResponse.Id}/status";
                var verificationResponse = await apiClient.GetAsync(url);
                verificationResponse.EnsureSuccessStatusCode();
                var paymentVerificationResult = JsonConvert.DeserializeObject<SettlementResponseModel>(await verificationResponse.Content.ReadAsStringAsync());

                var providerRequest = JsonConvert.DeserializeObject<SettlementRequestModel>(settlementLog.ProviderRequest);
                var transactionLogs = new List<SettlementTransactionLog>();
                // Builds one new transaction row for each party in the status response.
                // Identifiers and status come from the response, and the amount comes from the
                // original provider request.
                foreach (var party in paymentVerificationResult.Parties)
                {
                    var transactionLog = new SettlementTransactionLog();
                    // The party in the original request is matched by Reference. SingleOrDefault
                    // throws InvalidOperationException if more than one request party shares that
                    // reference.
                    var amount = providerRequest.Parties
                        .Where(x => x.Reference == party.Reference)
                        .SingleOrDefault()
                        .Amount;

                    transactionLog.UpdatedAtUtc = DateTime.UtcNow;
                    transactionLog.CreatedAtUtc = DateTime.UtcNow;
                    transactionLog.BatchRef = providerRequest.BatchReference;
                    transactionLog.Client = new Client { Id = ruleDetail.SettlementEngineClientId };
                    transactionLog.RuleCode = computeRuleRequest.RuleCode;
                    transactionLog.StatusDescription = party.Status.Description;
                    transactionLog.StatusCode = party.Status.Code;
                    transactionLog.Bank3DPaymentId = party.Id;
                    transactionLog.ItemRef = party.Reference;
                    // A party sent with an amount of exactly zero is recorded as presettled.
                    transactionLog.IsPresettled = amount == 0.0M;
                    transactionLog.MerchantRef = settlementLog.MerchantRef;
                    transactionLog.SettlementLogs = new SettlementLog { Id = settlementLog.Id };
                    // The rule party id is the second hyphen-separated segment of the reference,
                    // so "A-17-x" gives 17. A non-numeric segment makes Convert.ToInt32 throw.
                    transactionLog.RuleParties = new RuleParties { Id = Convert.ToInt32(party.Reference.Split('-')[1]) };
                    transactionLog.SettlementAmount = amount;

                    transactionLogs.Add(transactionLog);
                }

                // All rows for the record are added in one call. The settlement log is marked
                // Completed only after this succeeds, and if any earlier step throws, its requery
                // status is left unchanged.
                _settlementTransactionLogManager.Add(transactionLogs);

                log.Info($"Transactions for batch reference {providerRequest.BatchReference} saved successfully.");

                await UpdateSettlementLogAsync(settlementLog.Id,
                RequeryStatus.Completed);

                return true;
            }
            catch (NoRecordFoundException nrx)
            {
                throw nrx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Follows the same token, status-query and deserialization steps as
        /// AddPaymentTransactionLog, but it updates existing transaction rows instead of inserting
        /// new ones.
        /// </summary>
        private async Task<bool> UpdatePaymentTransactionLog(SettlementLogVM settlementLog)
        {
            try
            {
                //1. get Client details from Client module
                var computeRuleRequest = JsonConvert.DeserializeObject<ComputeRuleRequestModel>(settlementLog.ClientRequest);
                var ruleDetail = _ruleDetailsManager.GetRuleDetail(computeRuleRequest.RuleCode);
                if(ruleDetail == null)
                {
                    throw new NoRecordFoundException($"Status verification: Rule code {computeRuleRequest.RuleCode} not found.");
                }

                var apiClient = _clientFactory.CreateClient();
                var token = await GetToken(new ComputeRuleResponseModel
                {
                    ClientId = ruleDetail.ClientId,
                    ClientSecret = ruleDetail.ClientSecret
                });
                apiClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.AuthToken);
                var paymentResponse = JsonConvert.DeserializeObject<SettlementResponseModel>(settlementLog.ProviderResponse);
                var url = $"{_apiSettings.PaymentUrl}/{paymentResponse.Id}/status";
                var verificationResponse = await apiClient.GetAsync(url);
                verificationResponse.EnsureSuccessStatusCode();
                var paymentVerificationResult = JsonConvert.DeserializeObject<SettlementResponseModel>(await verificationResponse.Content.ReadAsStringAsync());

                var providerRequest = JsonConvert.DeserializeObject<SettlementRequestModel>(settlementLog.ProviderRequest);
                bool presettlementSuccessful = false;
                var transactionLogs = new List<SettlementTransactionLog>();
                foreach (var party in paymentVerificationResult.Parties)
                {
                    //Validate status update against existing system defined status
                    var canConvert = System.Enum.TryParse(party.Status.Code, true, out PaymentStatus paymentStatus);
                    // The status code must name a PaymentStatus member, ignoring case. Any unknown
                    // code throws before anything is saved, so none of this record's rows are
                    // changed.
                    if(!canConvert) throw new Exception($"Unable to convert Bank3D payment status code {party.Status.Code}");

                    // If any one party reports "paid", in any casing, the presettled rows of the
                    // batch are released below.
                    if(party.Status.Code.ToLower() == "paid")
                    {
                        presettlementSuccessful = true;
                    }

                    // The existing row is looked up by the party reference, and its status code,
                    // description and status id are replaced.
                    var item = _coreSettlementTransactionLog.GetTransactionLog(party.Reference);
                    item.StatusCode = party.Status.Code;
                    item.StatusDescription = party.Status.Description;
                    item.PaymentStatusId = (int)paymentStatus;

                    transactionLogs.Add(item);
                }

                //Add presettled batch records if presettlement transaction if was successful
                if (presettlementSuccessful)
                {
                    // Presettled rows for the batch are forced to PAID, and their description
                    // comes from the enum's description via EnumHelper. They are saved in the same
                    // call as the party rows.
                    var presettledPayments = _coreSettlementTransactionLog.GetPresettledTransactionsByBatchRef(providerRequest.BatchReference);
                    foreach (var presettled in presettledPayments)
                    {
                        presettled.StatusCode = PaymentStatus.PAID.ToString();
                        presettled.StatusDescription = EnumHelper.ToDescription(PaymentStatus.PAID);
                        presettled.PaymentStatusId = (int)PaymentStatus.PAID;

                        transactionLogs.Add(presettled);
                    }
                }

                // All changed rows for the record are saved in one call before the settlement log
                // is closed.
                await _coreSettlementTransactionLog.UpdateTransactionLogsAsync(transactionLogs);

                log.Info($"Transactions for batch reference {providerRequest.BatchReference} saved successfully.");

                await UpdateSettlementLogAsync(settlementLog.Id,
                RequeryStatus.Completed);

                return true;
            }
            catch (NoRecordFoundException nrx)
            {
                throw nrx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the settlement log by id and sets its requery status and update time. The manager
        /// calls are synchronous, so Task.Run moves them off the calling thread. The method always
        /// returns true after they finish.
        /// </summary>
        private async Task<bool> UpdateSettlementLogAsync(long logId, RequeryStatus requeryStatus)
        {
            await Task.Run(() =>
            {
                //update settlement log
                var item = _settlementLogManager.GetSettlementLog(logId);
                item.RequeryStatusId = (int)requeryStatus;
                item.UpdatedAtUtc = DateTime.UtcNow;
                _settlementLogManager.Update(item);
                log.Info($"Settlement log updated for Id {logId} saved successfully.");
            });

            return true;
        }

        /// <summary>
        /// Works like VerifyOldRecordsPaymentStatus, but for current payments. It updates existing
        /// transaction rows instead of creating them, and errors for each record are logged without
        /// stopping the loop.
        /// </summary>
        public async Task VerifyPaymentStatus()
        {
            try
            {
                var unverifiedRecords = _settlementLogManager.GetUnverifiedPayments();
                log.Info($"About to fire payment verification job for {unverifiedRecords.Count()} job(s)");

                foreach (var result in unverifiedRecords)
                {
                    try
                    {
                        // A record with no provider response is treated as failed. Its transaction
                        // rows are set to FAILED first, and only then is the log marked Completed.
                        if (string.IsNullOrEmpty(result.ProviderResponse))
                        {
                            // If the merchant reference has no transaction rows, this throws
                            // NoRecordFoundException. The Completed update is then skipped, and
                            // the error is logged by the catch below.
                            await UpdateTransactionLogAsync(result.MerchantRef,
                            PaymentStatus.FAILED);

                            await UpdateSettlementLogAsync(result.Id,
                                RequeryStatus.Completed);
                            continue;
                        }
                        await UpdatePaymentTransactionLog(result);
                    }
                    catch (NoRecordFoundException nrx)
                    {
                        log.Error(nrx.Message??"", nrx);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message??"", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message??"", ex);
            }
        }

        
        /// <summary>
        /// Sets every transaction row for the merchant reference to the given status and saves them
        /// together. An empty result throws NoRecordFoundException.
        /// </summary>
        private async Task<bool> UpdateTransactionLogAsync(string merchantRef, PaymentStatus paymentStatus)
        {
            try
            {
                var transactionLogs = _coreSettlementTransactionLog.GetTransactionLogsByMerchantRef(merchantRef);
                if (transactionLogs.Count() < 1)
                {
                    throw new NoRecordFoundException($"No record found for MerchantRef {merchantRef}");
                }

                foreach (var trans in transactionLogs)
                {
                    // StatusCode stores the enum member name, such as "FAILED", and
                    // PaymentStatusId stores its numeric value.
                    trans.StatusCode = paymentStatus.ToString();
                    trans.StatusDescription = EnumHelper.ToDescription(paymentStatus);
                    trans.PaymentStatusId = (int)paymentStatus;
                }

                await _coreSettlementTransactionLog.UpdateTransactionLogsAsync(transactionLogs);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }


}
