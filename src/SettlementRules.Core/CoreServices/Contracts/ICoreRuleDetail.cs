/*
 * Contract for rule details. Creating one returns an APIResponse, and rules can be listed in full
 * or by page and take. A single rule is fetched by long id, and updates return a bool.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreRuleDetail
    {
        IEnumerable<RuleDetailsModel> GetRuleDetails();
        APIResponse CreateRuleDetails(RuleDetails model);
        RuleDetailsModel GetRuleDetail(long id);
        RuleDetailsVM GetRuleDetails(int page, int take);
        bool UpdateRuleDetail(RuleDetailsModel model);
    }
}
