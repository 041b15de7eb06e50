/*
 * An authorized MVC controller that lists, creates and edits participants, handing all data work
 * to the participant and account request handlers. The create and edit forms need a dropdown of
 * accounts in ViewBag. It is rebuilt on every request that renders a form, because ViewBag is not
 * kept between requests. A successful post stores a message in TempData and redirects to Index,
 * which shows the message once. Index and the JSON paging action both fetch pages with the same
 * fixed size.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using SettlementRules.Web.Models.ViewModels;

using System;
using System.Linq;

using Microsoft.AspNetCore.Authorization;

using Newtonsoft.Json;

namespace SettlementRules.Web.Controllers
{
    /// <summary>
    /// Every action in this controller requires an authenticated user.
    /// </summary>
    [Authorize]
    public class ParticipantController : Controller
    {
        private readonly IParticipantRequestHandler _participantRequestHandler;
        private readonly IAccountRequestHandler _accountRequestHandler;
        /// <summary>
        /// The same page size goes to both listing actions, so a given page number returns the same
        /// slice whether it is rendered as a view or as JSON.
        /// </summary>
        private static readonly int dataPickSize = 20;
        /// <summary>
        /// The logger is static and shared by all controller instances, and each new controller
        /// replaces it with a fresh FileLogger.
        /// </summary>
        private static ILogger log;
        public ParticipantController(IHostingEnvironment host, IParticipantRequestHandler participantRequestHandler, IAccountRequestHandler accountRequestHandler)
        {
            _participantRequestHandler = participantRequestHandler;
            _accountRequestHandler = accountRequestHandler;
            log = new FileLogger(host);
        }

        public IActionResult Index(int page)
        {
            var participants = _participantRequestHandler.GetParticipants(page, dataPickSize);
            // A successful create or edit sets this key before redirecting here; reading it
            // through the indexer marks it for removal, so the message shows only once.
            if (TempData.ContainsKey("Message"))
                ViewBag.Message = TempData["Message"].ToString();
            return View(participants);
        }
        [HttpGet]
        public IActionResult CreateParticipant()
        {
            // Each option's text joins the name, number and bank of the account, and its value is
            // the account ID, which posts back as AccountId.
            ViewBag.Accounts = _accountRequestHandler.GetAccounts().Select(b => new SelectListItem
            {
                Text = b.AccountName + " | " + b.AccountNumber + " | " + b.BankName,
                Value = b.ID.ToString()
            });
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult CreateParticipant([FromForm] CreateParticipantViewModel model)
        {
            try
            {
                // Only a valid model reaches the handler; otherwise the form is shown again with
                // the account list rebuilt.
                if (ModelState.IsValid)
                {
                    _participantRequestHandler.CreateParticipant(new CreateParticipantModel
                    {
                        Name = model.Name,
                        Description = model.Description,
                        AccountDetailId = model.AccountId
                    });
                    // TempData survives the redirect, so Index can show this message.
                    TempData["Message"] = $"{model.Name} participant created successfully";
                    return RedirectToAction("Index");
                }
                else
                {
                    BindViewBag();
                    ViewBag.Error = $"Invalid paricipant details, Kindly fill the form correctly";
                    return View(model);
                }   
            }
            catch (Exception ex)
            {
                // The account list is rebuilt so the form can render, and the exception message is
                // shown to the user as well as logged.
                BindViewBag();
                ViewBag.Error = $"Error!! {ex.Message}";
                log.Error("Error creating participant", ex);
                return View();
            }
        }
        [HttpGet]
        public IActionResult Edit([FromRoute]int id)
        {
            // The account list is bound before the participant is loaded, so the dropdown is ready
            // for the edit view.
            BindViewBag();
            var participant = _participantRequestHandler.GetParticipant(id);
            return View(participant);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit([FromForm]ParticipantDetailsModel model)
        {
            try
            {
                // The posted model is dumped to the log before validation, so invalid submissions
                // are recorded too.
                var serializedObject = JsonConvert.SerializeObject(model);
                log.Info($"update participant details. dump::: {serializedObject}");
                if (ModelState.IsValid)
                {
                    _participantRequestHandler.UpdateParticipant(model);
                    TempData["Message"] = $"{model.Name} updated successfully";

                    return RedirectToAction("Index");
                }
                else
                {
                    log.Info("Invalid participant details, Kindly fill the form correctly");
                    BindViewBag();
                    ViewBag.Error = $"Invalid participant details, Kindly fill the form correctly";
                    return View(model);
                }

            }
            catch (Core.Exceptions.ParticipantAlreadyExistException ex)
            {
                // A duplicate participant shows the exception's own message, while any other
                // exception below shows only a generic text and sends the details to the log.
                BindViewBag();
                ViewBag.Error = $"Error!! {ex.Message}";
                log.Error($"Error {ex}", ex);
                return View(model);
            }
            catch (Exception ex)
            {
                BindViewBag();
                ViewBag.Error = $"Error!! unable to update participant.";
                log.Error("Error updating participant.", ex);
                return View(model);
            }
        }
        /// <summary>
        /// The options here use only the account name as text and the Id as value, and this method
        /// feeds every form re-render in this controller.
        /// </summary>
        private void BindViewBag()
        {
            var availableAccounts = _accountRequestHandler.GetAccounts().Select(a => new AccountViewModel
            {
                AccountName = a.AccountName,
                AccountNumber = a.AccountNumber,
                BankName= a.BankName,
                Id = a.ID
            });
            ViewBag.Accounts = new SelectList(availableAccounts, "Id", "AccountName");
        }
        public IActionResult GetParticipantsMoveToNextPage(int page)
        {
            // Returns the same paged data as Index, but as JSON for client-side paging.
            return Json(_participantRequestHandler.GetParticipants(page, dataPickSize));
        }
    }
}
