/*
 * Log entry holding a client code, the client request, the provider request and response text, and
 * a merchant reference.
 */
namespace SettlementRules.Core.HelperModels
{
    public class SettlementLogVM
    {
        public long Id { get; set; }
        public string ClientCode { get; set; }
        public string ClientRequest { get; set; }
        public string ProviderRequest { get; set; }
        public string ProviderResponse { get; set; }
        public string MerchantRef { get; set; }
    }
}
