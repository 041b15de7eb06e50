/*
 * Groups the web app's scoped dependency registrations into one extension method per area:
 * accounts, banks, clients, participants, reports, rules and settlement logs. Each method adds
 * interface-to-class mappings to the given collection and returns that same collection, so calls
 * can be chained in any order during startup. Scoped lifetime means the container builds one
 * instance of each mapped class per scope, which in ASP.NET Core is one per HTTP request, and
 * shares it among everything resolved in that scope.
 */
using Microsoft.Extensions.DependencyInjection;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.CoreServices;
using SettlementRules.Core.Models;
using SettlementRules.Core.Services;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement;
using SettlementRules.Core.SessionManagement.Contracts;
using SettlementRules.Web.Controllers.Handlers;
using SettlementRules.Web.Controllers.Handlers.Contracts;

namespace SettlementRules.Web.DependencyInjection
{
    public static class AccountServiceCollectionExtensions
    {
        /// <summary>
        /// Registering a service type again, for example by calling this method twice, adds a
        /// second descriptor: a single resolution then returns the last class registered, while
        /// resolving an enumerable yields both.
        /// </summary>
        public static IServiceCollection AddAccountServices(this IServiceCollection services)
        {
            services.AddScoped<IAccountRequestHandler, AccountRequestHandler>();
            // The generic contract is closed over one model type, so a consumer must ask for
            // exactly IAccountManager<AccountDetails>; a request with another type argument finds
            // no registration.
            services.AddScoped<IAccountManager<AccountDetails>, AccountManager>();
            services.AddScoped<ICoreAccount, CoreAccount>();

            return services;
        }
    }

    public static class BankServiceCollectionExtensions
    {
        public static IServiceCollection AddBankServices(this IServiceCollection services)
        {
            services.AddScoped<IBankManager, BankManager>();
            services.AddScoped<ITransactionManager, TransactionManager>();

            return services;
        }
    }

    public static class ClientServiceCollectionExtensions
    {
        public static IServiceCollection AddClientServices(this IServiceCollection services)
        {
            services.AddScoped<IClientRequestHandler, ClientRequestHandler>();
            services.AddScoped<ICoreClient, CoreClient>();
            services.AddScoped<IClientManager<Client>, ClientManager>();
            // The Bank3D client types get their own handler, core and manager contracts,
            // registered alongside the plain client ones rather than replacing them.
            services.AddScoped<IBank3DClientRequestHandler, Bank3DClientRequestHandler>();
            services.AddScoped<ICoreBank3DClient, CoreBank3DClient>();
            services.AddScoped<IBank3DClientManager<Bank3DClient>, Bank3DClientManager>();

            return services;
        }
    }

    public static class ParticipantServiceCollectionExtensions
    {
        public static IServiceCollection AddParticipantServices(this IServiceCollection services)
        {
            services.AddScoped<IParticipantRequestHandler, ParticipantRequestHandler>();
            services.AddScoped<IParticipantManager<Participants>, ParticipantManager>();
            services.AddScoped<ICoreParticipant, CoreParticipant>();

            return services;
        }
    }

    public static class ReportServiceCollectionExtensions
    {
        public static IServiceCollection AddReportServices(this IServiceCollection services)
        {
            // Only the report handler is registered here; whatever it depends on must already be
            // registered by one of the other methods before it is resolved.
            services.AddScoped<IReportHandler, ReportHandler>();

            return services;
        }
    }

    public static class RuleServiceCollectionExtensions
    {
        public static IServiceCollection AddRuleServices(this IServiceCollection services)
        {
            services.AddScoped<IRuleDetailManager<RuleDetails>, RuleDetailManager>();
            services.AddScoped<IRulePartyManager<RuleParties>, RulePartyManager>();
            services.AddScoped<IRuleRequestHandler, RuleRequestHandler>();
            services.AddScoped<ICoreRuleDetail, CoreRuleDetail>();
            services.AddScoped<ICoreRuleParty, CoreRuleParty>();
            services.AddScoped<ICoreRule, CoreRule>();

            return services;
        }
    }

    public static class SettlementLogServiceCollectionExtensions
    {
        public static IServiceCollection AddSettlementLogServices(this IServiceCollection services)
        {
            services.AddScoped<ISettlementLogManager<SettlementLog>, SettlementLogManager>();
            services.AddScoped<ISettlementTransactionLogManager<SettlementTransactionLog>, SettlementTransactionLogManager>();
            services.AddScoped<ICoreSettlementTransactionLog, CoreSettlementTransactionLog>();

            return services;
        }
    }
}
