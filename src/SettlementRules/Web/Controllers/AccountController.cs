/*
 * Serves the portal pages that list, create and edit bank accounts for signed-in users, and passes
 * all data work to the account request handler. A successful form post stores a message in
 * TempData and redirects to the list, which shows that message once. Every view that renders the
 * form first fills a bank dropdown from the bank manager, including a failed post that shows the
 * form again with its error.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Linq;

namespace SettlementRules.Web.Controllers
{
    /// <summary>
    /// Bank accounts that participants are paid into and rules settle from.
    /// </summary>
    [Authorize]
    public class AccountController : Controller
    {
        private readonly IAccountRequestHandler _accountRequestHandler;
        private readonly IBankManager _bankManager;
        /// <summary>
        /// Static and shared by all instances. Each constructor call replaces it.
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// Number of rows passed to the handler for each page of the list.
        /// </summary>
        private static readonly int dataPickSize = 20;

        public AccountController(IHostingEnvironment host, IAccountRequestHandler accountRequestHandler, IBankManager bankManager)
        {
            _accountRequestHandler = accountRequestHandler;
            _bankManager = bankManager;
            log = new FileLogger(host);
        }

        public IActionResult Index(int page)
        {
            // TempData set before a redirect survives into this request, and reading it consumes
            // it, so the message appears only once.
            if (TempData.ContainsKey("Message"))
            {
                ViewBag.Message = TempData["Message"].ToString();
            }
            // The page is bound from the query string and is 0 when absent.
            return View(_accountRequestHandler.GetAccounts(page, dataPickSize));
        }

        [HttpGet]
        public IActionResult CreateAccount()
        {
            BindViewBag();
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult CreateAccount([FromForm] CreateAccountModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    _accountRequestHandler.CreateAccount(model);
                    TempData["Message"] = $"{model.AccountName} account created successfully";
                    return RedirectToAction("Index");
                }
                // ViewBag does not survive between requests, so the bank list is rebuilt before
                // the form is shown again.
                BindViewBag();
                ViewBag.Error = "Invalid account details, Kindly fill the form correctly";
                return View(model);
            }
            catch (Exception ex)
            {
                BindViewBag();
                // Any failure, including a duplicate account number, shows the exception's own
                // message.
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error creating account", ex);
                return View(model);
            }
        }

        [HttpGet]
        public IActionResult Edit([FromRoute] long id)
        {
            BindViewBag();
            // Filled from the flattened account model, the same type that the edit post binds.
            return View(_accountRequestHandler.GetAccount(id));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit([FromForm] AccountDetailsModel model)
        {
            try
            {
                // The whole posted model is logged before validation, so rejected posts are
                // recorded too.
                log.Info("update account details. dump::: " + JsonConvert.SerializeObject(model));
                if (ModelState.IsValid)
                {
                    _accountRequestHandler.UpdateAccount(model);
                    TempData["Message"] = $"{model.AccountName} updated successfully";
                    return RedirectToAction("Index");
                }
                BindViewBag();
                ViewBag.Error = "Invalid account details, Kindly fill the form correctly";
                return View(model);
            }
            catch (Core.Exceptions.AccountDetailsAlreadyExistException ex)
            {
                BindViewBag();
                // A duplicate number shows the exception's own message.
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error($"Error {ex}", ex);
                return View(model);
            }
            catch (Exception ex)
            {
                BindViewBag();
                // Other failures show a fixed message, and their details go only to the log.
                ViewBag.Error = "Error!! unable to update account details.";
                log.Error("Error updating account.", ex);
                return View(model);
            }
        }

        private void BindViewBag()
        {
            // Each bank becomes an option, with its name as the text and its id as the value.
            ViewBag.Banks = _bankManager.GetCollection().Select(b => new SelectListItem { Text = b.Name, Value = b.Id.ToString() });
        }
    }
}
