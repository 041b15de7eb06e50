/*
 * Looks up clients by code, name or integer id and lists them, all through the session of the
 * shared transaction manager. Lookups return null when nothing matches. The full listing is loaded
 * at once, and the paged listing waits until it is enumerated.
 */
using NHibernate.Linq;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.Services
{
    /// <summary>
    /// Repository for the clients of the settlement engine.
    /// </summary>
    public class ClientManager : Repository<Client>, IClientManager<Client>
    {
        private readonly ITransactionManager _transactionManager;

        public ClientManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        public bool Exists(string clientCode)
        {
            // True when any client already has this code.
            return _transactionManager.Session.QueryOver<Client>().Where(a => a.Code == clientCode).RowCount() > 0;
        }

        public Client GetClientDetails(string clientCode)
        {
            return _transactionManager.Session.QueryOver<Client>().Where(a => a.Code == clientCode).SingleOrDefault();
        }

        public Client GetClient(string Name)
        {
            // Matches on the display name, not on the code.
            return _transactionManager.Session.QueryOver<Client>().Where(a => a.Name == Name).SingleOrDefault();
        }

        /// <summary>
        /// The id is an int, so the session is asked with an int rather than through Get(long).
        /// </summary>
        public Client GetClient(int Id)
        {
            return _transactionManager.Session.Get<Client>(Id);
        }

        public IEnumerable<Client> GetClients()
        {
            // Loaded at once with ToList, so it can be used after the session closes.
            return _transactionManager.Session.Query<Client>().ToList();
        }

        public IEnumerable<Client> GetClients(int skip, int take)
        {
            // Future defers the query until first enumerated. Skip 20 with take 20 reads the
            // second block of 20 clients.
            return GetCriteria().SetFirstResult(skip).SetMaxResults(take).Future<Client>();
        }
    }
}
