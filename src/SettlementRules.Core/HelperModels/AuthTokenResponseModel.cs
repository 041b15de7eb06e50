/*
 * Token reply body, in which the JSON field "Token" is read into AuthToken.
 */
using Newtonsoft.Json;

namespace SettlementRules.Core.HelperModels
{
    public class AuthTokenResponseModel
    {
        [JsonProperty("Token")]
        public string AuthToken { get; set; }
        [JsonProperty("Expiry")]
        public int Expiry { get; set; }
    }
}
