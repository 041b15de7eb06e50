/*
 * Declares participant operations: create, list all or one page at a time, update returning a
 * bool, and fetch one.
 */
using SettlementRules.Core.HelperModels;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IParticipantRequestHandler
    {
        CreateParticipantModel CreateParticipant(CreateParticipantModel model);
        IEnumerable<ParticipantDetailsModel> GetParticipants();
        ParticipantDetailsVM GetParticipants(int page, int take);
        bool UpdateParticipant(ParticipantDetailsModel model);
        /// <summary>
        /// Participants, like accounts, are looked up by a long id, not an int.
        /// </summary>
        ParticipantDetailsModel GetParticipant(long participantId);
    }
}
