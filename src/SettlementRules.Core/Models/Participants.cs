/*
 * Persisted payee of a rule, with a name, description and the account that receives its share.
 */
namespace SettlementRules.Core.Models
{
    public class Participants : BaseModel
    {
        public virtual long Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual AccountDetails AccountDetails { get; set; }
    }
}
