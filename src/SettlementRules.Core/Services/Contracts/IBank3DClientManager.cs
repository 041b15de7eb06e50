/*
 * Extends the generic repository with client lookups by corporate id, secret and name or by int
 * id, plus full and paged listings and aggregate statistics.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public interface IBank3DClientManager<T> : IRepository<T> where T : class
    {
        bool Exists(string corporateId);

        Bank3DClient GetClientDetails(long corporateId, string clientSecret, string name);

        /// <summary>
        /// Same lookup values as the previous overload, with an extra int id.
        /// </summary>
        Bank3DClient GetClientDetails(long corporateId, string clientSecret, string name, int id);

        Bank3DClient GetClient(int Id);

        /// <summary>
        /// Returns the generic type T, while the paged overload returns Bank3DClient directly.
        /// </summary>
        IEnumerable<T> GetClients();

        IEnumerable<RecordStats> GetAggregate();

        IEnumerable<Bank3DClient> GetClients(int skip, int take);
    }
}
