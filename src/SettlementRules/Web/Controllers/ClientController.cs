/*
 * Serves the admin pages for two kinds of clients: ordinary clients through IClientRequestHandler
 * and Bank3D clients through IBank3DClientRequestHandler, with the two halves following the same
 * pattern. List actions ask their handler for one page of 20 rows and pass the paging result to
 * the view. Create and edit POSTs check ModelState, call the handler, store a success message in
 * TempData and redirect to the matching list action, which copies that message into
 * ViewBag.Message. Invalid input or a thrown exception redisplays the form with ViewBag.Error, and
 * exceptions are also written to a FileLogger built from the hosting environment.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using SettlementRules.Core.Enums;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Web.Controllers.Handlers;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using SettlementRules.Web.Models.ViewModels;
using System;

namespace SettlementRules.Web.Controllers
{
    /// <summary>
    /// The attribute on the class applies to every action below, so each one requires an
    /// authenticated user under the default policy.
    /// </summary>
    [Authorize]
    public class ClientController : Controller
    {
        private readonly IClientRequestHandler _clientRequestHandler;
        private readonly IBank3DClientRequestHandler _bank3DClientRequestHandler;
        private static ILogger log;
        /// <summary>
        /// One page size shared by both list actions and the JSON paging endpoint, so all three
        /// always request 20 rows.
        /// </summary>
        private static readonly int dataPickSize = 20;

        public ClientController(IHostingEnvironment host, IClientRequestHandler clientRequestHandler, IBank3DClientRequestHandler bank3DClientRequestHandler)
        {
            _clientRequestHandler = clientRequestHandler;
            _bank3DClientRequestHandler = bank3DClientRequestHandler;
            log = new FileLogger(host);
        }

        /// <summary>
        /// When no page value is supplied, model binding leaves it at 0, and that value goes to the
        /// handler unchanged.
        /// </summary>
        public IActionResult Index(int page)
        {
            // The message comes from a successful create or edit before its redirect; reading it
            // from TempData marks it for removal, so it shows only once.
            if (TempData.ContainsKey("Message"))
            {
                ViewBag.Message = TempData["Message"].ToString();
            }

            var paging = _clientRequestHandler.GetClients(page, dataPickSize);

            return View(model: paging);
        }


        [HttpGet]
        public IActionResult CreateClient()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult CreateClient([FromForm]CreateClientViewModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The handler gets a new CreateClientModel that carries only the submitted
                    // Name.
                    _clientRequestHandler.CreateClient(new CreateClientModel
                    {
                        Name = model.Name,
                    });

                    TempData["Message"] = $"{ model.Name } client created successfully";

                    return RedirectToAction("Index");
                }

                ViewBag.Error = "Invalid client details, Kindly fill the form correctly";
                // The posted model is returned so the user's entries stay in the form.
                return View(model);
            }
            catch (Exception ex)
            {
                
                // Unlike the invalid-form path, this shows the raw exception message and returns
                // the view without a model, so the form comes back empty.
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error creating client", ex);
                return View();
            }
        }

        [HttpGet]
        public IActionResult Edit([FromRoute]int id)
        {           
            // The id is taken from the route, and whatever the handler returns is passed to the
            // view as is.
            var details = _clientRequestHandler.GetClient(id);
            return View(details);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit([FromForm]ClientDetailsModel model)
        {
            try
            {
                // The model is serialized and logged before validation, so the log records every
                // submitted update, valid or not.
                var json = JsonConvert.SerializeObject(model);
                log.Info("update client details. dump::: " + json);

                if (ModelState.IsValid)
                {
                    _clientRequestHandler.UpdateClient(model);
                    TempData["Message"] = $"{ model.Name } updated successfully";
                    return RedirectToAction("Index");
                }

                log.Info("Invalid participant details, Kindly fill the form correctly");
                ViewBag.Error = "Invalid participant details, Kindly fill the form correctly";
                return View(model);

            }
            catch (Core.Exceptions.ClientDetailsAlreadyExistException ex)
            {
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error($"Error {ex}", ex);
                return View(model);
            }
            catch (Exception ex)
            {
               
                ViewBag.Error = "Error!! unable to update client details.";
                log.Error("Error updating participant.", ex);
                return View(model);
            }
        }

       

        /// <summary>
        /// Returns the same paged data as Index but as JSON, so a page can load the next set of
        /// rows without a full reload.
        /// </summary>
        public IActionResult GetClientsMoveToNextPage(int page)
        {
            return Json(_clientRequestHandler.GetClients(page, dataPickSize));
        }


        #region Bank3D method

        /// <summary>
        /// Bank3D counterpart of Index, using the same TempData message pattern with the Bank3D
        /// handler.
        /// </summary>
        public IActionResult Bank3DClientList(int page)
        {
            if (TempData.ContainsKey("Message"))
            {
                ViewBag.Message = TempData["Message"].ToString();
            }

            var paging = _bank3DClientRequestHandler.GetClients(page, dataPickSize);

            return View(model: paging);
        }


        [HttpGet]
        public IActionResult CreateBank3DClient()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult CreateBank3DClient([FromForm]CreateBank3DClientModel model)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // The bound form model goes straight to the handler, whereas CreateClient maps
                    // it to a new model first.
                    _bank3DClientRequestHandler.CreateClient(model);

                    TempData["Message"] = $"{ model.Name } client created successfully";

                    // Redirects to the Bank3D list so the TempData message appears there, not on
                    // Index.
                    return RedirectToAction("Bank3DClientList");
                }

                ViewBag.Error = "Invalid client details, Kindly fill the form correctly";
                return View(model);
            }
            catch (Exception ex)
            {

                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error creating client", ex);
                return View();
            }
        }

        [HttpGet]
        public IActionResult EditBank3DClient([FromRoute]int id)
        {
            var details = _bank3DClientRequestHandler.GetClient(id);
            return View(details);
        }


        /// <summary>
        /// Mirrors Edit with the Bank3D handler and model type, including the duplicate-details
        /// catch and the redirect to Bank3DClientList.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EditBank3DClient([FromForm]Bank3DClientModel model)
        {
            try
            {
                var json = JsonConvert.SerializeObject(model);
                log.Info("update client details. dump::: " + json);

                if (ModelState.IsValid)
                {
                    _bank3DClientRequestHandler.UpdateClient(model);
                    TempData["Message"] = $"{ model.Name } updated successfully";
                    return RedirectToAction("Bank3DClientList");
                }

                log.Info("Invalid participant details, Kindly fill the form correctly");
                ViewBag.Error = "Invalid participant details, Kindly fill the form correctly";
                return View(model);

            }
            catch (Core.Exceptions.ClientDetailsAlreadyExistException ex)
            {
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error($"Error {ex}", ex);
                return View(model);
            }
            catch (Exception ex)
            {

                ViewBag.Error = "Error!! unable to update client details.";
                log.Error("Error updating participant.", ex);
                return View(model);
            }
        }

        #endregion
    }
}
