/*
 * Token request body whose JsonProperty attributes fix the wire names, so ClientId is written as
 * "ClientID".
 */
using Newtonsoft.Json;

namespace SettlementRules.Core.HelperModels
{
    public class AuthTokenRequestModel
    {
        [JsonProperty("ClientID")]
        public string ClientId { get; set; }
        [JsonProperty("ClientSecret")]
        public string ClientSecret { get; set; }
        [JsonProperty("Expiry")]
        public int Expiry { get; set; }
    }
}
