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
    /// Repository for the Bank3D gateway clients.
    /// </summary>
    public class Bank3DClientManager : Repository<Bank3DClient>, IBank3DClientManager<Bank3DClient>
    {
        private readonly ITransactionManager _transactionManager;

        public Bank3DClientManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        public bool Exists(string corporateId)
        {
            var id = long.Parse(corporateId);
            return _transactionManager.Session.QueryOver<Bank3DClient>().Where(a => a.CorporateId == id).RowCount() > 0;
        }

        /// <summary>
        /// The client with this corporate id, secret and name together, if any.
        /// </summary>
        public Bank3DClient GetClientDetails(long corporateId, string clientSecret, string name)
        {
            return _transactionManager.Session.QueryOver<Bank3DClient>()
                .Where(a => a.CorporateId == corporateId && a.ClientSecret == clientSecret && a.Name == name).Take(1).SingleOrDefault();
        }

        /// <summary>
        /// Same lookup, leaving out the client with this id.
        /// </summary>
        public Bank3DClient GetClientDetails(long corporateId, string clientSecret, string name, int id)
        {
            return _transactionManager.Session.QueryOver<Bank3DClient>()
                .Where(a => a.CorporateId == corporateId && a.ClientSecret == clientSecret && a.Name == name && a.Id != id).Take(1).SingleOrDefault();
        }

        /// <summary>
        /// The id is an int, so the session is asked with an int rather than through Get(long).
        /// </summary>
        public Bank3DClient GetClient(int Id)
        {
            return _transactionManager.Session.Get<Bank3DClient>(Id);
        }

        public IEnumerable<Bank3DClient> GetClients()
        {
            return _transactionManager.Session.Query<Bank3DClient>().ToList();
        }

        public IEnumerable<Bank3DClient> GetClients(int skip, int take)
        {
            return GetCriteria().SetFirstResult(skip).SetMaxResults(take).Future<Bank3DClient>();
        }
    }
}
