/*
 * Adapts client requests to ICoreClient. CreateClient refuses a null model, builds a Client with a
 * trimmed name and UTC timestamps, and copies the issued Code back onto the caller's model. The
 * list, page, detail and update methods hand their arguments straight to the core service.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class ClientRequestHandler : IClientRequestHandler
    {
        private readonly ICoreClient _coreClient;

        public ClientRequestHandler(ICoreClient coreClient)
        {
            _coreClient = coreClient;
        }

        /// <summary>
        /// Returns the model with the code issued to the new client.
        /// </summary>
        public CreateClientModel CreateClient(CreateClientModel model)
        {
            if (model == null)
            {
                throw new ModelIsNullException("request model is null");
            }
            // Trimming runs before the core call, so a null Name throws NullReferenceException
            // here. The two UtcNow reads can differ by a tick.
            var client = _coreClient.CreateClient(new Client
            {
                Name = model.Name.Trim(),
                CreatedAtUtc = DateTime.UtcNow,
                UpdatedAtUtc = DateTime.UtcNow
            });
            // The same model instance is returned, now carrying the Code.
            model.Code = client.Code;
            return model;
        }

        public IEnumerable<ClientDetailsModel> GetClients()
        {
            return _coreClient.GetClients();
        }

        public ClientDetailsVM GetClients(int page, int take)
        {
            return _coreClient.GetClients(page, take);
        }

        public ClientDetailsModel GetClient(int id)
        {
            return _coreClient.GetClient(id);
        }

        public bool UpdateClient(ClientDetailsModel model)
        {
            return _coreClient.UpdateClient(model);
        }
    }
}
