/*
 * Input for computing a rule: a rule code, an amount, references, a narration and a settlement
 * date given as text, all marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class ComputeRuleRequestModel
    {
        [Required]
        public string RuleCode { get; set; }

        [Required]
        public decimal Amount { get; set; }

        [Required]
        public string ReferenceNumber { get; set; }

        [Required]
        public string Narration { get; set; }

        [Required]
        public string SettlementDate { get; set; }

        /// <summary>
        /// NumberofTransactions has no Required attribute, so it is 0 when absent.
        /// </summary>
        public int NumberofTransactions { get; set; }
    }
}
