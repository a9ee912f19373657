/*
 * Configures and starts the web host. NLog is set up as the only logging provider. The device,
 * assistant, filter and calibration services are registered as singletons, alongside a typed HTTP
 * client for site search and the SQLite database context. Once built, the app gets a middleware
 * that logs error statuses, maps every endpoint group, initializes the database and blocks in Run
 * until shutdown. Startup failures are logged and rethrown, and NLog is shut down on every exit
 * path.
 */
using BackendWeb;
using Backend.Endpoints;
using NLog;
using NLog.Web;
using Shared.DB;

public class Program
{
    public static void Main(string[] args)
    {
        // The logger is built from appsettings before the host exists, so a failure while
        // configuring the builder can still be logged.
        var logger = NLog.LogManager.Setup().LoadConfigurationFromAppSettings().GetCurrentClassLogger();
        logger.Debug("================================================================================");
        logger.Debug("Starting New_EEC BackendWeb");
        try
        {
            var builder = WebApplication.CreateBuilder(args);


            // Removing the default providers leaves NLog, attached by UseNLog, as the only log
            // destination.
            builder.Logging.ClearProviders();
            builder.Host.UseNLog();
                builder.Services.AddSingleton<Microsoft.Extensions.Logging.ILoggerProvider, NLog.Extensions.Logging.NLogLoggerProvider>();
                // There is one connection manager for the whole process, so every request and
                // every endpoint group sees the same device connections.
                builder.Services.AddSingleton<IEncoderConnectionManager, EncoderConnectionManager>();
                builder.Services.AddSingleton<IHttpSingletonService, HttpSingletonService>();
                builder.Services.AddTransient<ServiceLifetimeReporter>();

                builder.Services.AddSingleton<FiltersService>();
                builder.Services.AddSingleton<ProductAssistantService>();

                builder.Services.AddHttpClient<DallerelSiteSearch>(client =>
                {
                    client.BaseAddress = new Uri(builder.Configuration["SiteSearch:BaseAddress"] ?? "https://encoder-vendor.example/");
                    // The ten-second timeout bounds how long one site-search call can hold up an
                    // assistant answer.
                    client.Timeout = TimeSpan.FromSeconds(10);
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("DallerelEncoderStudio/1.0");
                });

                builder.Services.AddSingleton<ManualCalibrationService>();

                var connectionString = builder.Configuration.GetConnectionString("EEC_DB");
                // AddSqlite registers the context as scoped, so each request that injects it gets
                // its own instance.
                builder.Services.AddSqlite<EECdataContext>(connectionString);

                var app = builder.Build();

                // Log non-success responses (status code 400 and above).
                app.Use(async (context, next) =>
                {
                    // The status is read only after the rest of the pipeline has run. If something
                    // downstream throws, the await rethrows, so that exception skips this check.
                    await next();
                    if (context.Response.StatusCode >= 400)
                    {
                        logger.Warn($"HTTP {context.Response.StatusCode} for {context.Request.Method} {context.Request.Path} (endpoint: {context.GetEndpoint()?.DisplayName ?? "none"})");
                    }
                });
                // Each Map method resolves its services from a short-lived scope at this point and
                // captures them in its handlers, so registrations must precede Build.
                app.MapNCPEndpoints();
                app.MapGeneralEndpoints();
                app.MapEncoderInfoEndpoints();
                app.MapPositionEndpoints();
                app.MapStatusInfoEndpoints();
                app.MapAutoCalibrationEndpoints();
                app.MapConstantsEndpoints();
                app.MapEvaluationOptionsEndpoints();
                app.MapFiltersEndpoints();
                app.MapOperationalModeEndpoints();
                app.MapAssistantEndpoints();
                app.MapManualCalibrationEndpoints();
                app.MapPotentiometerEndpoints();

                // This runs after mapping but before Run starts listening, so it completes before
                // any request is served.
                app.InitDb();

                app.Run();
        }
        catch (Exception exception)
        {
            logger.Error(exception, "Stopped program because of exception");
            // Rethrowing makes the process end with the error; the finally block still flushes
            // NLog first.
            throw;
        }
        finally
        {
            NLog.LogManager.Shutdown();
        }
    }

    internal static void ServiceLifetimeExample(IServiceProvider hostProvider, string lifetime)
    {
        // Both resolves below come from this one scope, yet each returns a new reporter because
        // the type is registered as transient.
        using var scope = hostProvider.CreateScope();
        var provider  = scope.ServiceProvider;
        var logger = provider.GetRequiredService<ServiceLifetimeReporter>();
        logger.ReportServiceLifetimeDetails($"{lifetime}: Call 1 to provider.GetRequiredService<ServiceLifetimeReporter>()");
        Console.WriteLine("...");
        logger = provider.GetRequiredService<ServiceLifetimeReporter>();
        logger.ReportServiceLifetimeDetails($"{lifetime}: Call 2 to provider.GetRequiredService<ServiceLifetimeReporter>()");
        Console.WriteLine();
    }



}
