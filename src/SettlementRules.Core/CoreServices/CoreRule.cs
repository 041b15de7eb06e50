/*
 * Splits a settlement amount among the parties of a rule and records settlement logs.
 * ComputeRuleAsync loads the rule by code, checks that it belongs to the calling client and has
 * active parties, then hands off by share type to the flat, percentage or hybrid computation.
 * ComputeRuleWithTransactionNumbers is a separate flat-style split that uses a configured
 * deduction instead of the rule's own. Each computation rejects a settlement date more than a
 * minute in the past, refuses negative party amounts, and requires the party amounts to add up
 * exactly to the requested amount. The log methods store or update SettlementLog entries through
 * the log manager and check reference numbers per client.
 */
using Microsoft.AspNetCore.Hosting;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Services.Contracts;
using System.Threading.Tasks;
using SettlementRules.Core.HelperModels;
using System;
using SettlementRules.Core.Enums;
using System.Collections.Generic;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.Models;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Http;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Configuration;

namespace SettlementRules.Core.CoreServices
{
    
    public class CoreRule:ICoreRule
    {
        private readonly IRuleDetailManager<RuleDetails> _ruleDetailsManager;
        private readonly ISettlementLogManager<SettlementLog> _settlementLogManager;       
        private readonly IRulePartyManager<RuleParties> _rulePartiesManager;
        /// <summary>
        /// Static, so each construction replaces the logger shared by all instances.
        /// </summary>
        private static ILogger logger;
        private readonly IComputeRuleSettings _computeRuleSettings;
        /// <summary>
        /// The total that hybrid percentage shares must reach.
        /// </summary>
        private static decimal Percentage = 100M;
     
        public CoreRule(IHostingEnvironment host, IRuleDetailManager<RuleDetails> ruleDetailsManager, IRulePartyManager<RuleParties> rulePartiesManager, 
            ISettlementLogManager<SettlementLog> settlementLogManager, IComputeRuleSettings computeRuleSettings)
        {
            _ruleDetailsManager = ruleDetailsManager;
            _rulePartiesManager = rulePartiesManager;
            _settlementLogManager = settlementLogManager;
            _computeRuleSettings = computeRuleSettings;
            logger = new FileLogger(host);
        }

        public async Task<ComputeRuleResponseModel> ComputeRuleAsync(ComputeRuleRequestModel model,string clientCode)
        {
            ComputeRuleResponseModel ruleModel = null;
            try
            {
                // The work runs on a thread-pool task; any exception thrown inside, from the
                // checks below or from a computation, surfaces at this await.
                await Task.Run(() =>
                {
                    var ruleDetails = _ruleDetailsManager.GetRuleDetail(model.RuleCode);
                    if (ruleDetails == null)
                    {
                        throw new NoRecordFoundException("Rule Code does not exist");
                    }
                    // A rule belonging to another client is refused even when the rule code
                    // exists.
                    if (ruleDetails.SettlementEngineClientCode != clientCode)
                    {
                        throw new ClientDetailsMismatchException("Client code mismatch");
                    }
                    var parties = _rulePartiesManager.GetRuleParties(ruleDetails.ID, true);
                    // The second argument to GetRuleParties is true here and in the
                    // transaction-count split; an empty party list stops the computation.
                    if (parties.ToList().Count<1)
                    {                        
                        throw new NoRecordFoundException("No parties configure for the rule code");
                    }

                    // The rule's share type picks the split; each branch returns a fully filled
                    // response or throws.
                    switch (ruleDetails.SettlementShareType)
                    {
                        case SettlementShareType.Flat:
                            ruleModel=ComputeRuleFlat(ruleDetails, parties, model);
                            break;
                        case SettlementShareType.Percentage:
                            ruleModel=ComputeRulePercentage(ruleDetails,parties,model);
                            break;
                        case SettlementShareType.Hybrid:
                            ruleModel=ComputeRuleHybrid(ruleDetails,parties,model);
                            break;
                        // Any share type other than the three handled ends here.
                        default:
                            throw new Exception("No settlement share type found");
                    }
                });
            }
            
            catch (Exception ex)
            {
                throw ex;
            }
            return ruleModel;
        }

