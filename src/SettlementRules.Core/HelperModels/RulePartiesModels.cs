/*
 * Read model for a rule party with its rule and participant names, shares and flags, plus a small
 * reply for edits that echoes the rule id alongside a message.
 */
using System;

namespace SettlementRules.Core.HelperModels
{
    public class RulePartiesDetailsModel
    {
        public long ID { get; set; }

        public long RuleDetailId { get; set; }

        public string RuleName { get; set; }

        public decimal PercentageShare { get; set; }

        public decimal FlatShare { get; set; }

        public long ParticipantId { get; set; }

        public string ParticipantName { get; set; }

        public bool IsPresettled { get; set; }

        public bool IsActive { get; set; }

        public DateTime DateCreated { get; set; }
    }

    public class RulePartiesEditResponse
    {
        public long RuleDetailId { get; set; }

        public string Message { get; set; }
    }
}
