/*
 * Declares Bank3D client operations: create, list in full or by page and take, fetch one by int
 * id, and update returning a bool.
 */
using SettlementRules.Core.HelperModels;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IBank3DClientRequestHandler
    {
        CreateBank3DClientModel CreateClient(CreateBank3DClientModel model);
        IEnumerable<Bank3DClientModel> GetClients();
        Bank3DClientDetailsVM GetClients(int page, int take);
        Bank3DClientModel GetClient(int id);
        bool UpdateClient(Bank3DClientModel model);
    }
}
