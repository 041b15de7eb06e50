/*
 * Links one participant to one rule with its share as a percentage and a flat amount, plus
 * presettled and active flags; RulePartyManager filters on IsActive when building computation
 * rows.
 */
namespace SettlementRules.Core.Models
{
    public class RuleParties : BaseModel
    {
        public virtual long Id { get; set; }
        public virtual RuleDetails RuleDetails { get; set; }
        public virtual decimal PercentageShare { get; set; }
        public virtual decimal FlatShare { get; set; }
        public virtual Participants Participants { get; set; }
        public virtual bool IsPresettled { get; set; }
        public virtual bool IsActive { get; set; }
    }
}
