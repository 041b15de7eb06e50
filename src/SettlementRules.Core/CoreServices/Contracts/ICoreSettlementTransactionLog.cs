/*
 * Contract for settlement transaction logs. Creation and updates are async and report a bool,
 * either for one log or for a batch. Logs are looked up by item reference (one) or by batch or
 * merchant reference (many), and a batch can be narrowed to presettled rows. Two report methods
 * take the same PaymentReportSearchParams and return different view-model types.
 */
using System.Collections.Generic;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Threading.Tasks;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreSettlementTransactionLog
    {
        Task<bool> CreateTransactionLogAsync(IEnumerable<SettlementTransactionLog> settlementTransactionLogs);
        Task<bool> UpdateTransactionLogAsync(SettlementTransactionLog log);
        Task<bool> UpdateTransactionLogsAsync(IEnumerable<SettlementTransactionLog> log);
        SettlementTransactionLog GetTransactionLog(string itemReference);
        IEnumerable<SettlementTransactionLog> GetTransactionLogsByBatchRef(string batchReference);
        IEnumerable<SettlementTransactionLog> GetTransactionLogsByMerchantRef(string merchantReference);
        IEnumerable<SettlementTransactionLog> GetPresettledTransactionsByBatchRef(string batchReference);
        SettlementTransactionAPIReportVM GetReport(PaymentReportSearchParams searchParams);
        SettlementTransactionReportVM ReportCollection(PaymentReportSearchParams searchParams);
    }
}
