/*
 * Persisted bank with name, short name and code; the managers project Code as BankCode.
 */
namespace SettlementRules.Core.Models
{
    public class Banks : BaseModel
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string ShortName { get; set; }
        public virtual string Code { get; set; }
    }
    
}
