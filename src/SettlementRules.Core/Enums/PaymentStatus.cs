/*
 * Payment states stored as ints 0 to 5, from NONE through PAID, each with a Description giving its
 * display name.
 */
using System.ComponentModel;

namespace SettlementRules.Core.Enums
{
    public enum PaymentStatus
    {
        [Description("None")]
        NONE = 0,
        [Description("Pending")]
        PENDING = 1,
        [Description("Waiting")]
        WAITING = 2,
        [Description("Declined")]
        DECLINED = 3,
        [Description("Failed")]
        FAILED = 4,
        [Description("Paid")]
        PAID = 5
    }
}
