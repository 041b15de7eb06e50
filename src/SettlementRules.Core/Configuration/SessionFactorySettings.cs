/*
 * Settable holder for a session factory's name and key, implementing ISessionFactorySettings, with
 * no logic of its own.
 */
namespace SettlementRules.Core.Configuration
{
    /// <summary>
    /// SessionFactory setting
    /// </summary>
    public class SessionFactorySettings : ISessionFactorySettings
    {
        public string FactoryName { get; set; }
        public string FactoryKey { get; set; }
    }
}
