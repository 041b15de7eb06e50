/*
 * Holds the settings for an external payment API: the payment, token and account-validation URLs,
 * the client credentials, a corporate id and an integer expiry.
 */
namespace SettlementRules.Core.Configuration
{
    /// <summary>
    /// API settings
    /// </summary>
    public class APISettings : IAPISettings
    {
        public string PaymentUrl { get; set; }
        public string TokenUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public long CorporateId { get; set; }
        public int Expiry { get; set; }
        public string AccountValidationURL { get; set; }
    }
}
