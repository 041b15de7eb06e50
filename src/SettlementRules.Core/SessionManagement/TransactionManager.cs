/*
 * Lends the repositories one NHibernate session. The session is taken lazily from the factory
 * registered under the configured key and is fetched again whenever the held one has been closed.
 */
using NHibernate;
using SettlementRules.Core.Configuration;
using SettlementRules.Core.SessionManagement.Contracts;
using Sylebex.Tools.NHibernate;

namespace SettlementRules.Core.SessionManagement
{
    /// <summary>
    /// Holds the current session of the configured factory for one scope, and closes it on dispose.
    /// </summary>
    public class TransactionManager : ITransactionManager
    {
        private readonly ISessionFactorySettings _sessionFactorySettings;
        private ISession _session;

        public TransactionManager(ISessionFactorySettings sessionFactorySettings)
        {
            _sessionFactorySettings = sessionFactorySettings;
        }

        /// <summary>
        /// Every access goes through GetSession, so a closed session is replaced on its next use.
        /// </summary>
        public ISession Session => GetSession();

        public ISession GetSession()
        {
            if (_session == null || !_session.IsOpen)
            {
                // The factory for this key must already be added, as Program.cs does before the
                // host is built.
                _session = NHibernateSessionManager.GetCurrentSession(_sessionFactorySettings.FactoryKey);
            }
            return _session;
        }

        public void Dispose()
        {
            // Null-safe when no session was ever requested in this scope.
            _session?.Dispose();
        }
    }
}
