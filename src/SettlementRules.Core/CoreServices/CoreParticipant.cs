/*
 * Manages participant records through the injected participant manager: adding participants with
 * unique names, listing them whole or by page with their account details, fetching one, and
 * updating one. Updates check name uniqueness with both name and ID, rebuild the stored entity
 * from the request model, and log the full entity before and after to the file logger.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.CoreServices
{
    public class CoreParticipant : ICoreParticipant
    {
        private readonly IParticipantManager<Participants> _participantManager;
        /// <summary>
        /// Static, so each construction replaces the logger shared by all instances.
        /// </summary>
        private static ILogger log;

        public CoreParticipant(IHostingEnvironment host, IParticipantManager<Participants> participantManager)
        {
            _participantManager = participantManager;
            log = new FileLogger(host);
        }

        public APIResponse CreateParticipant(Participants model)
        {
            try
            {
                // Any existing participant with this name stops the add before anything is stored.
                if (_participantManager.Exists(model.Name))
                {
                    throw new ParticipantAlreadyExistException($"Participant {model.Name} already exist");
                }
                _participantManager.Add(model);
                return new APIResponse { ResponseObject = model };
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public IEnumerable<ParticipantDetailsModel> GetParticipantsDetails()
        {
            return _participantManager.GetParticipants();
        }

        public ParticipantDetailsVM GetParticipantsDetails(int page, int take)
        {
            var skip = page < 2 ? 0 : (take * page) - take;
            // Each row reads AccountDetails for account name, number and id, so every participant
            // returned needs its account details present; dates become day, abbreviated month,
            // four-digit year text.
            var result = new ParticipantDetailsVM
            {
                participants = _participantManager.GetParticipants(skip,take).Select(x => new ParticipantDetailsModel { ID = x.Id,AccountName=x.AccountDetails.AccountName,
                AccountNumber=x.AccountDetails.AccountNumber,AccountDetailId=x.AccountDetails.Id, Name=x.Name,Description=x.Description, DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy") })
            };
            var rowCount = _participantManager.GetAggregate().First().RowCount;
            double pageCount = (double)rowCount / take;
            int totalPages = 0;
            // Same page arithmetic as the client listing: 25 rows at 10 per page give 3 pages, 5
            // rows give 1, none give 0.
            if (pageCount < 1 && rowCount >= 1)
            {
                totalPages = 1;
            }
            else
            {
                totalPages = (int)Math.Ceiling(pageCount);
            }
            result.DataSize = rowCount;
            result.PageSize = totalPages;
            return result;
        }

        public bool UpdateParticipant(ParticipantDetailsModel model)
        {           

            try
            {
                // The check is passed the participant's own ID as well as the name.
                if (_participantManager.Exists(model.Name,model.ID))
                {
                    throw new ParticipantAlreadyExistException($"Participant {model.Name} already exist");
                }

                var oldResult = _participantManager.Get(model.ID);
                // The whole entity is serialized here and again after the change, including
                // whatever its AccountDetails holds.
                log.Warn($"Old participant details::: {JsonConvert.SerializeObject(oldResult)}");
                oldResult.Id = model.ID;
                // AccountDetails is replaced by a new object that carries only the Id, which links
                // the participant to that account record.
                oldResult.AccountDetails =new AccountDetails
                {
                    Id = model.AccountDetailId
                };
                oldResult.Description = model.Description;
                oldResult.Name = model.Name;
                // Only the update time is stamped; the creation time is kept from the loaded
                // entity.
                oldResult.UpdatedAtUtc = DateTime.UtcNow;
                _participantManager.Update(oldResult);
                log.Warn($"New participant details::: {JsonConvert.SerializeObject(oldResult)}");

                return true;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public ParticipantDetailsModel GetParticipantDetail(long participantId)
        {
            // The entity's AccountDetails is read directly, so the participant must have an
            // account attached.
            var result = _participantManager.Get(participantId);
            return new ParticipantDetailsModel
            {
                ID=result.Id,
                Name=result.Name,
                AccountDetailId=result.AccountDetails.Id,
                Description=result.Description
            };
        }
    }
}
