/*
 * Declares one report operation whose argument and result are both SettlementTransactionReportVM.
 */
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IReportHandler
    {
        SettlementTransactionReportVM GetPaymentSettlementReport(SettlementTransactionReportVM model);
    }
}
