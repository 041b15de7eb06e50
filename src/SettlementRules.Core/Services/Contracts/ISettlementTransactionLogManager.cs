/*
 * Extends the generic repository for settlement transaction logs: the entries of one batch
 * reference, plus a report and aggregate statistics.
 */
using System.Collections.Generic;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public interface ISettlementTransactionLogManager<T> : IRepository<T> where T : class
    {
        IEnumerable<SettlementTransactionLog> GetTransactionLogs(string batchReference);

        /// <summary>
        /// The report and the aggregate take the same PaymentReportSearchParams type, so one filter
        /// object can drive both.
        /// </summary>
        IEnumerable<SettlementTransactionLog> GetReport(PaymentReportSearchParams searchParams);

        IEnumerable<RecordStats> GetAggregate(PaymentReportSearchParams searchParams);
    }
}
