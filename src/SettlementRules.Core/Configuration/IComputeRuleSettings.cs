/*
 * Exposes a single decimal deduction setting used when computing rules.
 */
namespace SettlementRules.Core.Configuration
{
    public interface IComputeRuleSettings
    {
        decimal CBSZenberaUniversityDeduction { get; set; }

    }
}
