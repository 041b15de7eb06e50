/*
 * Extends the generic repository with rule party queries: all parties, one by party id, the
 * parties of one rule, and an existence check for a rule and participant pair.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public  interface IRulePartyManager<T> : IRepository<T> where T : class
    {
        IEnumerable<RulePartiesDetailsModel> GetRuleParties();

        RulePartiesDetailsModel GetRuleParty(long PartyId);

        /// <summary>
        /// Adding the Status flag selects this overload, which returns RuleComputationModel rather
        /// than detail models.
        /// </summary>
        IEnumerable<RuleComputationModel> GetRuleParties(long RuleDetailId, bool Status);

        IEnumerable<RulePartiesDetailsModel> GetRuleParties(long RuleDetailId);

        bool Exists(long RuleDetailId, long ParticipantId);
    }
}
