/*
 * Extends the generic repository for rule details: full listings as models, paged listings as
 * entities, lookups, existence checks and aggregates.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public  interface IRuleDetailManager<T> : IRepository<T> where T:class
    {
        IEnumerable<RuleDetailsModel> GetRuleDetails();

        IEnumerable<RuleDetails> GetRuleDetails(int skip, int take);

        /// <summary>
        /// Lookup by name and code returns the RuleDetails entity, while the code-only overload
        /// returns a RuleDetailsModel.
        /// </summary>
        RuleDetails GetRuleDetail(string ruleName, string ruleCode);

        RuleDetailsModel GetRuleDetail(string ruleCode);

        bool Exists(string ruleName, string ruleCode);

        bool Exists(string ruleName, string ruleCode, long ruleId);

        IEnumerable<RecordStats> GetAggregate();
    }
}
