/*
 * Extends the generic repository for settlement logs with a check on reference number and client
 * code, two unverified-payment listings, and lookup by log id.
 */
using System.Collections.Generic;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.HelperModels;

namespace SettlementRules.Core.Services.Contracts
{
    public  interface ISettlementLogManager<T> : IRepository<T> where T : class
    {
        bool Exists(string referenceNumber, string clientCode);

        IEnumerable<SettlementLogVM> GetUnverifiedPayments();

        IEnumerable<SettlementLogVM> GetUnverifiedOldPayments();
        /// <summary>
        /// Returns the generic type T, while both listings return SettlementLogVM.
        /// </summary>
        T GetSettlementLog(long logId);
    }
}
