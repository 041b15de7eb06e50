/*
 * Serves the pages where signed-in users create and edit settlement rules and manage the
 * participants (rule parties) attached to each rule. Every action passes its work to an injected
 * request handler. GET actions fill the ViewBag dropdown lists through BindAccountViewBag or
 * BindRuleViewBag before rendering. POST actions log the submitted model with the current
 * username, call the handler, put a success message in TempData and redirect to Index or
 * Participants, which copy TempData into ViewBag. Failures are caught and logged, and the form is
 * shown again with the error after its dropdowns are rebound, because the views read those lists
 * from ViewBag.
 */
using System;
using System.Linq;
using Hangfire;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using SettlementRules.Core.Configuration;
using SettlementRules.Core.Enums;
using SettlementRules.Core.Exceptions;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using SettlementRules.Core.Utilities;
using SettlementRules.Web.Models.ViewModels;

namespace SettlementRules.Web.Controllers
{
    /// <summary>
    /// The attribute on the class applies to every action, so all of them require an authenticated
    /// user.
    /// </summary>
    [Authorize]
    public class SettlementRuleController : Controller
    {
        private readonly IRuleRequestHandler _ruleRequestHandler;
        private readonly IParticipantRequestHandler _participantRequestHandler;
        private readonly IAccountRequestHandler _accountRequestHandler;
        private readonly IClientRequestHandler _settlementClientRequestHandler;
        private readonly IBank3DClientRequestHandler _bank3DClientRequestHandler;
        /// <summary>
        /// Page size shared by Index and GetRulesMoveToNextPage, so the first page and later JSON
        /// pages cut the rule list into the same slices.
        /// </summary>
        private static readonly int dataPickSize = 20;
        /// <summary>
        /// Static, so all controller instances share one logger; each constructor call replaces it
        /// with a new FileLogger, and the most recently constructed one is used everywhere.
        /// </summary>
        private static ILogger log;
        private UserManager<UserDetails> _userManager;

        public SettlementRuleController(IHostingEnvironment host, UserManager<UserDetails> userManager, IRuleRequestHandler ruleRequestHandler, IParticipantRequestHandler participantRequestHandler, IAccountRequestHandler accountRequestHandler, IClientRequestHandler settlementClientRequestHandler, IBank3DClientRequestHandler bank3DClientRequestHandler)
        {
            _ruleRequestHandler = ruleRequestHandler;
            _participantRequestHandler = participantRequestHandler;
            _accountRequestHandler = accountRequestHandler;
            _settlementClientRequestHandler = settlementClientRequestHandler;
            _bank3DClientRequestHandler = bank3DClientRequestHandler;
            log = new FileLogger(host);
            _userManager = userManager;
        }

        /// <summary>
        /// The page number goes to the handler unchanged together with dataPickSize; the handler
        /// returns the paged rule list for the view.
        /// </summary>
        public IActionResult Index(int page)
        {
            RuleDetailsVM viewModel = _ruleRequestHandler.GetRules(page, dataPickSize);
            // TempData set by a POST action before its redirect lasts through that one redirect;
            // reading it here moves the message into ViewBag for display and marks it as used.
            if (TempData.ContainsKey("Message"))
                ViewBag.Message = TempData["Message"].ToString();
            if (TempData.ContainsKey("Error"))
                ViewBag.Error = TempData["Error"].ToString();
            return View(viewModel);
        }

