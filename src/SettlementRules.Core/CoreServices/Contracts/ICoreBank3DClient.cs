/*
 * Contract for Bank3D client records. Creating a client returns the stored client, and clients are
 * listed in full or by page and take. Single clients are fetched by int id, and updates return a
 * bool.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreBank3DClient
    {
        Bank3DClient CreateClient(Bank3DClient model);
        IEnumerable<Bank3DClientModel> GetClients();
        Bank3DClientDetailsVM GetClients(int page, int take);
        Bank3DClientModel GetClient(int id);
        bool UpdateClient(Bank3DClientModel model);
    }
}
