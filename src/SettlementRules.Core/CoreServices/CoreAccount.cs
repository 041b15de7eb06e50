/*
 * Sits between the account pages and the account repository. It refuses a second record with an
 * account number already stored, lists accounts a page at a time with their bank name and creation
 * date, and rewrites an account's name, number and bank. Every read and write goes through the
 * injected IAccountManager, and the only other state is a file logger. A duplicate number is
 * reported by throwing AccountDetailsAlreadyExistException, which the callers turn into a message
 * for the user.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.CoreServices
{
    /// <summary>
    /// Application service for bank accounts: creation, paged listing, lookup and update.
    /// </summary>
    public class CoreAccount : ICoreAccount
    {
        private readonly IAccountManager<AccountDetails> _accountManager;
        /// <summary>
        /// Static, so every instance shares one logger, and each constructor call replaces it with
        /// a new FileLogger for the given host.
        /// </summary>
        private static ILogger log;

        public CoreAccount(IHostingEnvironment host, IAccountManager<AccountDetails> accountManager)
        {
            _accountManager = accountManager;
            log = new FileLogger(host);
        }

        /// <summary>
        /// An account number may be stored only once.
        /// </summary>
        public APIResponse CreateAccount(AccountDetails model)
        {
            if (_accountManager.Exists(model.AccountNumber))
            {
                throw new AccountDetailsAlreadyExistException($"Account number {model.AccountNumber} already exist");
            }
            _accountManager.Add(model);
            // The stored model itself goes back as the response object.
            return new APIResponse { ResponseObject = model };
        }

        public IEnumerable<AccountDetailsModel> GetAccountDetails()
        {
            return _accountManager.GetAccounts();
        }

        /// <summary>
        /// Paging follows the other listings: 1-based page, with at least one page whenever any rows exist.
        /// </summary>
        public AccountDetailsVM GetAccountDetails(int page, int take)
        {
            // Turns the 1-based page into rows to skip: page 3 with take 20 skips 40 rows, and
            // page 0 or 1 skips none.
            var skip = page < 2 ? 0 : (take * page) - take;
            var result = new AccountDetailsVM
            {
                accounts = _accountManager.GetAccounts(skip, take).Select(x => new AccountDetailsModel { ID = x.Id, AccountName = x.AccountName,
                AccountNumber = x.AccountNumber, BankId = x.Banks.Id, BankName = x.Banks.Name, DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy") })
            };
            // The total comes from the first aggregate row and counts every account, not only the
            // page just read.
            var rowCount = _accountManager.GetAggregate().First().RowCount;
            double pageCount = (double)rowCount / take;
            result.DataSize = rowCount;
            // Worked numbers: 45 rows at 20 a page gives 2.25, rounded up to 3 pages. 5 rows gives
            // 0.25, which is set to 1 page. 0 rows gives 0 pages.
            result.PageSize = pageCount < 1 && rowCount >= 1 ? 1 : (int)Math.Ceiling(pageCount);
            return result;
        }

        public AccountDetailsModel GetAccountDetail(long accountId)
        {
            return _accountManager.GetAccount(accountId);
        }

        /// <summary>
        /// The account's own id is passed with the number, so its own record is no duplicate.
        /// </summary>
        public bool UpdateAccount(AccountDetailsModel model)
        {
            // Passing the id leaves this account's own record out of the search, so an unchanged
            // number passes.
            if (_accountManager.Exists(model.AccountNumber, model.ID))
            {
                throw new AccountDetailsAlreadyExistException($"Account number {model.AccountNumber} already exist");
            }
            var account = _accountManager.Get(model.ID);
            // The old values are logged before any field changes, so the two Warn lines bracket
            // the update with a before and an after.
            log.Warn($"Old account details::: {JsonConvert.SerializeObject(new { account.Id, account.AccountName, account.AccountNumber })}");
            account.AccountName = model.AccountName;
            account.AccountNumber = model.AccountNumber;
            // Only the bank id is set, so the account points at the bank by id without loading it.
            account.Banks = new Banks { Id = model.BankId };
            account.UpdatedAtUtc = DateTime.UtcNow;
            _accountManager.Update(account);
            log.Warn($"New account details::: {JsonConvert.SerializeObject(new { account.Id, account.AccountName, account.AccountNumber })}");
            // Failures come out as exceptions, so any call that returns gives true.
            return true;
        }
    }
}
