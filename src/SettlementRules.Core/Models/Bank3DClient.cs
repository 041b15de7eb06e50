/*
 * Persisted client credentials with a corporate id and a payment type; RuleDetailManager copies
 * ClientId, ClientSecret, CorporateId and PaymentType into the rule model it returns.
 */
namespace SettlementRules.Core.Models
{
    public class Bank3DClient : BaseModel
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual long ClientId { get; set; }
        public virtual string ClientSecret { get; set; }
        public virtual long CorporateId { get; set; } 
        public virtual string PaymentType { get; set; }
    }
}
