/*
 * Client credentials made of a client code and an hmac string, both Required.
 */
using SettlementRules.Core.Enums;
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CredentialModel
    {
        [Required]
        public string ClientCode { get; set; }
        [Required]
        public string hmac { get; set; }
    }
}
