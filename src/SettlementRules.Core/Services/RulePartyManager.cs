/*
 * Queries over rule parties, the rows that tie a participant to a rule with its shares. One
 * overload projects the active or inactive parties of a rule into computation rows carrying the
 * participant's account and bank code. The others project list and edit views. Except for Exists
 * and GetRuleParty, the results are unexecuted LINQ queries that run when enumerated.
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
    public class RulePartyManager : Repository<RuleParties>, IRulePartyManager<RuleParties>
    {
        private readonly ITransactionManager _transactionManager;

        public RulePartyManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// True when the participant is already attached to the rule, whether or not that link is
        /// active.
        /// </summary>
        public bool Exists(long RuleDetailId, long ParticipantId)
        {
            return _transactionManager.Session.QueryOver<RuleParties>().Where(a => a.RuleDetails.Id == RuleDetailId && a.Participants.Id == ParticipantId).RowCount() > 0;
        }

        /// <summary>
        /// Every party of every rule, active or not, with the rule's name for display.
        /// </summary>
        public IEnumerable<RulePartiesDetailsModel> GetRuleParties()
        {
            return _transactionManager.Session.Query<RuleParties>().Select(x => new RulePartiesDetailsModel()
            {
                ID = x.Id,
                RuleName = x.RuleDetails.RuleName,
                RuleDetailId = x.RuleDetails.Id,
                PercentageShare = x.PercentageShare,
                FlatShare = x.FlatShare,
                ParticipantId = x.Participants.Id,
                ParticipantName = x.Participants.Name,
                IsPresettled = x.IsPresettled,
                IsActive = x.IsActive,
                DateCreated = x.CreatedAtUtc
            });
        }

        /// <summary>
        /// Status selects active (the default) or inactive parties, and RulePartyId ties each row
        /// back to its party. By C# overload rules, a call passing only an id binds to the
        /// one-argument overload below, so Status must be passed explicitly to reach this method.
        /// </summary>
        public IEnumerable<RuleComputationModel> GetRuleParties(long RuleDetailId, bool Status = true)
        {
            return _transactionManager.Session.Query<RuleParties>().Where(x => x.RuleDetails.Id == RuleDetailId && x.IsActive == Status)
                .Select(x => new RuleComputationModel
                {
                 FlatShare = x.FlatShare,
                 PercentageShare = x.PercentageShare,
                 IsPresettled = x.IsPresettled,
                 Name = x.Participants.Name,
                 AccountName = x.Participants.AccountDetails.AccountName,
                 AccountNumber = x.Participants.AccountDetails.AccountNumber,
                 Code = x.Participants.AccountDetails.Banks.Code,
                 ParticipantId = x.Participants.Id,
                 IsActive = x.IsActive,
                 RulePartyId = x.Id
                }); 
        }

        /// <summary>
        /// All parties of the rule regardless of IsActive, without the account fields.
        /// </summary>
        public IEnumerable<RulePartiesDetailsModel> GetRuleParties(long RuleDetailId)
        {
            return _transactionManager.Session.Query<RuleParties>().Where(x => x.RuleDetails.Id == RuleDetailId)
                .Select(x => new RulePartiesDetailsModel
                {
                   ID = x.Id,
                   PercentageShare = x.PercentageShare,
                   FlatShare = x.FlatShare,
                   ParticipantId = x.Participants.Id,
                   ParticipantName = x.Participants.Name,
                   IsPresettled = x.IsPresettled,
                   IsActive = x.IsActive,
                   DateCreated = x.CreatedAtUtc
                });
        }

        /// <summary>
        /// Fields needed to edit one party. The id is the key, so at most one row matches, and
        /// SingleOrDefault gives null for an unknown id.
        /// </summary>
        public RulePartiesDetailsModel GetRuleParty(long PartyId)
        {
            return _transactionManager.Session.Query<RuleParties>().Where(x => x.Id == PartyId)
                .Select(x => new RulePartiesDetailsModel
                {
                    ID = x.Id,
                    ParticipantId = x.Participants.Id,
                    RuleDetailId = x.RuleDetails.Id,
                    FlatShare = x.FlatShare,
                    IsActive = x.IsActive,
                    PercentageShare = x.PercentageShare
                }).SingleOrDefault();
        }
    }
}
