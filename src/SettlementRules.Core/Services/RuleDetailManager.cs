/*
 * Queries over settlement rules, layered on the inherited generic repository. The existence checks
 * test whether a name and code pair is taken, with an id to exclude when editing. The lookups
 * either return the entity or flatten a rule and its account, bank, Bank3DClient and client links
 * into a RuleDetailsModel. The paged read uses the inherited criteria and a future, so it can
 * share one round trip with the inherited count query.
 */
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using SettlementRules.Core.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.Services
{
    public class RuleDetailManager : Repository<RuleDetails>, IRuleDetailManager<RuleDetails>
    {
        /// <summary>
        /// Kept here as well because the base class holds its copy in a private field.
        /// </summary>
        private readonly ITransactionManager _transactionManager;

        public RuleDetailManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// True only when a single rule has both this code and this name; a rule that shares just
        /// one of them does not count.
        /// </summary>
        public bool Exists(string ruleName, string ruleCode)
        {
            return _transactionManager.Session.QueryOver<RuleDetails>().Where(a => a.RuleCode == ruleCode && a.RuleName == ruleName).RowCount() > 0;
        }

        /// <summary>
        /// Same check, but the rule with ruleId is ignored, so a rule being edited does not collide
        /// with its own row.
        /// </summary>
        public bool Exists(string ruleName, string ruleCode, long ruleId)
        {
            return _transactionManager.Session.QueryOver<RuleDetails>().Where(a => a.RuleCode == ruleCode && a.RuleName == ruleName && a.Id != ruleId).RowCount() > 0;
        }

        /// <summary>
        /// Matches on name or code, unlike Exists, which needs both. SingleOrDefault gives null
        /// when nothing matches and throws when two rows match, e.g. one rule with this name and
        /// another with this code.
        /// </summary>
        public RuleDetails GetRuleDetail(string ruleName, string ruleCode)
        {
            return _transactionManager.Session.QueryOver<RuleDetails>().Where(x => x.RuleName == ruleName || x.RuleCode == ruleCode).SingleOrDefault();
        }

        /// <summary>
        /// The model is built in the query's projection by walking AccountDetails.Banks,
        /// Bank3DClient and Client. SettlementMode and SettlementShareType are casts of the stored
        /// ids, and ShareTypeId keeps the raw share type id as well. SingleOrDefault gives null for
        /// an unknown code.
        /// </summary>
        public RuleDetailsModel GetRuleDetail(string ruleCode)
        {
            return _transactionManager.GetSession().Query<RuleDetails>().Where(x => x.RuleCode == ruleCode)
                .Select(x => new RuleDetailsModel
                {
                    ID = x.Id,
                    RuleCode = x.RuleCode,
                    RuleName = x.RuleName,
                    SettlementMode = (Enums.SettlementMode)x.SettlementModeId,
                    SettlementTimeId = x.SettlementTimeId,
                    SourceAccountName = x.AccountDetails.AccountName,
                    SourceAccountNumber = x.AccountDetails.AccountNumber,
                    BankCode = x.AccountDetails.Banks.Code,
                    ShareTypeId = x.SettlementShareTypeId,
                    SettlementShareType = (Enums.SettlementShareType)x.SettlementShareTypeId,
                    Deduction = x.FlatShareDeduction,
                    PaymentType = x.Bank3DClient.PaymentType,
                    ClientId = x.Bank3DClient.ClientId,
                    CorporateId = x.Bank3DClient.CorporateId,
                    ClientSecret = x.Bank3DClient.ClientSecret,
                    SettlementEngineClientId = x.Client.Id,
                    SettlementEngineClientCode = x.Client.Code
                })
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns the query itself, not a list, so it runs on each enumeration and callers can add
        /// filters or paging first. Util.GetSettlementTime receives the text form of
        /// SettlementTimeId, e.g. id 2 is passed as "2".
        /// </summary>
        public IEnumerable<RuleDetailsModel> GetRuleDetails()
        {
            return _transactionManager.Session.Query<RuleDetails>().Select(x => new RuleDetailsModel
            {
                ID = x.Id,
                RuleName = x.RuleName,
                RuleCode = x.RuleCode,
                SourceAccountId = x.AccountDetails.Id,
                SourceAccountName = x.AccountDetails.AccountName,
                Description = x.Description,
                SourceAccountNumber = x.AccountDetails.AccountNumber,
                SettlementMode = (Enums.SettlementMode)x.SettlementModeId,
                SettlementTimeId = x.SettlementTimeId,
                SettlementTime = Util.GetSettlementTime(x.SettlementTimeId.ToString()),
                BankCode = x.AccountDetails.Banks.Code,
                DateCreated = x.CreatedAtUtc
            });
        }

        /// <summary>
        /// Skip and take become SQL offset and limit, e.g. skip 20 and take 10 return the 21st to
        /// 30th rows. As a future, it can run in the same round trip as the inherited GetAggregate
        /// count.
        /// </summary>
        public IEnumerable<RuleDetails> GetRuleDetails(int skip, int take)
        {
            return GetCriteria().SetFirstResult(skip).SetMaxResults(take).Future<RuleDetails>();
        }
    }
}
