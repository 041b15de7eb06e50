/*
 * Input for creating a rule, holding names, a source account, settlement mode and time ids, two
 * client ids, a share type id and a deduction. None of its properties carries a validation
 * attribute, so absent values arrive as null or zero.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateRuleDetailsModel
    {
        public string RuleName { get; set; }
        public string RuleCode { get; set; }
        public string Description { get; set; }
        public long SourceAccountId { get; set; }
        public int SettlementModeId { get; set; }
        public int SettlementTime { get; set; }
        public int SettlementEngineClientId { get; set; }
        public int Bank3DClientId { get; set; }
        public int ShareTypeId { get; set; }
        public decimal Deduction { get; set; }
    }
}
