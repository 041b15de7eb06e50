/*
 * Adapts participant requests to ICoreParticipant. CreateParticipant refuses a null model and maps
 * the rest to a Participants entity. The list, page, detail and update methods pass their
 * arguments straight through and return the core's answer.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class ParticipantRequestHandler : IParticipantRequestHandler
    {
        private readonly ICoreParticipant _coreParticipant;

        public ParticipantRequestHandler(ICoreParticipant coreParticipant)
        {
            _coreParticipant = coreParticipant;
        }

        public CreateParticipantModel CreateParticipant(CreateParticipantModel model)
        {
            if (model == null)
            {
                throw new ModelIsNullException("request model is null");
            }
            // Unlike client creation, Name is passed untrimmed. The account is named only by its
            // id, in a new AccountDetails that holds nothing else.
            _coreParticipant.CreateParticipant(new Participants
            {
                Name = model.Name,
                Description = model.Description,
                AccountDetails = new AccountDetails { Id = model.AccountDetailId },
                CreatedAtUtc = DateTime.UtcNow,
                UpdatedAtUtc = DateTime.UtcNow
            });
            // The result of CreateParticipant is not read, so the caller gets back its own model
            // unchanged, with no id for the new participant.
            return model;
        }

        public IEnumerable<ParticipantDetailsModel> GetParticipants()
        {
            return _coreParticipant.GetParticipantsDetails();
        }

        public ParticipantDetailsVM GetParticipants(int page, int take)
        {
            return _coreParticipant.GetParticipantsDetails(page, take);
        }

        public bool UpdateParticipant(ParticipantDetailsModel model)
        {
            return _coreParticipant.UpdateParticipant(model);
        }

        public ParticipantDetailsModel GetParticipant(long participantId)
        {
            return _coreParticipant.GetParticipantDetail(participantId);
        }
    }
}
