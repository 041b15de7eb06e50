/*
 * Shows the payment settlement report to authenticated users. Index takes filter values bound from
 * the request, forces the page size to 20, asks IReportHandler for the report and fills ViewBag
 * with a client dropdown list. Any exception shows a generic error and is logged with FileLogger.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using SettlementRules.Core.Logger;
using SettlementRules.Core.Logger.Contracts;
using SettlementRules.Web.Controllers.Handlers.Contracts;
using System;
using System.Linq;

namespace SettlementRules.Web.Controllers
{
    [Authorize]
    public class ReportController : Controller
    {
        private readonly IReportHandler _reportHandler;
        private static ILogger log;
        private static readonly int dataPickSize = 20;
        private readonly IClientRequestHandler _settlementClientRequestHandler;

        public ReportController(IHostingEnvironment host, IReportHandler reportHandler, IClientRequestHandler settlementClientRequestHandler)
        {
            log = new FileLogger(host);
            _reportHandler = reportHandler;
            _settlementClientRequestHandler = settlementClientRequestHandler;
        }

        public IActionResult Index(Core.HelperModels.SettlementTransactionReportVM reportVM)
        {
            try
            {
                // Overwrites any PageSize the request supplied, so every report page holds 20
                // rows.
                reportVM.PageSize = dataPickSize;
                var report = _reportHandler.GetPaymentSettlementReport(reportVM);

                // The dropdown is filled only after the report succeeds, so it stays empty on the
                // error path.
                BindViewBag();              

                return View(report);
            }
            catch (Exception ex)
            {
                ViewBag.Error = "Error!! Please contact the admin.";
                log.Error("Error creating client", ex);
                return View();
            }
        }

        private void BindViewBag()
        {
            // GetClients runs here, but Select is deferred, so the items are built when the view
            // enumerates them; null names become empty text, and the Id becomes the option value.
            ViewBag.SettlementEngineClients = _settlementClientRequestHandler.GetClients().Select(b => new Microsoft.AspNetCore.Mvc.Rendering.SelectListItem { Text = b.Name ?? "", Value = b.Id.ToString() });        
        }
    }
}
