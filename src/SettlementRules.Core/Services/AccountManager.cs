/*
 * Answers the account queries on top of the generic repository, each through the session of the
 * shared transaction manager. Duplicate checks count matching rows. Single lookups return null
 * when nothing matches. Listings come in two forms: flattened into AccountDetailsModel rows that
 * carry the bank's id and name, or deferred pages of entities.
 */
using NHibernate.Linq;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace SettlementRules.Core.Services
{
    /// <summary>
    /// Repository for bank accounts.
    /// </summary>
    public class AccountManager : Repository<AccountDetails>, IAccountManager<AccountDetails>
    {
        private readonly ITransactionManager _transactionManager;

        public AccountManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        public bool Exists(string accountNumber)
        {
            // True when any stored account has this number, whatever its id.
            return _transactionManager.Session.QueryOver<AccountDetails>().Where(a => a.AccountNumber == accountNumber).RowCount() > 0;
        }

        /// <summary>
        /// Leaves out the account with this id, so an account can be saved again with its own number.
        /// </summary>
        public bool Exists(string accountNumber, long accountId)
        {
            return _transactionManager.Session.QueryOver<AccountDetails>().Where(a => a.AccountNumber == accountNumber && a.Id != accountId).RowCount() > 0;
        }

        public bool Exists(string accountNumber, string accountName)
        {
            // Matches only when the number and the name both agree.
            return _transactionManager.Session.QueryOver<AccountDetails>().Where(a => a.AccountNumber == accountNumber && a.AccountName == accountName).RowCount() > 0;
        }

        public AccountDetails GetAccount(string accountNumber)
        {
            return _transactionManager.Session.QueryOver<AccountDetails>().Where(a => a.AccountNumber == accountNumber).SingleOrDefault();
        }

        public AccountDetailsModel GetAccount(long accountId)
        {
            // Returns null when no account has this id.
            return Project(_transactionManager.Session.Query<AccountDetails>().Where(x => x.Id == accountId)).SingleOrDefault();
        }

        public IEnumerable<AccountDetailsModel> GetAccounts()
        {
            // Not materialized here: the query runs when the caller enumerates it, so the session
            // must still be open then.
            return Project(_transactionManager.Session.Query<AccountDetails>());
        }

        public IEnumerable<AccountDetails> GetAccounts(int skip, int take)
        {
            // Future defers the query until the result is first enumerated. Skip is the first row
            // index, so skip 40 with take 20 reads rows 41 to 60.
            return GetCriteria().SetFirstResult(skip).SetMaxResults(take).Future<AccountDetails>();
        }

        /// <summary>
        /// Shared by the single lookup and the full listing, so both flatten an account in the same
        /// way, with the creation date as text.
        /// </summary>
        private static IQueryable<AccountDetailsModel> Project(IQueryable<AccountDetails> query)
        {
            return query.Select(x => new AccountDetailsModel
            {
                ID = x.Id,
                AccountName = x.AccountName,
                AccountNumber = x.AccountNumber,
                BankId = x.Banks.Id,
                BankName = x.Banks.Name,
                DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy")
            });
        }
    }
}
