/*
 * Exposes an NHibernate session through a property and a method; the manager itself is disposable.
 */
using NHibernate;
using System;

namespace SettlementRules.Core.SessionManagement.Contracts
{
    public interface ITransactionManager : IDisposable
    {
        ISession Session { get; }

        ISession GetSession();
    }
}
