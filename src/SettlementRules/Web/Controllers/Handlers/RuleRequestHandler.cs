/*
 * Adapts rule and rule-party requests to ICoreRuleDetail and ICoreRuleParty. The two create
 * methods map request models to entities whose related records carry only ids, stamp UTC times and
 * return the caller's model as given. Party creation and party update both run ValidateFee before
 * calling the core, so bad shares are refused before anything is stored. Every other method passes
 * straight through.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Utilities;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class RuleRequestHandler : IRuleRequestHandler
    {
        private readonly ICoreRuleDetail _coreRuleDetail;
        private readonly ICoreRuleParty _coreRuleParty;

        public RuleRequestHandler(ICoreRuleDetail coreRuleDetail, ICoreRuleParty coreRuleParty)
        {
            _coreRuleDetail = coreRuleDetail;
            _coreRuleParty = coreRuleParty;
        }

        /// <summary>
        /// SettlementTime is the id of a settlement time; its cron expression is stored with the rule.
        /// </summary>
        public CreateRuleDetailsModel CreateRule(CreateRuleDetailsModel rule)
        {
            // SettlementTimeId and its cron both come from rule.SettlementTime: the id as given,
            // and the cron from its text form through Util.GetCronExpression. Deduction is stored
            // as FlatShareDeduction, and no fee check runs for the rule itself.
            _coreRuleDetail.CreateRuleDetails(new RuleDetails
            {
                RuleName = rule.RuleName,
                RuleCode = rule.RuleCode,
                Description = rule.Description,
                AccountDetails = new AccountDetails { Id = rule.SourceAccountId },
                SettlementModeId = rule.SettlementModeId,
                SettlementShareTypeId = rule.ShareTypeId,
                SettlementTimeId = rule.SettlementTime,
                SettlementTimeCronExpression = Util.GetCronExpression(rule.SettlementTime.ToString()),
                Client = new Client { Id = rule.SettlementEngineClientId },
                Bank3DClient = new Bank3DClient { Id = rule.Bank3DClientId },
                FlatShareDeduction = rule.Deduction,
                CreatedAtUtc = DateTime.UtcNow,
                UpdatedAtUtc = DateTime.UtcNow
            });
            // Nothing from the created rule, such as its id, is copied onto the returned model.
            return rule;
        }

        /// <summary>
        /// A new party is active.
        /// </summary>
        public CreateRulePartiesModel CreateRuleParties(CreateRulePartiesModel model)
        {
            // This runs before the entity is built, so a refused share creates nothing.
            ValidateFee(model.PercentageShare, model.FlatShare);
            _coreRuleParty.CreateRuleParties(new RuleParties
            {
                RuleDetails = new RuleDetails { Id = model.RuleDetailId },
                Participants = new Participants { Id = model.ParticipantId },
                PercentageShare = model.PercentageShare,
                FlatShare = model.FlatShare,
                IsPresettled = model.IsPresettled,
                IsActive = true,
                CreatedAtUtc = DateTime.UtcNow,
                UpdatedAtUtc = DateTime.UtcNow
            });
            return model;
        }

        public IEnumerable<RuleDetailsModel> GetRules()
        {
            return _coreRuleDetail.GetRuleDetails();
        }

        public RuleDetailsModel GetRule(long id)
        {
            return _coreRuleDetail.GetRuleDetail(id);
        }

        public IEnumerable<RulePartiesDetailsModel> GetRuleParties()
        {
            return _coreRuleParty.GetPartiesDetails();
        }

        public IEnumerable<RulePartiesDetailsModel> GetRuleParties(long id)
        {
            return _coreRuleParty.GetPartiesDetails(id);
        }

        public RuleDetailsVM GetRules(int page, int take)
        {
            return _coreRuleDetail.GetRuleDetails(page, take);
        }

        public bool UpdateRuleDetail(RuleDetailsModel model)
        {
            return _coreRuleDetail.UpdateRuleDetail(model);
        }

        public RulePartiesDetailsModel GetRuleParty(long partyId)
        {
            return _coreRuleParty.GetParty(partyId);
        }

        public bool UpdateRuleParty(RulePartiesDetailsModel model)
        {
            // These are the same bounds as on creation. The check comes before the core update, so
            // a refused edit never reaches the stored party.
            ValidateFee(model.PercentageShare, model.FlatShare);
            return _coreRuleParty.UpdateRuleParty(model);
        }

        public RulePartiesEditResponse DisableEnableRuleParty(long rulePartyId)
        {
            return _coreRuleParty.DisableEnableRuleParty(rulePartyId);
        }

        /// <summary>
        /// Shares that cannot make a fee: a negative share, or a percentage over 100.
        /// </summary>
        private static void ValidateFee(decimal percentageShare, decimal flatShare)
        {
            // The bounds are inclusive: 0 and 100 pass, while 100.01 or -0.5 fail. Only this one
            // party's two shares are checked.
            if (percentageShare < 0 || flatShare < 0 || percentageShare > 100)
            {
                throw new InvalidRuleParticipantFeeConfigurationException("Invalid fee configuration: shares cannot be negative and a percentage cannot exceed 100");
            }
        }
    }
}
