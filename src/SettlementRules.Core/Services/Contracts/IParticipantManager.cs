/*
 * Extends the generic repository with participant listings, lookup and existence checks by name,
 * and aggregate statistics.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public interface IParticipantManager<T> : IRepository<T> where T : class
    {
        /// <summary>
        /// The full listing yields ParticipantDetailsModel objects, while the paged overload yields
        /// Participants entities.
        /// </summary>
        IEnumerable<ParticipantDetailsModel> GetParticipants();

        Participants GetParticipant(string participantName);

        bool Exists(string participantName);

        bool Exists(string participantName, long participantId);

        IEnumerable<Participants> GetParticipants(int skip, int take);

        IEnumerable<RecordStats> GetAggregate();
    }
}
