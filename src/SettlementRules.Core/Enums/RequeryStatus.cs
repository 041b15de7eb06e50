/*
 * Requery progress states 1 to 3; Completed carries the Description "Queried", so its name and
 * description differ.
 */
using System.ComponentModel;

namespace SettlementRules.Core.Enums
{

    public enum  RequeryStatus
    {
        [Description("Pending")]
        Pending = 1,
        [Description("PendingOldRecord")]
        PendingOldRecord = 2,
        [Description("Queried")]
        Completed = 3
    }
}
