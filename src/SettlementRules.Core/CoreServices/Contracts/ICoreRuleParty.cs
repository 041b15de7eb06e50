/*
 * Contract for rule parties. Creating one returns an APIResponse, and parties can be listed in
 * full or filtered by a long id. A single party is fetched by its id, updated, or toggled through
 * DisableEnableRuleParty, which returns a RulePartiesEditResponse.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreRuleParty
    {
        APIResponse CreateRuleParties(RuleParties model);
        IEnumerable<RulePartiesDetailsModel> GetPartiesDetails();
        IEnumerable<RulePartiesDetailsModel> GetPartiesDetails(long id);
        RulePartiesDetailsModel GetParty(long partyId);
        bool UpdateRuleParty(RulePartiesDetailsModel model);
        RulePartiesEditResponse DisableEnableRuleParty(long rulePartyId);
    }
}
