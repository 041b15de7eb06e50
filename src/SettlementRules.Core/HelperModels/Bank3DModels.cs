/*
 * Bank3D enums: debiting per item or per batch, and the payment category.
 */
namespace SettlementRules.Core.HelperModels
{
    public enum DebitMode
    {
        ITEM, BATCH
    }

    public enum PaymentType
    {
        SALARY,
        VENDOR,
        CBSNASSETTLEMENT,
        OTHER
    }
}
