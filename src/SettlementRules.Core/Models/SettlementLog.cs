/*
 * Stored record of one settlement request: the client's request, the computed response, the
 * provider request and reply, keyed by merchant reference and client code; RequeryStatusId decides
 * which requery list SettlementLogManager puts it in.
 */
namespace SettlementRules.Core.Models
{
    public class SettlementLog : BaseModel
    {
        public virtual long Id { get; set; }
        public virtual string ClientCode { get; set; }
        public virtual string ClientRequest { get; set; }
        public virtual string ComputeResponse { get; set; }
        public virtual string MerchantRef { get; set; }
        public virtual string ProviderRequest { get; set; }
        public virtual int RequeryStatusId { get; set; }
        public virtual string ProviderResponse { get; set; }
    }
}
