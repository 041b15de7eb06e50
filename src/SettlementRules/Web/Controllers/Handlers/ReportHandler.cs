/*
 * Builds the settlement transaction report. A 1-based page and text dates become a
 * PaymentReportSearchParams, and ReportCollection returns the rows and total. The handler then
 * echoes the filters onto that result and works out the paging flags.
 */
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
        /// Pages are 1-based.
        /// </summary>
        public SettlementTransactionReportVM GetPaymentSettlementReport(SettlementTransactionReportVM model)
        {
            // A page below 1 becomes 1, which also keeps the Skip computed by SearchParams from
            // going negative.
            var page = model.PageNumber < 1 ? 1 : model.PageNumber;
            var searchParams = SearchParams(model.FromRange, model.EndRange, page, model.PageSize);
            searchParams.RuleCode = model.RuleCode;
            searchParams.SettlementEngineClientId = model.ClientId;
            searchParams.SelectedPaymentStatus = model.PaymentStatus;
            var result = _coreSettlementTransactionLog.ReportCollection(searchParams);
            // SearchParams always sets both ranges, so Value cannot fail here. The end date echoes
            // as its calendar day, not the 23:59:59.999 that was actually searched.
            result.FromRange = searchParams.FromRange.Value.ToString("yyyy-MM-dd");
            result.EndRange = searchParams.EndRange.Value.ToString("yyyy-MM-dd");
            result.RuleCode = model.RuleCode;
            result.ClientId = model.ClientId;
            result.PaymentStatus = model.PaymentStatus;
            result.PageNumber = page;
            result.PageSize = model.PageSize;
            result.HasPreviousPage = page > 1;
            // The long cast keeps the product from overflowing int. With 45 records and a page
            // size of 20, page 2 gives 40 < 45, so there is a next page; page 3 gives 60 < 45, so
            // there is not.
            result.HasNextPage = (long)page * model.PageSize < result.TotalRecord;
            return result;
        }

        /// <summary>
        /// The dates and page of a report search, for the portal and the API alike. A missing date is
        /// today; the end date covers its whole day.
        /// </summary>
        public static PaymentReportSearchParams SearchParams(string fromRange, string endRange, int page, int pageSize)
        {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read.
            var from = string.IsNullOrEmpty(fromRange) ? DateTime.Today : DateTime.Parse(fromRange);
            var end = string.IsNullOrEmpty(endRange) ? DateTime.Today : DateTime.Parse(endRange);
            // Page 3 with size 20 gives Skip 40 and Take 20. An end day D becomes D at
            // 23:59:59.999, so the whole of that day falls inside the range.
            return new PaymentReportSearchParams
            {
                FromRange = from.Date,
                EndRange = end.Date.AddDays(1).AddMilliseconds(-1),
                Skip = (page - 1) * pageSize,
                Take = pageSize
            };
        }
    }
}
