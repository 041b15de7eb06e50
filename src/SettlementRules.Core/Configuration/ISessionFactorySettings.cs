/*
 * Contract that identifies a session factory by its name and key strings.
 */
namespace SettlementRules.Core.Configuration
{
    public interface ISessionFactorySettings
    {
        string FactoryKey { get; set; }
        string FactoryName { get; set; }

    }
}
