/*
 * Async contract for the Bank3D payment flow. It obtains an auth token and submits a settlement
 * payment, each with an overload that also takes a ComputeRuleResponseModel. It also checks the
 * payment status of current records and, through a separate method, of old records.
 */
using SettlementRules.Core.HelperModels;
using System.Threading.Tasks;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreBank3DPaymentService
    {
        Task<AuthTokenResponseModel> GetToken();
        Task<SettlementResponseModel> Payment(SettlementRequestModel settlementRequestModel);
        Task<AuthTokenResponseModel> GetToken(ComputeRuleResponseModel computeRuleResponseModel);
        Task<SettlementResponseModel> Payment(SettlementRequestModel settlementRequestModel, ComputeRuleResponseModel computeRuleResponseModel);
        Task VerifyOldRecordsPaymentStatus();
        Task VerifyPaymentStatus();
    }
}
