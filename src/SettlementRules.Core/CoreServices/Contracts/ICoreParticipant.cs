/*
 * Contract for participants. Creating one returns an APIResponse, and participants can be listed
 * in full or by page and take. A single participant is fetched by long id, and updates report
 * success as a bool.
 */
using System.Collections.Generic;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreParticipant
    {
        APIResponse CreateParticipant(Participants model);
        IEnumerable<ParticipantDetailsModel> GetParticipantsDetails();
        ParticipantDetailsVM GetParticipantsDetails(int page, int take);
        bool UpdateParticipant(ParticipantDetailsModel model);
        ParticipantDetailsModel GetParticipantDetail(long participantId);
    }
}
