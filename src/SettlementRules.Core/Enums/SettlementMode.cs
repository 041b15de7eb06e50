using System.ComponentModel;

namespace SettlementRules.Core.Enums
{
    /// <summary>
    /// Defines Settlement mode of payment
    /// 
    ///     Bulk Payment, Line-by-line payment
    /// </summary>
    public enum SettlementMode
    {
        /// <summary>
        /// Stored as SettlementModeId and cast back when read.
        /// </summary>
        [Description("Bulk")]
        Bulk = 1,
        [Description("LineByLine")]
        LineByLine = 2
    };
}
