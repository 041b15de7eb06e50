/*
 * Lets only signed-in users reach the Hangfire dashboard, by returning whether the request's user
 * identity is authenticated.
 */
using Hangfire.Dashboard;

namespace SettlementRules.Web.Middleware
{
    public class MyAuthorizationFilter : IDashboardAuthorizationFilter
    {
        public bool Authorize(DashboardContext context)
        {
            var httpContext = context.GetHttpContext();
            return httpContext.User.Identity.IsAuthenticated;
        }
    }
}
