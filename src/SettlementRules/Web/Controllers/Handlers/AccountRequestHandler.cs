/*
 * Connects web-layer account requests to ICoreAccount. CreateAccount builds an AccountDetails
 * entity from the incoming model, sets both timestamps to the current UTC time and points to the
 * bank by its Id alone. The read and update methods pass their arguments straight to the core
 * service and return its result.
 */
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Collections.Generic;

namespace SettlementRules.Web.Controllers.Handlers
{
    public class AccountRequestHandler : IAccountRequestHandler
    {
        private readonly ICoreAccount _coreAccount;       
        private readonly ILogger log = new Log4netLogger();

        public AccountRequestHandler(ICoreAccount coreAccount)
        {
            // Construction fails at once with ArgumentNullException if no core service is
            // supplied.
            _coreAccount = coreAccount ?? throw new ArgumentNullException(nameof(coreAccount));           
        }

        public CreateAccountModel CreateAccount(CreateAccountModel model)
        {
            try
            {
                // A null model is logged as a warning and turned into ModelIsNullException, so
                // callers get a domain exception rather than a null dereference.
                if (model == null)
                {
                    log.Warn("passed account model is null");
                    throw new ModelIsNullException("request model is null");
                }

                var account = new AccountDetails
                {
                    AccountName = model.AccountName,
                    AccountNumber = model.AccountNumber,
                    Banks = new Banks { Id = model.BankId },
                    CreatedAtUtc = DateTime.UtcNow,
                    UpdatedAtUtc = DateTime.UtcNow
                };

                log.Info("about to create account");
                _coreAccount.CreateAccount(account);

                // Returns the caller's own model unchanged, not anything from the created entity.
                return model;
            }
            catch (AccountDetailsAlreadyExistException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public AccountDetailsModel GetAccount(long accountId)
        {
           return _coreAccount.GetAccountDetail(accountId);
        }

        public IEnumerable<AccountDetailsModel> GetAccounts()
        {
            return _coreAccount.GetAccountDetails();
        }
        /// <summary>
        /// Paged overload: page and take go to the core service, which returns an AccountDetailsVM
        /// wrapper rather than a bare sequence.
        /// </summary>
        public AccountDetailsVM GetAccounts(int page, int take)
        {
            return _coreAccount.GetAccountDetails(page, take);
        }

        public bool UpdateAccount(AccountDetailsModel model)
        {
            // The boolean result from the core update is passed back to the caller unchanged.
            return _coreAccount.UpdateAccount(model);
        }
    }
}
