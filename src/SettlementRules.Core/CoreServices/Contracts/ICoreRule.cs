/*
 * Contract for rule computation and settlement logging. A request plus client code is computed
 * either asynchronously or with transaction numbers, each yielding a ComputeRuleResponseModel.
 * SettlementLog entries are written, updated and read back by id, and a reference number is
 * checked against a client code.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Threading.Tasks;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreRule
    {
        Task<ComputeRuleResponseModel> ComputeRuleAsync(ComputeRuleRequestModel model, string clientCode);
        ComputeRuleResponseModel ComputeRuleWithTransactionNumbers(ComputeRuleRequestModel model, string clientCode);
        Task<bool> UpdateLogAsync(SettlementLog log);
        Task<bool> LogAsync(SettlementLog log);
        SettlementLog GetSettlementLog(long id);
        bool ConfirmReferenceNumber(string referenceNumber, string clientCode);

    }
}
