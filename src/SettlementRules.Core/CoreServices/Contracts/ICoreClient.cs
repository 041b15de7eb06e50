/*
 * Contract for settlement-engine clients. It creates, lists and updates clients, lists them by
 * page and take, and fetches one by int id or by client code. Two overloads check a client, by
 * code alone or by CredentialModel, and return a bool.
 */
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using System.Collections.Generic;

namespace SettlementRules.Core.CoreServices.Contracts
{
    public interface ICoreClient
    {
        Client CreateClient(Client model);
        IEnumerable<ClientDetailsModel> GetClients();
        bool AuthenticateClientCode(string code);
        bool AuthenticateClientCode(CredentialModel model);
        ClientDetailsVM GetClients(int page, int take);
        ClientDetailsModel GetClient(int id);
        ClientDetailsModel GetClient(string clientCode);
        bool UpdateClient(ClientDetailsModel model);
    }
}
