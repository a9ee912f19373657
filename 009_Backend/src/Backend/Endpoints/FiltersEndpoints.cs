/*
 * Maps the filters route group with one read-only route that returns the built-in and additional
 * signal filters from FiltersService.
 */
using BackendWeb;

using MinimalApis.Extensions.Results;

namespace Backend.Endpoints;

public static class FiltersEndpoints
{
    public static RouteGroupBuilder MapFiltersEndpoints(this WebApplication app)
    {
        using var scope = app.Services.CreateScope();
        var services = scope.ServiceProvider;
        var http = services.GetRequiredService<IHttpSingletonService>();
        var filtersService = services.GetRequiredService<FiltersService>();
        var reporter = services.GetRequiredService<ServiceLifetimeReporter>();
        reporter.ReportServiceLifetimeDetails($"FiltersEndpoints ID:  ");

        var logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug($"MapFiltersEndpoints {http.Id}");

        var apiGroup = app.MapGroup("filters");

        apiGroup.MapGet("/getall", () =>
        {
            try
            {
                // Any exception while getting the filters or building the log line becomes a
                // generic 500 problem; the log keeps the details, and on success it records the
                // count of each list and the file path.
                var filters = filtersService.GetFilters();
                logger.Debug($"Filters: {filters.BuiltIn.Length} built-in, " +
                    $"{filters.Additional.Length} from {filtersService.GetFilePath()}");
                return Results.Ok(filters);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Get filters failed.");
                return Results.Problem("Get filters failed.");
            }
        });

        return apiGroup;
    }
}
