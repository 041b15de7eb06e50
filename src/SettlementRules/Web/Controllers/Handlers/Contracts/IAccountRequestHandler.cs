/*
 * Declares the account operations that controller handlers call: create, list all or one page by
 * page and take, fetch by long id, and update returning a bool.
 */
using SettlementRules.Core.HelperModels;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IAccountRequestHandler
    {
        CreateAccountModel CreateAccount(CreateAccountModel model);
        IEnumerable<AccountDetailsModel> GetAccounts();
        AccountDetailsVM GetAccounts(int page, int take);
        AccountDetailsModel GetAccount(long accountId);
        bool UpdateAccount(AccountDetailsModel model);
    }
}
