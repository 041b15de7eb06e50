/*
 * Persisted settlement rule: name and code, source account, client and Bank3DClient links, a cron
 * expression for timing, a flat deduction and integer ids for mode, share type and time.
 */
using SettlementRules.Core.Enums;

namespace SettlementRules.Core.Models
{
    public class RuleDetails : BaseModel
    {
        public virtual long Id { get; set; }
        public virtual string RuleName { get; set; }
        public virtual string RuleCode { get; set; }
        public virtual string Description { get; set; }
        public virtual AccountDetails AccountDetails { get; set; }
        public virtual int SettlementModeId { get; set; }
        public virtual int SettlementShareTypeId { get; set; }
        public virtual int SettlementTimeId { get; set; }
        public virtual Client Client { get; set; }
        public virtual string SettlementTimeCronExpression { get; set; }
        public virtual Bank3DClient Bank3DClient { get; set; }
        public virtual decimal FlatShareDeduction { get; set; }


        /// <summary>
        /// Casts the stored id straight to SettlementMode; an id with no matching member still
        /// casts to an unnamed enum value rather than failing.
        /// </summary>
        public SettlementMode GetSettlementMode()
        {
            return (SettlementMode)SettlementModeId;

        }

    }
}
