/*
 * Result of computing a rule. It holds the rule's name and code, its source account and bank code,
 * the settlement mode and time as text, client ids and secret, and a list of parties, each with an
 * account, a bank code, a participant and the amount assigned to it.
 */
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class ComputeRuleResponseModel
    {
        public string Rulename { get; set; }
        public string Rulecode { get; set; }
        public string SourceAccountName { get; set; }
        public string SourceAccountNumber { get; set; }
        public string SourceBankCode { get; set; }
        public string SettlementMode { get; set; }
        public string SettlemenTime { get; set; }
        public string PaymentType { get; set; }
        public long ClientId { get; set; }
        public long SettlementEngineClientId { get; set; }
        public long CorporateId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until the code producing the result assigns a list.
        /// </summary>
        public List<ComputeRulePartiesResponseModel> RuleParties { get; set; }
    }

    public class ComputeRulePartiesResponseModel
    {
        public string Accountname { get; set; }
        public string Accountnumber { get; set; }
        public string Bankcode { get; set; }
        public decimal Amount { get; set; }
        public string Participantname { get; set; }
        public long ParticipantId { get; set; }
        public long RulePartyId { get; set; }
        public bool Ispresettled { get; set; }
    }
}
