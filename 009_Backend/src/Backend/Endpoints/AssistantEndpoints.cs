/*
 * Answers product questions over GET assistant/ask/{clientId}. Each request loads every encoder
 * product from the database and hands them to the shared ProductAssistantService, together with
 * the question, the connected-device text and the online flag. The result is returned as JSON. The
 * assistant service is resolved once at mapping time and captured, while the database context and
 * site-search client are injected per request.
 */
using BackendWeb;
using Microsoft.EntityFrameworkCore;
using NLog;
using Shared.DB;

namespace Backend.Endpoints;

public static class AssistantEndpoints
{
    public static RouteGroupBuilder MapAssistantEndpoints(this WebApplication app)
    {
        // The scope lives only while mapping runs; the singletons taken from it stay valid after
        // it is disposed.
        using var scope = app.Services.CreateScope();
        var serviceProvider = scope.ServiceProvider;

        var httpSingletonService = serviceProvider.GetRequiredService<IHttpSingletonService>();

        var productAssistantService = serviceProvider.GetRequiredService<ProductAssistantService>();

        var serviceLifetimeReporter = serviceProvider.GetRequiredService<ServiceLifetimeReporter>();
        serviceLifetimeReporter.ReportServiceLifetimeDetails("AssistantEndpoints ID:  ");


        var logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug("MapAssistantEndpoints " + httpSingletonService.Id);

        var group = app.MapGroup("assistant");

        // The optional query values q, connected and online become an empty string, an empty
        // string and false when absent.
        group.MapGet("/ask/{clientId}", async (
            string clientId,
            string? q,
            string? connected,
            bool? online,
            EECdataContext dbContext,
            DallerelSiteSearch siteSearch,
            CancellationToken cancellationToken) =>
        {
            try
            {
                // The products are read-only here, so tracking is skipped, and ordering by Id
                // hands them to the assistant in a stable order.
                var allProducts = await dbContext.EncoderProducts
                    .AsNoTracking()
                    .OrderBy(p => p.Id)
                    .ToListAsync(cancellationToken);

                var answer = await productAssistantService.AnswerAsync(
                    clientId,
                    q ?? string.Empty, connected ?? string.Empty, allProducts, siteSearch, online ?? false, cancellationToken);

                logger.Debug($"{clientId}: " + $"Assistant question \"{q}\" answered with {answer.Products.Length} product(s) and {answer.SitePages.Length} site page(s).");

                return Results.Ok(answer);
            }
            catch (Exception ex)
            {
                // Any failure, including a cancelled request, is caught here and returned as a
                // generic problem response. Details go only to the log.
                logger.Error(ex, $"{clientId}: " + "Assistant question failed.");
                return Results.Problem("Assistant question failed.");
            }
        });

        return group;
    }
}