        /// <summary>
        /// Binds the account, client and settlement-time lists first, because the create form reads
        /// them from ViewBag.
        /// </summary>
        [HttpGet]
        public IActionResult CreateRule()
        {
            BindAccountViewBag();
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult CreateRule([FromForm] CreateSettlementRuleViewModel model)
        {
            try
            {
                // A Flat share type needs a deduction of at least 1, so a Flat rule with deduction
                // 0 is rejected here; other share types skip this check.
                if (model.ShareType == SettlementShareType.Flat && model.Deduction < 1)
                {
                    log.Info($"Deduction amount needs to be configure. Deduction amount {model.Deduction}");
                    this.BindAccountViewBag();
                    ViewBag.Error = "Deduction amount needs to be configure, Kindly fill the form correctly";
                    // Returns the posted model so the user's entries stay in the form, after the
                    // dropdowns are rebound.
                    return View(model);
                }

                // Blocks on the async user lookup; the username is used only in the audit log line
                // below.
                var user = _userManager.GetUserAsync(HttpContext.User).Result;
                var modelDump = JsonConvert.SerializeObject(model);
                log.Info($"Create rule. dump::: {modelDump}. Username::{user.UserName}");
                // Maps the form model to the handler's create model, casting the Mode and
                // ShareType enums to their integer ids.
                this._ruleRequestHandler.CreateRule(new CreateRuleDetailsModel
                {
                    RuleCode = model.Code,
                    Description = model.Description,
                    SourceAccountId = model.AccountId,
                    SettlementModeId = (int)model.Mode,
                    SettlementTime = model.Time,
                    RuleName = model.Name,
                    Bank3DClientId = model.Bank3DClientId,
                    SettlementEngineClientId = model.SettlementEngineClientId,
                    Deduction = model.Deduction,
                    ShareTypeId = (int)model.ShareType
                });
                // Shown by Index after the redirect, through the TempData read there.
                TempData["Message"] = $"{model.Name} rule created successfully";
                return RedirectToAction("Index");

            }
            catch (Exception ex)
            {
                this.BindAccountViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error creating settlement rule", ex);
            }
            // Reached only after an exception; the view gets no model, so the form fields come
            // back empty while ViewBag.Error carries the message.
            return View();
        }

        /// <summary>
        /// Binds the dropdowns before loading the rule, so the edit view has its lists; if loading
        /// fails, the user goes back to Index with an error in TempData.
        /// </summary>
        [HttpGet]
        public IActionResult Edit([FromRoute] int Id)
        {
            try
            {
                BindAccountViewBag();
                var result = _ruleRequestHandler.GetRule(Id);
                return View(result);
            }
            catch (Exception ex)
            {
                this.BindAccountViewBag();
                TempData["Error"] = $"Error!! getting rule";
                log.Error($"Error getting rule", ex);
            }
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Edit([FromForm] RuleDetailsModel model)
        {
            try
            {
                var user = _userManager.GetUserAsync(HttpContext.User).Result;
                var modelDump = JsonConvert.SerializeObject(model);
                log.Info($"update rule details. dump::: {modelDump}. Username::{user.UserName}");

                // Same Flat-deduction rule as CreateRule, but here it runs after the dump is
                // logged, so rejected edits are logged too.
                if (model.SettlementShareType == SettlementShareType.Flat && model.Deduction < 1)
                {
                    log.Info($"Deduction amount needs to be configure. Deduction amount {model.Deduction}");
                    this.BindAccountViewBag();
                    ViewBag.Error = "Deduction amount needs to be configure, Kindly fill the form correctly";
                    return View(model);
                }

                _ruleRequestHandler.UpdateRuleDetail(model);
                TempData["Message"] = $"{model.RuleName} updated successfully";
                return RedirectToAction("Index");
            }
            catch (Exception ex)
            {
                this.BindAccountViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error updating settlement rule", ex);
            }
            // As in CreateRule, the view is rendered without a model after an exception.
            return View();
        }

        #region rule party
        /// <summary>
        /// Loads one rule party by id for editing; the rule and participant dropdowns are bound
        /// first because the edit view uses them.
        /// </summary>
        [HttpGet]
        public IActionResult EditRuleParty([FromRoute] int Id)
        {
            try
            {
                BindRuleViewBag();
                var result = _ruleRequestHandler.GetRuleParty(Id);
                return View(result);
            }
            catch (Exception ex)
            {
                this.BindRuleViewBag();
                TempData["Error"] = $"Error!! getting rule party details. Id {Id}";
                log.Error("Error getting rule party details.", ex);
            }
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EditRuleParty([FromForm] RulePartiesDetailsModel model)
        {
            try
            {
                var user = _userManager.GetUserAsync(HttpContext.User).Result;
                var modelDump = JsonConvert.SerializeObject(model);
                log.Info($"update rule party. dump::: {modelDump}. Username::{user.UserName}");

                _ruleRequestHandler.UpdateRuleParty(model);
                TempData["Message"] = $"Rule party updated successfully";
                // The anonymous value name id matches the route parameter of Participants, so the
                // user returns to the party list of the rule that was edited.
                return RedirectToAction("Participants", new { id = model.RuleDetailId });
            }
            catch (InvalidRuleParticipantFeeConfigurationException ex)
            {
                // The handler rejects fee settings that it considers invalid; the form is shown
                // again with the posted model and the exception message.
                this.BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error!", ex);
            }
            catch (RulePartiesAlreadyExistException ex)
            {
                // A participant already linked to the rule; the log line records both ids so the
                // duplicate can be traced.
                BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error($"Error! Participant Id {model.ParticipantId} Rule Id {model.RuleDetailId}. ", ex);
            }
            catch (Exception ex)
            {
                this.BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error updating rule party", ex);
            }
            // Every caught failure ends here and passes the posted model back, so the user's
            // entries stay in the form.
            return View(model);
        }


        /// <summary>
        /// Shows an empty add-participant form with the rule and participant dropdowns filled.
        /// </summary>
        [HttpGet]
        public IActionResult AddParticipant()
        {
            this.BindRuleViewBag();
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult AddParticipant(CreateRuleParticipantViewModel model)
        {
            try
            {
                var user = _userManager.GetUserAsync(HttpContext.User).Result;
                // The user lookup runs before validation, so it happens even for invalid posts; an
                // invalid model is shown again with a generic error.
                if (ModelState.IsValid)
                {
                    log.Info($"Add party to rule:::{JsonConvert.SerializeObject(model)}. " + $"Username::{user.UserName}");
                    // Maps view-model names to the handler's names: Percentage becomes
                    // PercentageShare and RuleId becomes RuleDetailId.
                    this._ruleRequestHandler.CreateRuleParties(new CreateRulePartiesModel
                    {
                        FlatShare = model.FlatShare,
                        IsPresettled = model.IsPresettled,
                        PercentageShare = model.Percentage,
                        RuleDetailId = model.RuleId,
                        ParticipantId = model.ParticipantId,
                    });
                    TempData["Message"] = $"Rule party created successfully";
                    return RedirectToAction("Participants", new { id = model.RuleId });
                }
                BindRuleViewBag();
                ViewBag.Error = "Invalid settlement rule party details, Kindly fill the form correctly";
                return View(model);

            }
            catch (InvalidRuleParticipantFeeConfigurationException ex)
            {
                // Catch clauses go from the specific rule-party exceptions to the general
                // Exception; C# rejects a specific catch placed after a more general one.
                this.BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error!", ex);
            }
            catch (RulePartiesAlreadyExistException ex)
            {
                BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error($"Error! Participant Id {model.ParticipantId} Rule Id {model.RuleId}. ", ex);
            }
            catch (NoRecordFoundException ex)
            {
                this.BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error! ", ex);
            }
            catch (Exception ex)
            {
                this.BindRuleViewBag();
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error adding participant to settlement rule ", ex);
            }
            // Unlike the validation path, this view gets no model, so the form comes back empty
            // after an exception.
            return View();
        }

        /// <summary>
        /// Toggles the active state of the rule party with this id; the handler's response gives
        /// the message to show and the RuleDetailId used to redirect back to that rule's
        /// participant list.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult EnableDisableParticipant([FromRoute] int Id)
        {
            try
            {
                BindRuleViewBag();
                var resp = _ruleRequestHandler.DisableEnableRuleParty(Id);
                TempData["Message"] = resp.Message;
                return RedirectToAction("Participants", new { id = resp.RuleDetailId });
            }
            catch (Exception ex)
            {
                this.BindRuleViewBag();
                TempData["Error"] = $"Error!! editing rule party";
                log.Error("Error editing rule party.", ex);
            }
            // On failure the redirect goes to Index, since no RuleDetailId is available without a
            // handler response.
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Builds the participant list for one rule from two handler calls, the rule header and its
        /// parties, and copies any TempData message left by a redirecting action.
        /// </summary>
        public IActionResult Participants([FromRoute] int id)
        {
            try
            {
                if (TempData.ContainsKey("Message"))
                    ViewBag.Message = TempData["Message"].ToString();
                if (TempData.ContainsKey("Error"))
                    ViewBag.Error = TempData["Error"].ToString();

                var rule = _ruleRequestHandler.GetRule(id);
                if (rule != null)
                {
                    // When no parties come back, RuleParticipants is set to null rather than an
                    // empty list; the Select projection is lazy and runs only when the view
                    // enumerates it.
                    var ruleParties = _ruleRequestHandler.GetRuleParties(id);

                    var model = new RulePartiesViewModel
                    {
                        RuleCode = rule.RuleCode,
                        DateCreated = rule.DateCreated,
                        RuleDescription = rule.Description,
                        RuleId = rule.ID,
                        RuleName = rule.RuleName,
                        RuleParticipants = ruleParties != null ? ruleParties.Select(p => new RuleParticipantViewModel
                        {
                            DateCreated = p.DateCreated,
                            Percentage = p.PercentageShare,
                            IsPresettled = p.IsPresettled,
                            FlatShare = p.FlatShare,
                            ParticipantName = p.ParticipantName,
                            ParticipantId = p.ParticipantId,
                            IsActive = p.IsActive,
                            Id = p.ID
                        }) : null
                    };
                    return View(model);
                }
            }
            catch (Exception ex)
            {
                ViewBag.Error = "Error!! " + ex.Message;
                log.Error("Error retrieving rule participants", ex);
                return View();
            }

            // Reached only when GetRule returned null, so the view gets no model and shows a
            // generic error.
            ViewBag.Error = $"Error!! retrieving rule participants";
            return View();
        }
        #endregion

        /// <summary>
        /// Fills four dropdown sources for the rule forms: settlement times, source accounts,
        /// Bank3D clients and settlement-engine clients. Each option's Value is the id string that
        /// the form posts back.
        /// </summary>
        private void BindAccountViewBag()
        {
            this.ViewBag.SettlementTime = Util.GetSettlementTimes().Select(t => new SelectListItem
            {
                Text = t.SettlementTime,
                Value = t.Id
            });
            // The option text joins account name, number and bank name with " | ", for example
            // "Ops | 0123 | BankA".
            this.ViewBag.Accounts = _accountRequestHandler.GetAccounts().Select(b => new SelectListItem
            {
                Text = b.AccountName + " | " + b.AccountNumber + " | " + b.BankName,
                Value = b.ID.ToString()
            });
            this.ViewBag.Bank3DClients = _bank3DClientRequestHandler.GetClients().Select(b => new SelectListItem
            {
                Text = $"{b.Name} | {b.CorporateId}",
                Value = b.Id.ToString()
            });
            // A client with a null Name gets empty option text instead of a null.
            this.ViewBag.SettlementEngineClients = _settlementClientRequestHandler.GetClients().Select(b => new SelectListItem
            {
                Text = b.Name ?? "",
                Value = b.Id.ToString()
            });
        }

        /// <summary>
        /// Fills the rule and participant dropdowns used by the rule-party forms; rules come from
        /// the parameterless GetRules overload, not the paged one used by Index.
        /// </summary>
        private void BindRuleViewBag()
        {
            this.ViewBag.Rules = this._ruleRequestHandler.GetRules().Select(b => new SelectListItem
            {
                Text = b.RuleName + " | " + b.RuleCode,
                Value = b.ID.ToString()
            });
            this.ViewBag.Participants = this._participantRequestHandler.GetParticipants().Select(b => new SelectListItem
            {
                Text = b.Name + " | " + b.Description,
                Value = b.ID.ToString()
            });
        }

        /// <summary>
        /// Returns the same paged rule data as Index, serialized as JSON, so a client page can
        /// fetch later pages without reloading the view.
        /// </summary>
        public IActionResult GetRulesMoveToNextPage(int page)
        {
            var rule = this._ruleRequestHandler.GetRules(page, dataPickSize);
            return Json(rule);
        }
    }
}
