/*
 * Starts the web service. It reads the session's settings, registers them with the Superplus and
 * Clinplus Firebird databases and the query and provider classes in the dependency container, adds
 * the background jobs, and sets up bearer-token authentication and JSON controllers. The settings
 * are read first because the log level, listening URL, connection strings, token lifetime and data
 * protection name all come from them. Database contexts, queries and providers are scoped, so each
 * request gets its own. The configuration and the raw SQL runners are single instances shared by
 * all requests.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using EF6Model.Clinplus;
using EF6Model.Superplus;
using EntityFramework.Firebird;
using Microsoft.AspNetCore.Authentication.BearerToken;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Renmera.Encryption;
using RenmeraAPI.ActiveProviders;
using RenmeraAPI.Authentication;
using RenmeraAPI.Configuration;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.RawTables;
using RenmeraAPI.WebSocketsClient;

namespace RenmeraAPI
{
    public class Program
    {
        /// <summary>
        /// Starts the service as <c>RenmeraAPI /session=N</c>: the settings come from the session's section of the
        /// Renmera server's INI file, found through the registry (or its stand-in where there is none).
        /// </summary>
        public static void Main(string[] args)
        {
            // The choice is made at run time with OperatingSystem.IsWindows, so one build serves
            // both kinds of platform.
            IRegistryAccess registry = OperatingSystem.IsWindows() ? new RegistryAccess() : new EnvironmentRegistryAccess();
            var ini = new IniFile(registry.GetCRSClientPathFromRegistry() + "\\" + AppConfiguration.IniFileName);
            // Only the first argument that starts with /session is used. With no such argument,
            // "/session=1" is assumed.
            var configuration = new AppConfiguration(registry, ini, args.FirstOrDefault(a => a.StartsWith("/session")) ?? "/session=1");

            var builder = WebApplication.CreateBuilder(args);
            // The configured level's ordinal is cast straight to LogLevel, so the ordinals must
            // line up with LogLevel's values, from 0 for Trace to 6 for None.
            builder.Logging.SetMinimumLevel((LogLevel)configuration.LogLevel.Ordinal);
            builder.WebHost.UseUrls((configuration.UseHttps ? "https" : "http") + "://*:" + configuration.Port);

            var services = builder.Services;
            // The same configuration object is registered as itself and under two interfaces, so
            // all three resolve to one instance.
            services.AddSingleton(configuration);
            services.AddSingleton<IClientConfiguration>(configuration);
            services.AddSingleton<IBlobFileConfiguration>(configuration);
            // Each request scope gets its own context for each of the two databases, created from
            // that database's connection string.
            services.AddScoped(_ => FirebirdContext<SuperplusDB>.Create(configuration.SuperplusConnectionString));
            services.AddScoped(_ => FirebirdContext<ClinplusDB>.Create(configuration.ClinplusConnectionString));
            // The raw SQL runners are built once here from the connection strings and shared
            // across all requests.
            services.AddSingleton<IRawSqlRunner<SuperplusDB>>(new RawSqlRunner<SuperplusDB>(configuration.SuperplusConnectionString));
            services.AddSingleton<IRawSqlRunner<ClinplusDB>>(new RawSqlRunner<ClinplusDB>(configuration.ClinplusConnectionString));

            services.AddScoped<IPatientIDGenerator, PatientIDGenerator>();
            services.AddScoped<IPatientQuery, PatientQuery>();
            services.AddScoped<IDoctorQuery, DoctorQuery>();
            services.AddScoped<IClinicQuery, ClinicQuery>();
            services.AddScoped<IIntramailQuery, IntramailQuery>();
            services.AddScoped<IAppointmentQuery, AppointmentQuery>();
            services.AddScoped<IEncounterQuery, EncounterQuery>();
            services.AddScoped<IResultQuery, ResultQuery>();
            services.AddScoped<IResultDocumentQuery, ResultDocumentQuery>();
            services.AddScoped<IActiveProvidersQuery, ActiveProvidersQuery>();
            services.AddScoped<IAuthQuery, AuthQuery>();

            services.AddScoped<IPassword, Password>();
            services.AddScoped<UserAuthentication>();
            services.AddScoped<IAppointmentProvider, AppointmentProvider>();
            services.AddScoped<IScheduleSlotProvider, ScheduleSlotProvider>();
            services.AddScoped<IPatientEncounterProvider, PatientEncounterProvider>();
            services.AddScoped<IResultSummaryProvider, ResultSummaryProvider>();
            services.AddScoped<IActiveProvidersProvider, ActiveProvidersProvider>();
            services.AddScoped<ClinicDetailsProvider>();
            services.AddScoped<DoctorDashboardProvider>();
            services.AddScoped<TreatingDoctorProvider>();
            services.AddScoped<PatientHistoryProvider>();
            services.AddScoped<RecallProvider>();
            services.AddScoped<PatientSearchProvider>();
            services.AddScoped<IRenmeraPatientFactory, RenmeraPatientFactory>();
            services.AddScoped<RenmeraPatientConverter>();
            services.AddScoped<IRenmeraClientConfigurationProvider, RenmeraClientConfigurationProvider>();
            services.AddScoped<IFileSystem, FileSystem>();
            services.AddScoped<IHL7Factory, HL7Factory>();
            services.AddScoped<IBlobProvider, BlobProvider>();
            services.AddScoped<IResultDataConvertor, ResultDataConverter>();
            services.AddScoped<ResultDetailsProvider>();
            services.AddScoped<IRawGeneralProvider, RawGeneralProvider>();
            services.AddScoped<RawSchemaProvider>();

            // GatewayConnections always runs in the background. The active-provider report job is
            // added only when a report URL is configured.
            services.AddHostedService<GatewayConnections>();
            if (!string.IsNullOrEmpty(configuration.ActiveProvidersReportUrl))
            {
                services.AddHostedService<ActiveProviderReportJob>();
            }

            // The bearer tokens are protected with keys of this session only, so that another session's are refused.
            services.AddDataProtection().SetApplicationName("RenmeraAPI " + configuration.Session);
            // Bearer tokens are the default scheme and expire after TokenTimeout minutes. For
            // example, a value of 30 gives tokens that last 30 minutes.
            services.AddAuthentication(BearerTokenDefaults.AuthenticationScheme)
                .AddBearerToken(options => options.BearerTokenExpiration = TimeSpan.FromMinutes(configuration.TokenTimeout));
            services.AddAuthorization();
            // The global AuthorizeFilter makes every controller action require an authenticated
            // user unless the action is marked to allow anonymous access.
            services.AddControllers(options => options.Filters.Add(new AuthorizeFilter()))
                .AddJsonOptions(options =>
                {
                    // A null naming policy keeps property names exactly as declared in JSON, for
                    // example PatientID rather than patientID.
                    options.JsonSerializerOptions.PropertyNamingPolicy = null;
                    // Object graphs with back-references are written with null at the repeated
                    // reference, so serialising them does not throw.
                    options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
                });

            var app = builder.Build();
            // Authentication must run before authorization, which relies on the user that
            // authentication sets.
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            app.Run();
        }
    }
}
