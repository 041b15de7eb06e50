/*
 * Adapts ISettlementTransactionLogManager for callers. The async methods run the manager's
 * synchronous calls inside Task.Run and return true once they finish, so a failure surfaces as an
 * exception when the task is awaited, never as false. Lookups filter by item, batch or merchant
 * reference. The two report methods build the same projected rows and total count, differing only
 * in the view-model type they return.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace SettlementRules.Core.CoreServices
{
    public class CoreSettlementTransactionLog : ICoreSettlementTransactionLog
    {
        private readonly ISettlementTransactionLogManager<SettlementTransactionLog> _settlementTransactionLogManager;

        public CoreSettlementTransactionLog(ISettlementTransactionLogManager<SettlementTransactionLog> settlementTransactionLogManager)
        {
            _settlementTransactionLogManager = settlementTransactionLogManager;
        }

        /// <summary>
        /// The whole set goes to the manager in one Add call.
        /// </summary>
        public async Task<bool> CreateTransactionLogAsync(IEnumerable<SettlementTransactionLog> settlementTransactionLogs)
        {
            await Task.Run(() =>
            {
                _settlementTransactionLogManager.Add(settlementTransactionLogs);
            });

            return true;
        }

        public async Task<bool> UpdateTransactionLogAsync(SettlementTransactionLog log)
        {
            try
            {
                await Task.Run(() =>
                {
                    _settlementTransactionLogManager.Update(log);
                });
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Items are updated one by one in order; if one throws, the items after it are not
        /// attempted.
        /// </summary>
        public async Task<bool> UpdateTransactionLogsAsync(IEnumerable<SettlementTransactionLog> log)
        {
            try
            {
                await Task.Run(() =>
                {
                    foreach (var item in log)
                    {
                        _settlementTransactionLogManager.Update(item);
                    }
                });

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public SettlementTransactionLog GetTransactionLog(string itemReference)
        {
            // SingleOrDefault returns null when no log has this ItemRef and throws when more than
            // one does.
            return _settlementTransactionLogManager.Get(x => x.ItemRef == itemReference).SingleOrDefault();
        }

        public IEnumerable<SettlementTransactionLog> GetTransactionLogsByBatchRef(string batchReference)
        {
            return _settlementTransactionLogManager.Get(x => x.BatchRef == batchReference);
        }

        public IEnumerable<SettlementTransactionLog> GetTransactionLogsByMerchantRef(string merchantReference)
        {
            return _settlementTransactionLogManager.Get(x => x.MerchantRef == merchantReference);

        }

        public IEnumerable<SettlementTransactionLog> GetPresettledTransactionsByBatchRef(string batchReference)
        {
            // Narrows the batch to rows flagged IsPresettled.
            return _settlementTransactionLogManager.Get(x => x.BatchRef == batchReference && x.IsPresettled);
        }

        /// <summary>
        /// This method returns the transactions for report
        /// </summary>
        public SettlementTransactionAPIReportVM GetReport(PaymentReportSearchParams searchParams)
        {
            var result = new SettlementTransactionAPIReportVM();

            // The projection is lazy and runs when Transactions is enumerated, so Client and
            // RuleParties.Participants must be reachable then. Math.Round rounds midpoints to
            // even, so 0.125 becomes 0.12 and 0.375 becomes 0.38. DateCreated uses the current
            // culture: a two-digit day, an abbreviated month name and a four-digit year.
            result.Transactions = _settlementTransactionLogManager.GetReport(searchParams).Select(x => new SettlementTransactionLogVM()
            {
                ClientName = x.Client.Name,
                BatchRef = x.BatchRef,
                ItemRef = x.ItemRef,
                MerchantRef = x.MerchantRef,
                RuleCode = x.RuleCode,
                StatusCode = x.StatusCode,
                StatusDescription = x.StatusDescription,
                Presettled = x.IsPresettled ? "YES" : "NO",
                SettlementAmount = Math.Round(x.SettlementAmount, 2),
                PartyName = x.RuleParties.Participants.Name,
                PaymentStatusId = x.PaymentStatusId,
                PaymentStatus = x.GetPaymentStatus().ToString(),
                DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy"),
            });


            // The total comes from a separate aggregate query over the same search params, not
            // from the projected rows, and First throws if that query yields no row.
            var queryResult = _settlementTransactionLogManager.GetAggregate(searchParams).First();
            var totalRecord = queryResult.RowCount;

            result.TotalRecord = totalRecord;

            return result;
        }

        /// <summary>
        /// This method returns the transactions for report
        /// </summary>
        public SettlementTransactionReportVM ReportCollection(PaymentReportSearchParams searchParams)
        {
            var result = new SettlementTransactionReportVM();

            // Uses the same projection and rounding as GetReport, so a change to one should be
            // made to both.
            result.Transactions = _settlementTransactionLogManager.GetReport(searchParams).Select(x => new SettlementTransactionLogVM()
            {
                ClientName = x.Client.Name,
                BatchRef = x.BatchRef,
                ItemRef = x.ItemRef,
                MerchantRef = x.MerchantRef,
                RuleCode = x.RuleCode,
                StatusCode = x.StatusCode,
                StatusDescription = x.StatusDescription,
                Presettled = x.IsPresettled ? "YES" : "NO",
                SettlementAmount = Math.Round(x.SettlementAmount, 2),
                PartyName = x.RuleParties.Participants.Name,
                PaymentStatusId = x.PaymentStatusId,
                PaymentStatus = x.GetPaymentStatus().ToString(),
                DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy"),
            });


            // The count is taken the same way as in GetReport.
            var queryResult = _settlementTransactionLogManager.GetAggregate(searchParams).First();
            var totalRecord = queryResult.RowCount;

            result.TotalRecord = totalRecord;

            return result;
        }
    }
}
