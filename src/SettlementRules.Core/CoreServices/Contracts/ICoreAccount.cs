/*
 * Contract for account records. Creating an account returns an APIResponse, and accounts can be
 * listed in full or by page and take. Single accounts are fetched by long id, and updates report
 * success as a bool.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreAccount
    {
        APIResponse CreateAccount(AccountDetails model);
        IEnumerable<AccountDetailsModel> GetAccountDetails();
        AccountDetailsVM GetAccountDetails(int page, int take);
        AccountDetailsModel GetAccountDetail(long accountId);
        bool UpdateAccount(AccountDetailsModel model);
    }
}
