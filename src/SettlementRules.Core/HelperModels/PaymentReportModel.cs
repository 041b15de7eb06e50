/*
 * Report filters in two shapes. The first is a raw form with dates as text, a numeric status id,
 * and a page number and size. The second is a typed form with nullable dates, a PaymentStatus
 * enum, skip and take counts, and a flag to skip paging. RecordStats holds a single row count.
 */
using SettlementRules.Core.Enums;
using System;

namespace SettlementRules.Core.HelperModels
{
    public class PaymentReportModel
    {
        public string FromRange { get; set; }
        public string EndRange { get; set; }
        public string RuleCode { get; set; }
        public int PaymentStatusId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
    
    public class PaymentReportSearchParams
    {
        public DateTime? FromRange { get; set; }
        public DateTime? EndRange { get; set; }
        public string RuleCode { get; set; }
        public int SettlementEngineClientId { get; set; }
        public PaymentStatus SelectedPaymentStatus { get; set; }
        public int Take { get; set; }
        public int Skip { get; set; }
        public bool DontPageData { get; set; }
    }

    public class RecordStats
    {
        public long RowCount { get; set; }
    }
}
