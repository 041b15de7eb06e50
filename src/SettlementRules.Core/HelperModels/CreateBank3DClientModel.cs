/*
 * Input for creating a client record with numeric client and corporate ids, a secret and a payment
 * type, and every property is marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateBank3DClientModel
    {
        [Required]
        public string Name { get; set; }
        [Required]
        public long ClientId { get; set; }
        [Required]
        public string ClientSecret { get; set; }
        [Required]
        public long CorporateId { get; set; }
        [Required]
        public string PaymentType { get; set; }
    }
}
