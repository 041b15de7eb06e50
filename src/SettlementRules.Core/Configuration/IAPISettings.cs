/*
 * Contract over the payment API settings; it leaves out AccountValidationURL, so that value can
 * only be read through APISettings.
 */
namespace SettlementRules.Core.Configuration
{
    public interface IAPISettings
    {
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        long CorporateId { get; set; }
        int Expiry { get; set; }
        string PaymentUrl { get; set; }
        string TokenUrl { get; set; }
    }
}
