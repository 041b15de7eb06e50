using NHibernate;
using System.Collections.Concurrent;

namespace Sylebex.Tools.NHibernate
{
    /// <summary>
    /// Hands out the current session of each registered session factory, keeping it in the context
    /// through ContextManager so that one logical call shares one session.
    /// </summary>
    public static class NHibernateSessionManager
    {
        private static readonly ConcurrentDictionary<string, ISessionFactory> factories = new ConcurrentDictionary<string, ISessionFactory>();

        public static void AddSessionFactory(string factoryKey, ISessionFactory sessionFactory)
        {
            factories[factoryKey] = sessionFactory;
        }

        public static ISession GetCurrentSession(string factoryKey)
        {
            var session = ContextManager.Get<ISession>(factoryKey);
            if (session == null || !session.IsOpen)
            {
                session = factories[factoryKey].OpenSession();
                ContextManager.Set(factoryKey, session);
            }
            return session;
        }
    }
}
