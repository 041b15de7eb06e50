/*
 * Reads over the settlement request log. Exists tells whether a merchant reference is already
 * logged for a client. The two requery lists select logs by RequeryStatusId, one for the pending
 * status and one for the pending old-record status, and project only the request, response and
 * reference fields. Both lists are unexecuted queries that run on enumeration.
 */
using NHibernate.Linq;
using SettlementRules.Core.Enums;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.Services 
{
    public class SettlementLogManager : Repository<SettlementLog>, ISettlementLogManager<SettlementLog>
    {
        private readonly ITransactionManager _transactionManager;

        public SettlementLogManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// Loads every matching row and counts them in memory rather than asking for a row count;
        /// any match gives true. The reference and the client code must both match, so the same
        /// reference under another client counts as absent.
        /// </summary>
        public bool Exists(string referenceNumber, string clientCode)
        {
            return _transactionManager.Session.QueryOver<SettlementLog>()
                .Where(a => a.MerchantRef == referenceNumber && a.ClientCode == clientCode).List().Count > 0;
        }

        /// <summary>
        /// The id is the key, so at most one row matches; null when no log has it.
        /// </summary>
        public SettlementLog GetSettlementLog(long logId)
        {
            return _transactionManager.GetSession().QueryOver<SettlementLog>().Where(a => a.Id == logId).SingleOrDefault();
        }

        /// <summary>
        /// Logs awaiting requery as old records. Only the fields needed to resend and check a request are
        /// projected.
        /// </summary>
        public IEnumerable<SettlementLogVM> GetUnverifiedOldPayments()
        {
            // The enum is compared by its int value, so stored RequeryStatusId values must follow
            // RequeryStatus numbering.
            return _transactionManager.GetSession().Query<SettlementLog>().Where(x => x.RequeryStatusId == (int)RequeryStatus.PendingOldRecord)
                 .Select(st => new SettlementLogVM
                 {
                     Id = st.Id,
                     ClientCode = st.ClientCode,
                     ClientRequest = st.ClientRequest,
                     ProviderRequest = st.ProviderRequest,
                     ProviderResponse = st.ProviderResponse,
                     MerchantRef = st.MerchantRef
                 });
        }

        /// <summary>
        /// Same projection as above, for logs awaiting requery.
        /// </summary>
        public IEnumerable<SettlementLogVM> GetUnverifiedPayments()
        {
            // Uses the same int comparison as above, against RequeryStatus.Pending.
            return _transactionManager.GetSession().Query<SettlementLog>().Where(x => x.RequeryStatusId == (int)RequeryStatus.Pending)
                .Select(st => new SettlementLogVM
                {
                    Id = st.Id,
                    ClientCode = st.ClientCode,
                    ClientRequest = st.ClientRequest,
                    ProviderRequest = st.ProviderRequest,
                    ProviderResponse = st.ProviderResponse,
                    MerchantRef = st.MerchantRef,
                });
        }
    }
}
