/*
 * Declares client operations with the same shape as the Bank3D contract: create, full or paged
 * listing, lookup by int id, and a bool-returning update.
 */
using SettlementRules.Core.HelperModels;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers.Contracts
{
    public interface IClientRequestHandler
    {
        CreateClientModel CreateClient(CreateClientModel model);
        IEnumerable<ClientDetailsModel> GetClients();
        ClientDetailsVM GetClients(int page, int take);
        ClientDetailsModel GetClient(int id);
        bool UpdateClient(ClientDetailsModel model);
    }
}
