/*
 * Input for adding a party to a rule, with both a percentage share and a flat share plus a
 * presettled flag, and no validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateRulePartiesModel
    {
        public long RuleDetailId { get; set; }

        public decimal PercentageShare { get; set; }

        public decimal FlatShare { get; set; }

        public long ParticipantId { get; set; }

        public bool IsPresettled { get; set; }
    }
}
