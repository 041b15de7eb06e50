/*
 * Lists every bank ordered by name, through the session of the shared transaction manager.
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
    /// Reads the banks shipped with the schema.
    /// </summary>
    public class BankManager : Repository<Banks>, IBankManager
    {
        private readonly ITransactionManager _transactionManager;

        public BankManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        public IEnumerable<Banks> GetCollection()
        {
            // ToList runs the query at once, so the returned list stays usable after the session
            // closes.
            return _transactionManager.Session.Query<Banks>().OrderBy(x => x.Name).ToList();
        }
    }
}
