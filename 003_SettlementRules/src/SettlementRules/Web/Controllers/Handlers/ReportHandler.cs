using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.HelperModels;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class ReportHandler : IReportHandler
    {
        private readonly ICoreSettlementTransactionLog _coreSettlementTransactionLog;

        public ReportHandler(ICoreSettlementTransactionLog coreSettlementTransactionLog)
        {
            _coreSettlementTransactionLog = coreSettlementTransactionLog;
        }

        /// <summary>
        /// A missing date is today; the end date covers its whole day. Pages are 1-based.
        /// </summary>
        public SettlementTransactionReportVM GetPaymentSettlementReport(SettlementTransactionReportVM model)
        {
            var page = model.PageNumber < 1 ? 1 : model.PageNumber;
            var from = string.IsNullOrEmpty(model.FromRange) ? DateTime.Today : DateTime.Parse(model.FromRange);
            var end = string.IsNullOrEmpty(model.EndRange) ? DateTime.Today : DateTime.Parse(model.EndRange);
            var result = _coreSettlementTransactionLog.ReportCollection(new PaymentReportSearchParams
            {
                FromRange = from.Date,
                EndRange = end.Date.AddDays(1).AddMilliseconds(-1),
                RuleCode = model.RuleCode,
                SettlementEngineClientId = model.ClientId,
                SelectedPaymentStatus = model.PaymentStatus,
                Skip = (page - 1) * model.PageSize,
                Take = model.PageSize
            });
            result.FromRange = from.ToString("yyyy-MM-dd");
            result.EndRange = end.ToString("yyyy-MM-dd");
            result.RuleCode = model.RuleCode;
            result.ClientId = model.ClientId;
            result.PaymentStatus = model.PaymentStatus;
            result.PageNumber = page;
            result.PageSize = model.PageSize;
            result.HasPreviousPage = page > 1;
            result.HasNextPage = (long)page * model.PageSize < result.TotalRecord;
            return result;
        }
    }
}
