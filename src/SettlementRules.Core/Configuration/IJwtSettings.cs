/*
 * JWT settings contract: a key string and an integer expiry period.
 */
namespace SettlementRules.Core.Configuration
{
    public interface IJwtSettings
    {
        int ExpirePeriod { get; set; }
        string Key { get; set; }

    }
}
