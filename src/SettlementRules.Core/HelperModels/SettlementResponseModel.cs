/*
 * Provider reply to a settlement batch, holding a batch id and reference plus per-item results,
 * each with its own id, item reference, and a status code and description.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SettlementRules.Core.HelperModels
{
    public class SettlementResponseModel
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("BatchRef")]
        public string BatchReference { get; set; }

        /// <summary>
        /// If the JSON has no "Items" field, this stays an empty list rather than null.
        /// </summary>
        [JsonProperty("Items")]
        public IEnumerable<SettlementParticipantResponseModel> Parties { get; set; } = new List<SettlementParticipantResponseModel>();
    }

    public class SettlementParticipantResponseModel
    {
        [JsonProperty("ItemRef")]
        public string Reference { get; set; }

        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Status")]
        public Status Status { get; set; }
    }

    public class Status
    {
        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }
    }
}
