/*
 * Repository fixed to the Banks entity, adding one call that returns the whole collection.
 */
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using System.Collections.Generic;

namespace SettlementRules.Core.Services.Contracts
{
   public interface IBankManager : IRepository<Banks>
    {
        IEnumerable<Banks> GetCollection();
    }
}
