/*
 * Outgoing settlement batch with the debit account details and a list of items, one per
 * beneficiary. JsonProperty maps each property to its wire name, so BatchReference is sent as
 * "BatchRef" and Parties as "Items".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class SettlementRequestModel
    {
        [JsonProperty("BatchRef")]
        public string BatchReference { get; set; }
        [JsonProperty("ReferenceNumber")]
        public string ReferenceNumber { get; set; }
        [JsonProperty("PaymentType")]
        public string PaymentType { get; set; }
        [JsonProperty("DebitMode")]
        public string DebitMode { get; set; }
        [JsonProperty("FromAccountNumber")]
        public string FromAccountNumber { get; set; }
        [JsonProperty("FromBankCode")]
        public string FromBankCode { get; set; }
        [JsonProperty("Narration")]
        public string Narration { get; set; }
        /// <summary>
        /// Serialized as a JSON number under "CorporateID".
        /// </summary>
        [JsonProperty("CorporateID")]
        public long CorporateId { get; set; }
        [JsonProperty("ProcessDate")]
        public string ProcessDate { get; set; }
        /// <summary>
        /// The blank line below does not matter: this attribute still applies to Parties, which
        /// starts as an empty list, so an unfilled batch serializes an empty array rather than
        /// null.
        /// </summary>
        [JsonProperty("Items")]

        public IEnumerable<SettlementParticipantRequestModel> Parties { get; set; } = new List<SettlementParticipantRequestModel>();

    }

    /// <summary>
    /// One payment item whose C# names differ from its wire names; for example, ParticipantName
    /// travels as "BeneficiaryName" and Reference as "ItemRef".
    /// </summary>
    public class SettlementParticipantRequestModel
    {
        [JsonProperty("BeneficiaryName")]
        public string ParticipantName { get; set; }
        [JsonProperty("BeneficiaryRef")]
        public string ParticipantReference { get; set; }
        [JsonProperty("ItemRef")]
        public string Reference { get; set; }
        [JsonProperty("Amount")]
        public decimal Amount { get; set; }
        [JsonProperty("Narration")]
        public string Narration { get; set; }
        [JsonProperty("AccountNumber")]
        public string AccountNumber { get; set; }
        [JsonProperty("BankCode")]
        public string BankCode { get; set; }
    }
}
