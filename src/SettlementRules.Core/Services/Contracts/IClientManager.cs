/*
 * Extends the generic repository with client lookups by client code, name or int id, an existence
 * check by code, listings and aggregate statistics.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
   public  interface IClientManager<T> : IRepository<T> where T:class
    {
        bool Exists(string clientCode);

        Client GetClientDetails(string clientCode);

        Client GetClient(string Name);

        Client GetClient(int Id);

        /// <summary>
        /// Returns the generic type T, while the paged overload returns Client.
        /// </summary>
        IEnumerable<T> GetClients();

        IEnumerable<RecordStats> GetAggregate();

        IEnumerable<Client> GetClients(int skip, int take);
    }
}
