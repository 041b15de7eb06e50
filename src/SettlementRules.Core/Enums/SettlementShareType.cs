/*
 * How a rule splits settlement: Percentage 1, Flat 2, Hybrid 3; CoreRuleDetail casts stored ids to
 * these values.
 */
using System.ComponentModel;

namespace SettlementRules.Core.Enums
{
    public enum SettlementShareType
    {
        [Description("Percentage")]
        Percentage = 1,
        [Description("Flat")]
        Flat = 2,
        [Description("Hybrid")]
        Hybrid = 3
    };
}
