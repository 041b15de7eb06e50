/*
 * Extends the generic repository with account queries: full or paged listings, lookups by account
 * number or id, three overloads of existence checks and aggregate statistics.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
   public interface IAccountManager<T> : IRepository<T> where T:class
    {
        IEnumerable<AccountDetailsModel> GetAccounts();

        /// <summary>
        /// The paged listing returns AccountDetails entities, while the parameterless overload
        /// returns AccountDetailsModel objects.
        /// </summary>
        IEnumerable<AccountDetails> GetAccounts(int skip, int take);

        AccountDetails GetAccount(string accountNumber);

        bool Exists(string accountNumber);

        bool Exists(string accountNumber, long accountId);

        bool Exists(string accountNumber, string accountName);

        IEnumerable<RecordStats> GetAggregate();

        AccountDetailsModel GetAccount(long accountId);
    }
}
