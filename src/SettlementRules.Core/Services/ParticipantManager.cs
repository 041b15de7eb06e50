/*
 * Answers participant queries on top of the generic repository through the shared transaction
 * manager's session. The name is treated as the duplicate key: one overload checks any use of a
 * name, and the other leaves one participant out so it can keep its own. Listings either flatten
 * each participant together with its account's id, name and number, or return deferred pages of
 * entities.
 */
using NHibernate.Linq;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.Services
{
    /// <summary>
    /// Repository for the participants that receive shares.
    /// </summary>
    public class ParticipantManager : Repository<Participants>, IParticipantManager<Participants>
    {
        private readonly ITransactionManager _transactionManager;

        public ParticipantManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        public bool Exists(string participantName)
        {
            // True when any participant already uses this name.
            return _transactionManager.Session.QueryOver<Participants>().Where(a => a.Name == participantName).RowCount() > 0;
        }

        /// <summary>
        /// Leaves out the participant with this id, so a participant can be saved again with its own name.
        /// </summary>
        public bool Exists(string participantName, long participantId)
        {
            return _transactionManager.Session.QueryOver<Participants>().Where(a => a.Name == participantName && a.Id != participantId).RowCount() > 0;
        }

        public Participants GetParticipant(string participantName)
        {
            // Returns null when no participant has this name.
            return _transactionManager.Session.QueryOver<Participants>().Where(a => a.Name == participantName).SingleOrDefault();
        }

        public IEnumerable<ParticipantDetailsModel> GetParticipants()
        {
            // Returned without materializing, so the query runs only when it is enumerated and
            // needs the session still open at that time.
            return _transactionManager.Session.Query<Participants>().Select(x => new ParticipantDetailsModel
            {
                ID = x.Id,
                Name = x.Name,
                Description = x.Description,
                AccountDetailId = x.AccountDetails.Id,
                AccountName = x.AccountDetails.AccountName,
                AccountNumber = x.AccountDetails.AccountNumber,
                DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy")
            });
        }

        public IEnumerable<Participants> GetParticipants(int skip, int take)
        {
            // Future defers the query until first enumerated. Skip is the index of the first row
            // returned.
            return GetCriteria().SetFirstResult(skip).SetMaxResults(take).Future<Participants>();
        }
    }
}
