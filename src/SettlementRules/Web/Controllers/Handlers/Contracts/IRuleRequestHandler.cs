/*
 * Declares rule operations: create rules and their parties, list or page rules, read and update
 * single rules or parties, and toggle a party.
 */
using SettlementRules.Core.HelperModels;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IRuleRequestHandler
    {
        CreateRuleDetailsModel CreateRule(CreateRuleDetailsModel rule);
        CreateRulePartiesModel CreateRuleParties(CreateRulePartiesModel model);
        IEnumerable<RuleDetailsModel> GetRules();
        RuleDetailsModel GetRule(long id);
        IEnumerable<RulePartiesDetailsModel> GetRuleParties();
        /// <summary>
        /// Unlike the parameterless overload, this one narrows the parties by a long id.
        /// </summary>
        IEnumerable<RulePartiesDetailsModel> GetRuleParties(long id);
        RuleDetailsVM GetRules(int page, int take);
        bool UpdateRuleDetail(RuleDetailsModel model);
        RulePartiesDetailsModel GetRuleParty(long partyId);
        bool UpdateRuleParty(RulePartiesDetailsModel model);
        /// <summary>
        /// Unlike the bool-returning updates, this returns a RulePartiesEditResponse.
        /// </summary>
        RulePartiesEditResponse DisableEnableRuleParty(long rulePartyId);
    }
}
