/*
 * Persisted bank account: a name and number tied to one Banks entry, with timestamps inherited
 * from BaseModel.
 */
namespace SettlementRules.Core.Models
{
    public class AccountDetails : BaseModel
    {
        public virtual long Id { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string AccountNumber { get; set; }
        public virtual Banks Banks { get; set; }
    }
}
