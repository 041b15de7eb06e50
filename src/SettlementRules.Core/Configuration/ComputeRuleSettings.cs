namespace SettlementRules.Core.Configuration
{
    /// <summary>
    /// Compute Rule setting
    /// </summary>
    public class ComputeRuleSettings : IComputeRuleSettings
    {
        /// <summary>
        /// Deduction value bound from configuration for rule computation.
        /// </summary>
        public decimal CBSZenberaUniversityDeduction { get; set; }
    }
}
