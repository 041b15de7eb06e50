/*
 * Settable holder for the JWT key and integer expiry period, implementing IJwtSettings.
 */
namespace SettlementRules.Core.Configuration
{
    /// <summary>
    /// Jwt setting
    /// </summary>
    public class JwtSettings : IJwtSettings
    {
        public string Key { get; set; }
        public int ExpirePeriod { get; set; }
    }
}
