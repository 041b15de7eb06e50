/*
 * Implements rule-detail operations on top of IRuleDetailManager, which does all storage while
 * this class checks, maps and logs. Creation and update both refuse a name and code clash through
 * the manager's Exists before writing anything. Reads map entities to RuleDetailsModel, turning
 * stored ids into SettlementMode and SettlementShareType values, and the paged read adds a total
 * row count and page count. Updates overwrite the stored entity and log its JSON before and after
 * the change through a static logger.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Enums;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.Utilities;
using System;
using System.Linq;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices
{
    public class CoreRuleDetail : ICoreRuleDetail
    {
        private readonly IRuleDetailManager<RuleDetails> _ruleDetailsManager;
        /// <summary>
        /// Static, so every construction replaces the logger that all instances share.
        /// </summary>
        private static ILogger log;

        public CoreRuleDetail(IHostingEnvironment host, IRuleDetailManager<RuleDetails> ruleDetailsManager)
        {
            _ruleDetailsManager = ruleDetailsManager;
            log = new FileLogger(host);
        }
        #region Public Methods
        /// <summary>
        /// The duplicate check must run before Add, or a second rule with the same name and code
        /// would be stored; the response carries the same model instance that was passed in.
        /// </summary>
        public APIResponse CreateRuleDetails(RuleDetails model)
        {
            try
            {
                if (_ruleDetailsManager.Exists(model.RuleName, model.RuleCode))
                {
                    throw new RuleDetailsAlreadyExistException($"This Rule Name {model.RuleName} and Code {model.RuleCode} already exist");
                }

                _ruleDetailsManager.Add(model);

                return new APIResponse { ResponseObject = model };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// AccountDetails is read directly, so it must be loaded with the rule. A missing
        /// Bank3DClient or Client maps to id 0, and SettlementTime is looked up from the settlement
        /// time id converted to a string.
        /// </summary>
        public RuleDetailsModel GetRuleDetail(long id)
        {
            var model = _ruleDetailsManager.Get(id);
            return new RuleDetailsModel()
            {
                ID = model.Id,
                RuleName = model.RuleName,
                RuleCode = model.RuleCode,
                SourceAccountId = model.AccountDetails.Id,
                SourceAccountName = model.AccountDetails.AccountName,
                Description = model.Description,
                SourceAccountNumber = model.AccountDetails.AccountNumber,
                SettlementMode = (SettlementMode)model.SettlementModeId,
                SettlementTimeId = model.SettlementTimeId,
                SettlementTime = Util.GetSettlementTime(model.SettlementTimeId.ToString()),
                DateCreated = model.CreatedAtUtc,
                Deduction = model.FlatShareDeduction,
                Bank3DClientId = model.Bank3DClient == null ? 0 : model.Bank3DClient.Id,
                SettlementEngineClientId = model.Client == null ? 0 : model.Client.Id,
                ShareTypeId = model.SettlementShareTypeId,
                SettlementShareType = (SettlementShareType)model.SettlementShareTypeId,
            };
        }

        /// <summary>
        /// Passes straight through to the manager's own list of models.
        /// </summary>
        public IEnumerable<RuleDetailsModel> GetRuleDetails()
        {
            return _ruleDetailsManager.GetRuleDetails();
        }

        public RuleDetailsVM GetRuleDetails(int page, int take)
        {
            // Pages are 1-based, and any page below 2 starts at row 0; for example, page 3 with
            // take 10 skips 20 rows.
            int skip = page < 2 ? 0 : ((take * page) - take);
            // The projection is lazy, so the rules run when the result is enumerated; a missing
            // Client or Bank3DClient gives no name.
            var result = new RuleDetailsVM
            {
                rules = _ruleDetailsManager.GetRuleDetails(skip, take).Select(x =>
                new RuleDetailsModel()
                {
                    ID = x.Id,
                    RuleName = x.RuleName,
                    RuleCode = x.RuleCode,
                    SourceAccountId = x.AccountDetails.Id,
                    SourceAccountName = x.AccountDetails.AccountName,
                    Description = x.Description,
                    SourceAccountNumber = x.AccountDetails.AccountNumber,
                    SettlementShareType = (SettlementShareType)x.SettlementShareTypeId,
                    Deduction = x.FlatShareDeduction,
                    BankCode = x.AccountDetails.Banks.Code,
                    SettlementEngineClientName = x.Client == null ? null : x.Client.Name,
                    Bank3DClientName = x.Bank3DClient == null ? null : x.Bank3DClient.Name,
                    DateCreated = x.CreatedAtUtc
                })
            };

            // The count covers all rules rather than this page, and First throws if the aggregate
            // query yields no row.
            var queryResult = _ruleDetailsManager.GetAggregate().First();
            var rowCount = queryResult.RowCount;

            var pageCount = (double)rowCount / take;
            int totalPages = 0;

            // Worked cases with take 10: 0 rows gives 0 pages, 5 rows gives 0.5 and so 1 page, and
            // 25 rows gives 2.5, rounded up to 3 pages.
            if (pageCount < 1)
            {
                if (rowCount >= 1)
                {
                    totalPages = 1;
                }
            }
            else
            {
                totalPages = (int)Math.Ceiling(pageCount);
            }


            // DataSize is the total row count, while PageSize holds the number of pages, not the
            // number of items per page.
            result.DataSize = rowCount;
            result.PageSize = totalPages;

            return result;
        }

        public bool UpdateRuleDetail(RuleDetailsModel model)
        {
            try
            {
                // The check gets the rule's own ID as well as its name and code, unlike the create
                // check.
                if (_ruleDetailsManager.Exists(model.RuleName, model.RuleCode, model.ID))
                {
                    throw new RuleDetailsAlreadyExistException($"Rule details {model.RuleName} already exist");
                }

                var details = _ruleDetailsManager.Get(model.ID);

                // Logged before any field changes so the entry shows the stored state.
                log.Warn("Old rule details::: " + JsonConvert.SerializeObject(details));

                details.Id = model.ID;
                details.RuleCode = model.RuleCode;
                details.Description = model.Description;
                // Related account, Bank3D client and engine client become new objects that carry
                // only the chosen ids, so their other fields are empty.
                details.AccountDetails = new AccountDetails() { Id = model.SourceAccountId };
                details.SettlementModeId = (int)model.SettlementMode;
                details.SettlementTimeId = model.SettlementTimeId;
                // The cron expression is derived again from the settlement time id, so the two
                // stored fields stay in step.
                details.SettlementTimeCronExpression = Util.GetCronExpression(model.SettlementTimeId.ToString());
                details.RuleName = model.RuleName;
                details.Bank3DClient = new Bank3DClient() { Id = model.Bank3DClientId };
                details.Client = new Client() { Id = model.SettlementEngineClientId };
                details.FlatShareDeduction = model.Deduction;
                details.SettlementShareTypeId = model.ShareTypeId;
                details.UpdatedAtUtc = DateTime.UtcNow;

                _ruleDetailsManager.Update(details);

                // Logged after Update so the pair of entries brackets the change.
                log.Warn("New rule details::: " + JsonConvert.SerializeObject(details));

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