        /// <summary>
        /// Splits by transaction count using the configured deduction per transaction, not the
        /// rule's own deduction. The rule must belong to the calling client code.
        /// </summary>
        public ComputeRuleResponseModel ComputeRuleWithTransactionNumbers(ComputeRuleRequestModel model,string clientCode)
        {
            ComputeRuleResponseModel ruleModel = null;
            try
            {
                var ruleDetails = _ruleDetailsManager.GetRuleDetail(model.RuleCode);
                if (ruleDetails == null)
                {
                    throw new NoRecordFoundException("Rule Code does not exist");
                }
                if (ruleDetails.SettlementEngineClientCode != clientCode)
                {
                    throw new ClientDetailsMismatchException("Client code mismatch");
                }
                var parties = _rulePartiesManager.GetRuleParties(ruleDetails.ID, true);
                // Only null is refused; an empty list passes, the loop then adds nothing, and the
                // total check below fails unless Amount is 0.
                if (parties == null)
                {
                    throw new NoRecordFoundException("No parties configure for the rule code");
                }
                string settlementTime = string.Empty;
                if (!string.IsNullOrEmpty(model.SettlementDate))
                {
                    var settlementDate = Convert.ToDateTime(model.SettlementDate);
                    // A date up to one minute in the past is still accepted; the text is parsed by
                    // Convert.ToDateTime using the current culture.
                    if (settlementDate < DateTime.Now.AddMinutes(-1))
                    {
                        throw new Exception("DateTime has passed, only current date time and future date is allowed");
                    }
                    // The time is converted to UTC to match the Z suffix.
                    settlementTime = settlementDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                }
                else
                {
                    throw new Exception("Unable to get Settlement Date");
                }
                // PaymentType, client ids, corporate id and client secret are not copied here,
                // unlike in the share-type computations.
                ruleModel = new ComputeRuleResponseModel();
                ruleModel.Rulename = ruleDetails.RuleName;
                ruleModel.Rulecode = ruleDetails.RuleCode;
                ruleModel.SettlementMode = $"{ruleDetails.SettlementMode}";
                ruleModel.SettlemenTime = settlementTime;
                ruleModel.SourceAccountName = ruleDetails.SourceAccountName;
                ruleModel.SourceAccountNumber = ruleDetails.SourceAccountNumber;
                ruleModel.SourceBankCode = ruleDetails.BankCode;
                List<ComputeRulePartiesResponseModel> ruleParties = new List<ComputeRulePartiesResponseModel>();

                // val is reused across iterations, and sum must end equal to model.Amount.
                decimal sum = 0.0M;
                decimal val = 0.0M;
                foreach (var party in parties)
                {

                    // Flat parties get count times share, rounded to 4 decimal places. Any other party
                    // gets the remainder, e.g. amount 1000, 10 transactions, deduction 5: that
                    // party gets 1000 - 50 = 950.
                    if (party.FlatShare > 0.0M)
                    {
                        val = Math.Round(model.NumberofTransactions * party.FlatShare,4);
                    }
                    else
                    {
                        val = Math.Round((model.Amount- (_computeRuleSettings.CBSZenberaUniversityDeduction*model.NumberofTransactions)),4);
                    }
                    if (val < 0.0M)
                    {
                        throw new ComputedAmountCannotLessThanZero("Computed amount cannot less than zero");
                    }
                    sum = sum + val;
                    var ruleParty = new ComputeRulePartiesResponseModel { Amount = val, Ispresettled = party.IsPresettled, Participantname = party.Name, 
                        Accountname = party.AccountName, Accountnumber = party.AccountNumber, Bankcode = party.Code, ParticipantId=party.ParticipantId,RulePartyId=party.RulePartyId };
                    ruleParties.Add(ruleParty);
                }
                // The flat payouts and the remainder must cancel exactly: with amount 1000, 10
                // transactions and a configured deduction of 5, one flat party with share 5 gets
                // 50 and the other gets 950, which passes; a flat share of 4 would give 40 + 950 =
                // 990 and throw.
                if (sum != model.Amount)
                {
                    throw new ComputedAmountNotEqualSplitAmount("Computed values does not equal to the split Amount");
                }
                ruleModel.RuleParties = ruleParties;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return ruleModel;
        }


        /// <summary>
        /// Each party gets its percentage of the amount plus any flat share.
        /// </summary>
        private ComputeRuleResponseModel ComputeRulePercentage(RuleDetailsModel ruleDetail, IEnumerable<RuleComputationModel> parties, 
            ComputeRuleRequestModel model)
        {
            ComputeRuleResponseModel ruleModel = null;
            try
            {
                string settlementTime = string.Empty;
                if (!string.IsNullOrEmpty(model.SettlementDate))
                {
                    var settlementDate = Convert.ToDateTime(model.SettlementDate);
                    // Dates more than a minute in the past are refused before any party amount is
                    // computed.
                    if (settlementDate < DateTime.Now.AddMinutes(-1))
                    {
                        throw new Exception("DateTime has passed, only current date time and future date is allowed");
                    }
                    settlementTime = settlementDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                }
                else
                {
                    throw new Exception("Unable to get Settlement Date");
                }
                var sum = 0.0M;
                ruleModel = new ComputeRuleResponseModel();
                ruleModel.Rulename = ruleDetail.RuleName;
                ruleModel.Rulecode = ruleDetail.RuleCode;
                ruleModel.SettlementMode = $"{ruleDetail.SettlementMode}";
                ruleModel.SettlemenTime = settlementTime;
                ruleModel.SourceAccountName = ruleDetail.SourceAccountName;
                ruleModel.SourceAccountNumber = ruleDetail.SourceAccountNumber;
                ruleModel.SourceBankCode = ruleDetail.BankCode;
                ruleModel.PaymentType = ruleDetail.PaymentType;
                ruleModel.ClientId = ruleDetail.ClientId;
                ruleModel.SettlementEngineClientId = ruleDetail.SettlementEngineClientId;
                ruleModel.CorporateId = ruleDetail.CorporateId;
                ruleModel.ClientSecret = ruleDetail.ClientSecret;
                List<ComputeRulePartiesResponseModel> ruleParties = new List<ComputeRulePartiesResponseModel>();

                foreach (var party in parties)
                {
                    // The percentage part is rounded to 4 places and the flat share is added on
                    // top: with amount 1000, a 60% party gets 600 and a 40% party 400, summing to
                    // 1000; giving the first party a flat share of 10 makes it 610 and the total
                    // 1010.
                    var val = Math.Round(((party.PercentageShare/100.0M)*model.Amount),4)+party.FlatShare;
                    sum = sum + val;
                    var ruleParty = new ComputeRulePartiesResponseModel{Amount=val,Ispresettled=party.IsPresettled,Participantname=party.Name,Accountname=party.AccountName,
                    Accountnumber=party.AccountNumber,Bankcode=party.Code, ParticipantId = party.ParticipantId, RulePartyId = party.RulePartyId };
                    // The negative check comes after sum is updated but before the party is added,
                    // so a negative amount aborts the whole split.
                    if (val<0.0M)
                    {
                        throw new ComputedAmountCannotLessThanZero("Computed amount cannot less than zero");
                    }
                    ruleParties.Add(ruleParty);
                }
                
                // Percentages and flat shares together must land exactly on the amount; no
                // leftover is assigned to any party.
                if (sum != model.Amount)
                {
                    throw new ComputedAmountNotEqualSplitAmount("Computed values does not equal to the split Amount");
                }
                ruleModel.RuleParties = ruleParties;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ruleModel;
        }

        /// <summary>
        /// Flat split: each party with a flat share gets that share times the transaction count,
        /// and any other party gets the amount minus the rule's deduction times the count.
        /// </summary>
        private ComputeRuleResponseModel ComputeRuleFlat(RuleDetailsModel ruleDetail, IEnumerable<RuleComputationModel> parties, ComputeRuleRequestModel model)
        {
            ComputeRuleResponseModel ruleModel = null;
            try
            {
                // A transaction count of zero is refused, before the settlement date is checked.
                if (model.NumberofTransactions==0)
                {
                    throw new Exception("Bad request, all fields are required");
                }
                string settlementTime = string.Empty;
                if (!string.IsNullOrEmpty(model.SettlementDate))
                {
                    var settlementDate = Convert.ToDateTime(model.SettlementDate);
                    if (settlementDate < DateTime.Now.AddMinutes(-1))
                    {
                        throw new Exception("DateTime has passed, only current date time and future date is allowed");
                    }
                    settlementTime = settlementDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                }
                else
                {
                    throw new Exception("Unable to get Settlement Date");
                }
                ruleModel = new ComputeRuleResponseModel();
                ruleModel.Rulename = ruleDetail.RuleName;
                ruleModel.Rulecode = ruleDetail.RuleCode;
                ruleModel.SettlementMode = $"{ruleDetail.SettlementMode}";
                ruleModel.SettlemenTime = settlementTime;
                ruleModel.SourceAccountName = ruleDetail.SourceAccountName;
                ruleModel.SourceAccountNumber = ruleDetail.SourceAccountNumber;
                ruleModel.SourceBankCode = ruleDetail.BankCode;
                ruleModel.PaymentType = ruleDetail.PaymentType;
                ruleModel.SettlementEngineClientId = ruleDetail.SettlementEngineClientId;
                ruleModel.ClientId = ruleDetail.ClientId;
                ruleModel.CorporateId = ruleDetail.CorporateId;
                ruleModel.ClientSecret = ruleDetail.ClientSecret;
                List<ComputeRulePartiesResponseModel> ruleParties = new List<ComputeRulePartiesResponseModel>();

                decimal sum = 0.0M;              
                foreach (var party in parties)
                {
                    decimal val = 0.0M;
                    // Parties are classified by FlatShare alone, so a party with zero flat share
                    // gets the remainder whatever its percentage.
                    if (party.FlatShare > 0.0M)
                    {
                        // Rounded to 4 decimal places, as the remainder below.
                        val = Math.Round(model.NumberofTransactions * party.FlatShare,4);
                    }
                    else
                    { 
                        // The remainder uses the rule's Deduction, not the sum of the flat shares,
                        // so every party without a flat share gets this same amount: with amount
                        // 500, 20 transactions and deduction 2.5 it is 450; two such parties would
                        // give 900.
                        val =Math.Round((model.Amount- (ruleDetail.Deduction * model.NumberofTransactions)),4);
                    }
                    if(val < 0.0M)
                    {
                        throw new ComputedAmountCannotLessThanZero("Computed amount cannot less than zero");
                    }
                    sum = sum + val;
                    var ruleParty = new ComputeRulePartiesResponseModel{Amount=val,Ispresettled=party.IsPresettled,Participantname=party.Name,Accountname=party.AccountName,
                    Accountnumber=party.AccountNumber,Bankcode=party.Code, ParticipantId = party.ParticipantId, RulePartyId = party.RulePartyId };
                    ruleParties.Add(ruleParty);
                }
                // Passes only when the flat payouts equal Deduction times the count and exactly
                // one party takes the remainder, or the payouts alone cover the amount: 20 × 2.5 =
                // 50 plus 450 makes 500.
                if (sum!=model.Amount)
                {
                    throw new ComputedAmountNotEqualSplitAmount("Computed values does not equal to the split Amount");
                }
                ruleModel.RuleParties = ruleParties;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return ruleModel;
        }

        /// <summary>
        /// Hybrid split: flat shares are paid first, per transaction, and the percentage shares
        /// divide what is left.
        /// </summary>
        private ComputeRuleResponseModel ComputeRuleHybrid(RuleDetailsModel ruleDetail, IEnumerable<RuleComputationModel> parties, ComputeRuleRequestModel model)
        {
            ComputeRuleResponseModel ruleModel = null;
            try
            {
                string settlementTime = string.Empty;
                if (!string.IsNullOrEmpty(model.SettlementDate))
                {
                    var settlementDate = Convert.ToDateTime(model.SettlementDate);
                    if (settlementDate < DateTime.Now.AddMinutes(-1))
                    {
                        throw new Exception("DateTime has passed, only current date time and future date is allowed");
                    }
                    settlementTime = settlementDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                }
                else
                {
                    throw new Exception("Unable to get Settlement Date");
                }
                var sum = 0.0M;
                ruleModel = new ComputeRuleResponseModel();
                ruleModel.Rulename = ruleDetail.RuleName;
                ruleModel.Rulecode = ruleDetail.RuleCode;
                ruleModel.SettlementMode = $"{ruleDetail.SettlementMode}";
                ruleModel.SettlemenTime = settlementTime;
                ruleModel.SourceAccountName = ruleDetail.SourceAccountName;
                ruleModel.SourceAccountNumber = ruleDetail.SourceAccountNumber;
                ruleModel.SourceBankCode = ruleDetail.BankCode;
                ruleModel.PaymentType = ruleDetail.PaymentType;
                ruleModel.ClientId= ruleDetail.ClientId;
                ruleModel.SettlementEngineClientId = ruleDetail.SettlementEngineClientId;
                ruleModel.CorporateId = ruleDetail.CorporateId;
                ruleModel.ClientSecret = ruleDetail.ClientSecret;
                List<ComputeRulePartiesResponseModel> ruleParties = new List<ComputeRulePartiesResponseModel>();
                // remainder starts as the full amount and drops by each flat payout, leaving the
                // base for the percentage shares.
                decimal remainder = model.Amount;

                // A party with both a flat and a percentage share appears in both loops and gets
                // two entries; a party with neither gets none.
                foreach (var party in parties.Where(x=>x.FlatShare>0.0M))
                {
                    var val = Math.Round(party.FlatShare * model.NumberofTransactions,4);
                    remainder = remainder - val;
                    sum = sum + val;
                    var ruleParty = new ComputeRulePartiesResponseModel
                    {
                        Amount = val,
                        Ispresettled = party.IsPresettled,
                        Participantname = party.Name,
                        Accountname = party.AccountName,
                        Accountnumber = party.AccountNumber,
                        Bankcode = party.Code
                        , ParticipantId = party.ParticipantId,
                        RulePartyId = party.RulePartyId
                    };
                    if (val < 0.0M)
                    {
                        throw new ComputedAmountCannotLessThanZero("Computed amount cannot less than zero");
                    }
                    ruleParties.Add(ruleParty);
                }
                // This query re-enumerates parties, as the flat loop did.
                var percentageParties = parties.Where(x => x.PercentageShare > 0.0M);               
                var percentageShareSum = 0.0M;
                foreach (var party in percentageParties)
                {
                    // Each share is a percentage of the remainder, not of the full amount: with
                    // amount 1000, 10 transactions and one flat party at 5, the remainder is 950
                    // and parties at 70% and 30% get 665 and 285.
                    var val = Math.Round(party.PercentageShare / 100.0M * remainder,4);
                    sum = sum + val;
                    percentageShareSum = percentageShareSum + party.PercentageShare;
                    var ruleParty = new ComputeRulePartiesResponseModel
                    {
                        Amount = val,
                        Ispresettled = party.IsPresettled,
                        Participantname = party.Name,
                        Accountname = party.AccountName,
                        Accountnumber = party.AccountNumber,
                        Bankcode = party.Code
                        , ParticipantId = party.ParticipantId,
                        RulePartyId = party.RulePartyId
                    };
                    if (val < 0.0M)
                    {
                        throw new ComputedAmountCannotLessThanZero("Computed amount cannot less than zero");
                    }
                    ruleParties.Add(ruleParty);
                }
                // The 100% check runs only after all shares are computed, so a bad configuration
                // is reported here rather than at the first party.
                if (Percentage != percentageShareSum)
                {
                    throw new InvalidPercentageConfigurationException("Total percentage for parties is not equal to 100%");
                }
                
                // In the example, 50 + 665 + 285 = 1000 passes; rounding to 4 places or a negative
                // remainder can make the total differ and throw here.
                if (sum != model.Amount)
                {
                    throw new ComputedAmountNotEqualSplitAmount("Computed values does not equal to the split Amount");
                }
                ruleModel.RuleParties = ruleParties;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ruleModel;
        }

        /// <summary>
        /// Stores the log entry on a thread-pool task and returns true once stored; a failure is
        /// written to the file log with its message, stack trace and source, then rethrown.
        /// </summary>
        public async Task<bool> LogAsync(SettlementLog log)
        {
            try
            {
                await Task.Run(() =>
                {
                    _settlementLogManager.Add(log);
                });
                return true;
            }
            catch (Exception e)
            {
                logger.Error($"{e.Message}{e.StackTrace}{e.Source}");
                throw;
            }
        }

        /// <summary>
        /// Same as LogAsync but updates an existing entry; failures are logged and rethrown.
        /// </summary>
        public async Task<bool> UpdateLogAsync(SettlementLog log)
        {
            try
            {
                await Task.Run(() =>
                {
                    _settlementLogManager.Update(log);
                });
                return true;
            }
            catch (Exception e)
            {
                logger.Error($"{e.Message}{e.StackTrace}{e.Source}");
                throw;
            }
        }

        /// <summary>
        /// Returns whatever the log manager returns for this id.
        /// </summary>
        public SettlementLog GetSettlementLog(long id)
        {       
            return _settlementLogManager.Get(id);
        }

        /// <summary>
        /// Tells whether this reference number is already logged for this client code, through the
        /// log manager's Exists with both values.
        /// </summary>
        public bool ConfirmReferenceNumber(string referenceNumber,string clientCode)
        {
            return _settlementLogManager.Exists(referenceNumber,clientCode);
        }
    }
}
