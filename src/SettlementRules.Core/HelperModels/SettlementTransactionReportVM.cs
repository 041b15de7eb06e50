/*
 * Transaction report shapes: an API-facing report with text dates, a numeric status id and paging
 * values, a per-transaction log row, and a second report that carries a PaymentStatus enum with
 * previous-page and next-page flags. Both reports hold their rows as an IEnumerable of the same
 * log row type.
 */
using Newtonsoft.Json;
using SettlementRules.Core.Enums;
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class SettlementTransactionAPIReportVM
    {
        public string FromRange { get; set; }
        public string EndRange { get; set; }
        public string RuleCode { get; set; }
        public int PaymentStatusId { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public long TotalRecord { get; set; }

        public IEnumerable<SettlementTransactionLogVM> Transactions { get; set; }
    }

    public class SettlementTransactionLogVM
    {
        public string ClientName { get; set; }
        public string BatchRef { get; set; }
        public string ItemRef { get; set; }
        public string MerchantRef { get; set; }
        public string RuleCode { get; set; }
        public string StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string PartyName { get; set; }
        public string PaymentStatus { get; set; }
        /// <summary>
        /// JsonIgnore leaves the numeric id out of Newtonsoft output, so serialized rows carry only
        /// the PaymentStatus text field.
        /// </summary>
        [JsonIgnore]
        public int PaymentStatusId { get; set; }
        public decimal SettlementAmount { get; set; }
        /// <summary>
        /// Presettled is held as text, not as a bool.
        /// </summary>
        public string Presettled { get; set; }
        public string DateCreated { get; set; }

        /// <summary>
        /// Casts the stored id without a range check, so an id with no matching member yields an
        /// unnamed enum value instead of an error.
        /// </summary>
        public PaymentStatus GetPaymentStatus()
        {
            return (PaymentStatus)PaymentStatusId;
        }
    }

    public class SettlementTransactionReportVM
    {
        public string FromRange { get; set; }
        public string EndRange { get; set; }
        public string RuleCode { get; set; }
        public int ClientId { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public PaymentStatus PaymentStatus { get; set; }
        public long TotalRecord { get; set; }
        public bool HasPreviousPage { get; set; }
        public bool HasNextPage { get; set; }

        public IEnumerable<SettlementTransactionLogVM> Transactions { get; set; }
    }
}
