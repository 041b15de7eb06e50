/*
 * Manages Bank3D client records by wrapping a client manager that does the storage, and turns
 * stored Bank3DClient entities into Bank3DClientModel view objects. Create and update first ask
 * the manager for an existing record matching the corporate id, client secret and name, and stop
 * with ClientDetailsAlreadyExistException on a hit. Reads throw NoRecordFoundException when an id
 * is unknown. The paged listing adds a total row count and a page count. Updates write the
 * record's state to the file logger before and after the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services.Contracts;

namespace SettlementRules.Core.CoreServices
{
    public class CoreBank3DClient : ICoreBank3DClient
    {
        private readonly IBank3DClientManager<Bank3DClient> _bank3DClientManager;

        /// <summary>
        /// Static, so every instance shares one logger, and each constructor call replaces it with
        /// a new FileLogger built from the given host.
        /// </summary>
        private static ILogger log;
        public CoreBank3DClient(IHostingEnvironment host, IBank3DClientManager<Bank3DClient> bank3DClientManager)
        {
            _bank3DClientManager = bank3DClientManager;
            log = new FileLogger(host);
        }

        public Bank3DClient CreateClient(Bank3DClient model)
        {
            try
            {
                // A non-null result for the corporate id, secret and name triple means a
                // duplicate, so the model is never passed to Add.
                var clientExists = _bank3DClientManager.GetClientDetails(model.CorporateId, model.ClientSecret, model.Name);
                if (clientExists != null)
                {
                    throw new ClientDetailsAlreadyExistException("Bank3D Corporate details already exist");
                }

                _bank3DClientManager.Add(model);
                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Bank3DClientModel GetClient(int id)
        {
            // An unknown id becomes NoRecordFoundException rather than a null return, so callers
            // never receive a null model.
            Bank3DClient result = _bank3DClientManager.GetClient(id);
            if (result == null)
            {
                throw new NoRecordFoundException("Client information not found");
            }
            return new Bank3DClientModel() {
                Id = result.Id,
                Name = result.Name,
                ClientId = result.ClientId,
                ClientSecret = result.ClientSecret,
                CorporateId = result.CorporateId,
                PaymentType = result.PaymentType
            };
        }

        public IEnumerable<Bank3DClientModel> GetClients()
        {
            // Select is deferred, so the manager's sequence is read only when the caller
            // enumerates the result; ClientId is not set in this projection. DateCreated uses day,
            // abbreviated month name and four-digit year in the current culture.
            var result = _bank3DClientManager.GetClients().Select(x => new Bank3DClientModel()
            {
                Id = x.Id,
                Name = x.Name,
                CorporateId = x.CorporateId,
                ClientSecret =x.ClientSecret,
                PaymentType =x.PaymentType,
                DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy")
            });
            return result;
        }

        public Bank3DClientDetailsVM GetClients(int page, int take)
        {
            // Converts a one-based page into a row offset, and pages below 2 start at row 0. For
            // example, page 3 with take 10 skips 20 rows.
            int skip = page < 2 ? 0 : (take * page)- take;
            var result = new Bank3DClientDetailsVM() {
                clients = _bank3DClientManager.GetClients(skip, take).Select(x => new Bank3DClientModel()
                {
                    Id = x.Id,
                    Name = x.Name,
                    ClientId = x.ClientId,
                    CorporateId = x.CorporateId,
                    ClientSecret = x.ClientSecret,
                    PaymentType = x.PaymentType,
                    DateCreated = x.CreatedAtUtc.ToString("dd MMM yyyy")
                })
            };

            var recordStat = _bank3DClientManager.GetAggregate();
            // First() throws InvalidOperationException if the aggregate sequence is empty.
            long dataSize = recordStat.First().RowCount;
            double pageCount = (double)dataSize / take;
            var pageSize = 0;
            // With 5 rows and take 10, pageCount is 0.5, which gives 1 page. With 25 rows it is
            // 2.5, and the ceiling gives 3. With 0 rows the ceiling gives 0 pages.
            if(pageCount < 1 && dataSize >=1)
            {
                pageSize = 1; //Where we have just 1 page
            }
            else
            {
                pageSize = (int)Math.Ceiling(pageCount);
            }
            result.DataSize = dataSize;
            result.PageSize = pageSize;
            return result;
        }

        public bool UpdateClient(Bank3DClientModel model)
        {
            try
            {
                // Passes the model's id as an extra argument to the duplicate lookup. Any match
                // aborts the update before the stored record is loaded.
                var clientExists = _bank3DClientManager.GetClientDetails(model.CorporateId, model.ClientSecret, model.Name, model.Id);
                if (clientExists != null)
                {
                    throw new ClientDetailsAlreadyExistException("Bank3D Corporate details already exist");
                }

                var result = _bank3DClientManager.GetClient(model.Id);
                if (result == null)
                {
                    throw new NoRecordFoundException("Client information not found");
                }
                // The before and after snapshots are written at warning level around the Update
                // call, so the log shows both states of each change.
                log.Warn("Old client details::: " + ToLogString(result));
                result.Id = model.Id;
                result.Name = model.Name;
                result.CorporateId = model.CorporateId;
                result.ClientId = model.ClientId;
                result.ClientSecret = model.ClientSecret;
                result.PaymentType = model.PaymentType;
                _bank3DClientManager.Update(result);
                log.Warn("New client details::: " + ToLogString(result));
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static string ToLogString(Bank3DClient client)
        {
            // The logged JSON carries only id, name, corporate id, client id and payment type. The
            // client secret is left out of both snapshots.
            return JsonConvert.SerializeObject(new { client.Id, client.Name, client.CorporateId, client.ClientId, client.PaymentType });
        }
    }
}
