/*
 * Manages client records through the injected client manager: creating clients with a generated
 * code and secret key, listing them whole or by page, renaming them, looking them up by id or
 * code, and checking credentials. Creation and update both refuse a name that the manager already
 * returns a client for. Credential checks look up the client by code, recompute a hash from its
 * stored code and secret key, and compare it with the value the caller sent. Updates write the
 * record before and after the change to the file logger.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;

namespace SettlementRules.Core.CoreServices {
    public class CoreClient : ICoreClient
    {
        private readonly IClientManager<Client> _clientManager;
        /// <summary>
        /// Static, so each construction replaces the logger shared by every instance of this class.
        /// </summary>
        private static ILogger log;

        public CoreClient(IHostingEnvironment host, IClientManager<Client> clientManager)
        {
            _clientManager = clientManager;
            log = new FileLogger(host);
        }

        public Client CreateClient(Client model)
        {
            try
            {
                // A non-null lookup by name means the name is taken, and creation stops before any
                // code or key is generated.
                if (_clientManager.GetClient(model.Name) != null)
                {
                    throw new ClientDetailsAlreadyExistException($"Client Name {model.Name} already exist");
                }
                // The code is derived from the name and the secret key is generated fresh; both
                // are written onto the caller's model, which is stored and returned, so the caller
                // gets them back.
                model.Code = Util.GenerateClientCode(model.Name);
                model.SecretKey = Util.GenerateClientSecretKey();
                _clientManager.Add(model);
                return model;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public IEnumerable<ClientDetailsModel> GetClients()
        {
            // Projects each client to a summary without the secret key, with the creation date as
            // text in day, abbreviated month, four-digit year form.
            var result = _clientManager.GetClients().Select(x => new ClientDetailsModel { Id = x.Id, Name = x.Name, ClientCode = x.Code, DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy") });
            return result;
        }

        public bool AuthenticateClientCode(string code)
        {
           // Only checks that some client has this code; no secret or hash is involved, unlike the
           // overload taking a CredentialModel.
           return  _clientManager.Exists(code);
        }

        public ClientDetailsVM GetClients(int page, int take)
        {
            // Pages are 1-based: page 3 with take 10 skips 20 rows, while page 0 or 1 skips none.
            var skip = page < 2 ? 0 : (take * page) - take;
            var result = new ClientDetailsVM
            {
                clients= _clientManager.GetClients(skip,take).Select(x => new ClientDetailsModel { Id = x.Id, Name = x.Name, ClientCode = x.Code,SecretKey=x.SecretKey, DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy") })
            };

            // The total row count comes from the first aggregate row; First throws if the manager
            // returns no aggregate rows.
            var rowCount = _clientManager.GetAggregate().First().RowCount;
            double pageCount = (double)rowCount / take;
            int totalPages = 0;
            // With 25 rows and take 10, pageCount is 2.5 and rounds up to 3 pages; with 5 rows it
            // is 0.5, giving 1 page; with 0 rows the result is 0.
            if (pageCount < 1 && rowCount >= 1)
            {
                totalPages = 1;
            } else
            {
                totalPages = (int)Math.Ceiling(pageCount);
            }
            result.DataSize = rowCount;
            result.PageSize = totalPages;
            return result;
        }

        public bool AuthenticateClientCode(CredentialModel model)
        {
            var result = _clientManager.GetClientDetails(model.ClientCode);
            if (result == null) return false;
            // The hash is built from the stored code and secret key alone, so a request passes
            // only if its hmac equals that value exactly.
            var hash = Util.ComputeHash(result.Code, result.SecretKey);
            if(model.hmac!=hash) return false;
            return true;
        }

        public ClientDetailsModel GetClient(int id)
        {
            var result = _clientManager.GetClient(id);
            if (result == null)
            {
                throw new NoRecordFoundException("Client information not found");
            }
            // Only Id and Name are returned; the code and secret key are left unset.
            return new ClientDetailsModel { Id = result.Id, Name = result.Name };
        }

        public bool UpdateClient(ClientDetailsModel model)
        {
            try
            {
                // The lookup is by name alone, without model.Id, so any client already holding
                // this name causes the rejection.
                if (_clientManager.GetClient(model.Name) != null)
                {
                    throw new ClientDetailsAlreadyExistException($"Client Name {model.Name} already exist");
                }

                var oldResult = _clientManager.GetClient(model.Id);
                if (oldResult == null)
                {
                    throw new NoRecordFoundException("Client information not found");
                }
                // Only Id, Name and Code are logged, before and after the change, so the secret
                // key does not reach the log.
                log.Warn($"Old client details::: {JsonConvert.SerializeObject(new { oldResult.Id, oldResult.Name, oldResult.Code })}");
                oldResult.Id = model.Id;
                oldResult.Name = model.Name;
                _clientManager.Update(oldResult);
                log.Warn($"New client details::: {JsonConvert.SerializeObject(new { oldResult.Id, oldResult.Name, oldResult.Code })}");
                return true;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public ClientDetailsModel GetClient(string clientCode)
        {
            // Looked up by client code, and only Id and Name are returned.
            var result = _clientManager.GetClientDetails(clientCode);
            if (result == null)
            {
                // As in GetClient(int), an unknown code raises NoRecordFoundException.
                throw new NoRecordFoundException("Client information not found");
            }
            return new ClientDetailsModel { Id = result.Id, Name = result.Name };
        }
    }
}
