/*
 * Starts the web host. It binds settings sections to singletons, sets up Identity with cookies for
 * the portal and JWT bearer for the API, stores Hangfire jobs in PostgreSQL, registers the
 * application services, and builds the NHibernate session factory that the repositories draw on.
 * After the build it creates the Identity tables, runs the settlement schema script, schedules the
 * two payment verification jobs and maps the request pipeline. The session factory has to be
 * registered before the first request, because TransactionManager looks it up by the same
 * FactoryKey.
 */
using Hangfire;
using Hangfire.PostgreSql;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Driver;
using Npgsql;
using SettlementRules.Core.Configuration;
using SettlementRules.Core.CoreServices;
using SettlementRules.Core.CoreServices.Contracts;
using SettlementRules.Core.Models;
using SettlementRules.Web.DependencyInjection;
using SettlementRules.Web.Middleware;
using Sylebex.Tools.NHibernate;
using System;
using System.IO;
using System.Text;

// The entities keep UTC times in timestamp columns, which the legacy behaviour writes as they are.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;
var connectionString = configuration.GetConnectionString("DefaultConnection");
// The SessionFactorySettings section must exist, since its FactoryKey is used both here and by
// every session lookup.
var sessionFactorySettings = configuration.GetSection("SessionFactorySettings").Get<SessionFactorySettings>();

var services = builder.Services;
services.AddSingleton<ISessionFactorySettings>(sessionFactorySettings);
services.AddSingleton<IAPISettings>(configuration.GetSection("APISettings").Get<APISettings>());
services.AddSingleton<IComputeRuleSettings>(configuration.GetSection("ComputeRuleSettings").Get<ComputeRuleSettings>());
var jwtSettings = configuration.GetSection("JwtSettings").Get<JwtSettings>();
services.AddSingleton<IJwtSettings>(jwtSettings);

// Identity reaches the same database through Entity Framework, beside NHibernate and Hangfire.
services.AddDbContext<IdentityDbContext<UserDetails>>(options => options.UseNpgsql(connectionString));
services.AddDefaultIdentity<UserDetails>(options => options.SignIn.RequireConfirmedAccount = false)
    .AddEntityFrameworkStores<IdentityDbContext<UserDetails>>();
// The merchant API takes the JWTs it issues; the portal keeps Identity's cookie.
services.AddAuthentication().AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
{
    ValidateIssuer = false,
    ValidateAudience = false,
    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtSettings.Key))
});
// The models name their JSON with Newtonsoft.Json's attributes.
services.AddControllersWithViews().AddNewtonsoftJson();
services.AddRazorPages();
services.AddHttpClient();
// Hangfire keeps its jobs in the same PostgreSQL database, and the server started next runs them
// inside this process.
services.AddHangfire(config => config.UsePostgreSqlStorage(options => options.UseNpgsqlConnection(connectionString)));
services.AddHangfireServer();

services.AddAccountServices()
    .AddBankServices()
    .AddClientServices()
    .AddParticipantServices()
    .AddReportServices()
    .AddRuleServices()
    .AddSettlementLogServices();
// Scoped, so each request and each Hangfire job run gets its own instance.
services.AddScoped<ICoreBank3DPaymentService, CoreBank3DPaymentService>();

var nhibernateConfiguration = new Configuration();
nhibernateConfiguration.DataBaseIntegration(db =>
{
    db.ConnectionString = connectionString;
    db.Dialect<PostgreSQL83Dialect>();
    db.Driver<NpgsqlDriver>();
});
// The mappings are loaded from the assembly that holds RuleDetails.
nhibernateConfiguration.AddAssembly(typeof(RuleDetails).Assembly);
// Registered before the host is built and before any request, so the first session lookup finds
// the factory.
NHibernateSessionManager.AddSessionFactory(sessionFactorySettings.FactoryKey, nhibernateConfiguration.BuildSessionFactory());

var app = builder.Build();

// An empty database gets the Identity tables, then the settlement tables and banks.
using (var scope = app.Services.CreateScope())
{
    // EnsureCreated adds the Identity tables only when the database has no tables yet.
    scope.ServiceProvider.GetRequiredService<IdentityDbContext<UserDetails>>().Database.EnsureCreated();
}
using (var connection = new NpgsqlConnection(connectionString))
{
    connection.Open();
    // The whole schema.sql from the output folder runs as one command on every start, so it has to
    // be safe to run again.
    using var command = new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")), connection);
    command.ExecuteNonQuery();
}

var recurringJobs = app.Services.GetRequiredService<IRecurringJobManager>();
// Both jobs share the PaymentVerificationCron setting. They are keyed by name, so a restart
// updates them instead of adding copies.
recurringJobs.AddOrUpdate<ICoreBank3DPaymentService>("verify-payment-status", service => service.VerifyPaymentStatus(), configuration["PaymentVerificationCron"]);
recurringJobs.AddOrUpdate<ICoreBank3DPaymentService>("verify-old-records-payment-status", service => service.VerifyOldRecordsPaymentStatus(), configuration["PaymentVerificationCron"]);

app.UseStaticFiles();
app.UseRouting();
// Routing comes first, then authentication before authorization, so the [Authorize] attributes on
// endpoints see the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
// Whether a caller may open the dashboard is decided by MyAuthorizationFilter.
app.UseHangfireDashboard("/hangfire", new DashboardOptions { Authorization = new[] { new MyAuthorizationFilter() } });
// A request that names no controller goes to SettlementRule's Index.
app.MapControllerRoute("default", "{controller=SettlementRule}/{action=Index}/{id?}");
app.MapRazorPages();
app.Run();
