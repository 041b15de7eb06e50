/*
 * Adapts web-layer client requests to the core Bank3D client service. Creation builds a new client
 * entity from the incoming model, with trimmed text fields and UTC timestamps, and then hands it
 * on. Lookup, paging and update calls pass straight through. Only creation is logged and wrapped
 * in error handling.
 */
using System;
using System.Collections.Generic;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class Bank3DClientRequestHandler : Contracts.IBank3DClientRequestHandler
    {
        private readonly ICoreBank3DClient _bank3DCoreClient;

        public Bank3DClientRequestHandler(ICoreBank3DClient bank3DCoreClient)
        {
            this._bank3DCoreClient = bank3DCoreClient;
        }

        private readonly ILogger log = new Core.Logger.Log4netLogger();

        public CreateBank3DClientModel CreateClient(CreateBank3DClientModel model)
        {
            try
            {
                if (model == null)
                {
                    log.Warn("passed client model is null");
                    // Thrown inside the try, so the catch below also logs it as an error before
                    // rethrowing.
                    throw new ModelIsNullException("request model is null");
                }

                // A null Name, ClientSecret or PaymentType makes Trim throw a
                // NullReferenceException, which the catch logs and rethrows. PaymentType is also
                // uppercased, so " card " is stored as "CARD".
                var client = new Bank3DClient()
                {
                    Name = model.Name.Trim(),
                    CorporateId = model.CorporateId,
                    ClientSecret = model.ClientSecret.Trim(),
                    PaymentType = model.PaymentType.Trim().ToUpper(),
                    ClientId = model.ClientId,
                    CreatedAtUtc = DateTime.UtcNow,
                    UpdatedAtUtc = DateTime.UtcNow
                };

                log.Info("about to create client");
                _bank3DCoreClient.CreateClient(client);

                // The caller gets back its own model, not the trimmed and uppercased values that
                // were stored.
                return model;
            }
            catch (Exception ex)
            {
                log.Error("Error creating client", ex);
                throw ex;
            }
        }

        public Bank3DClientModel GetClient(int id)
        {
            return _bank3DCoreClient.GetClient(id);
        }

        public IEnumerable<Bank3DClientModel> GetClients()
        {
            return _bank3DCoreClient.GetClients();
        }

        public Bank3DClientDetailsVM GetClients(int page, int take)
        {
            return _bank3DCoreClient.GetClients(page, take);
        }

        public bool UpdateClient(Bank3DClientModel model)
        {
            return _bank3DCoreClient.UpdateClient(model);
        }
    }
}
