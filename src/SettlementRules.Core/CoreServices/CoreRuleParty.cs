/*
 * Wraps the rule party manager so that each participant's flat and percentage share on a
 * settlement rule can be added, read, edited and switched on or off. Adds and edits first ask the
 * manager whether the rule and participant pair is already stored, and reject it if so. Reads pass
 * straight through to the manager. Edits and toggles load the stored party, change it in place,
 * save it through the manager's Update, and write a warning-level log entry.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.Services.Contracts;
using System;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices
{
    /// <summary>
    /// Service for the parties that share a settlement rule.
    /// </summary>
    public class CoreRuleParty : ICoreRuleParty
    {
        private readonly IRulePartyManager<RuleParties> _rulePartiesManager;
        /// <summary>
        /// Shared by all instances, so each new instance swaps in a fresh file logger for every
        /// other instance too.
        /// </summary>
        private static ILogger log;
        private UserManager<UserDetails> _userManager;

        public CoreRuleParty(IHostingEnvironment host, UserManager<UserDetails> userManager, IRulePartyManager<RuleParties> rulePartiesManager)
        {
            _rulePartiesManager = rulePartiesManager;
            log = new FileLogger(host);
            _userManager = userManager;
        }

        /// <summary>
        /// A participant may appear only once per rule; a second add throws.
        /// </summary>
        public APIResponse CreateRuleParties(RuleParties model)
        {
            try
            {
                // Both RuleDetails and Participants must be set on the model; a null one throws
                // before the duplicate check runs.
                if (_rulePartiesManager.Exists(model.RuleDetails.Id, model.Participants.Id))
                {
                    throw new RulePartiesAlreadyExistException($"This Participant already exist for the selected rule");
                }

                _rulePartiesManager.Add(model);

                return new APIResponse { ResponseObject = model };
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public IEnumerable<RulePartiesDetailsModel> GetPartiesDetails()
        {
            return _rulePartiesManager.GetRuleParties();
        }

        public IEnumerable<RulePartiesDetailsModel> GetPartiesDetails(long id)
        {
            return _rulePartiesManager.GetRuleParties(id);
        }

        public RulePartiesDetailsModel GetParty(long partyId)
        {
            return _rulePartiesManager.GetRuleParty(partyId);
        }

        /// <summary>
        /// Overwrites participant, shares and rule with the model values and logs state before and
        /// after.
        /// </summary>
        public bool UpdateRuleParty(RulePartiesDetailsModel model)
        {
            try
            {
                var party = _rulePartiesManager.Get(model.ID);
                // The pair check runs only when the participant or rule changes, so re-saving a
                // party with its own pair does not clash with itself. Example: a party on rule 5
                // with participant 7, saved again as rule 5 and participant 7, skips the check;
                // switching to participant 8 throws if rule 5 already has participant 8.
                if ((party.Participants.Id != model.ParticipantId || party.RuleDetails.Id != model.RuleDetailId) && _rulePartiesManager.Exists(model.RuleDetailId, model.ParticipantId))
                {
                    throw new RulePartiesAlreadyExistException($"This Participant already exist for the selected rule");
                }

                // Serializing must come before the assignments below, because afterwards the
                // related entities hold only their ids.
                log.Warn($"Old rule party details::: {JsonConvert.SerializeObject(party)}.");

                // Only the id is set, as a reference to a participant row already stored.
                party.Participants = new Participants { Id = model.ParticipantId };
                party.FlatShare = model.FlatShare;
                party.PercentageShare = model.PercentageShare;
                party.RuleDetails = new RuleDetails { Id = model.RuleDetailId };
                party.UpdatedAtUtc = DateTime.UtcNow;

                _rulePartiesManager.Update(party);
                log.Warn($"New rule party details::: {JsonConvert.SerializeObject(party)}");

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Flips IsActive each call, so calling twice restores the first state.
        /// </summary>
        public RulePartiesEditResponse DisableEnableRuleParty(long rulePartyId)
        {
            try
            {
                var party = _rulePartiesManager.Get(rulePartyId);

                // The flag is flipped before saving, so the title below reflects the new state.
                party.IsActive = !party.IsActive;
                party.UpdatedAtUtc = DateTime.UtcNow;

                _rulePartiesManager.Update(party);

                // The leading space lets the text follow the participant name in the message.
                string title = party.IsActive ? " enabled successfully" : " disabled successfully";

                log.Warn($"Rule party details with Id {party.Id} {title}");

                // The participant name comes from the party as loaded, since this method never
                // replaces Participants.
                return new RulePartiesEditResponse
                {
                    RuleDetailId = party.RuleDetails.Id,
                    Message = party.Participants.Name + title
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
