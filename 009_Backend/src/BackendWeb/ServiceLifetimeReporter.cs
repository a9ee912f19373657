/*
 * Writes the given lifetime details to the console, then the Id of the injected singleton service
 * on the same line.
 */
namespace BackendWeb;

internal sealed class ServiceLifetimeReporter
{
    private IHttpSingletonService _singletonService;

    public ServiceLifetimeReporter(IHttpSingletonService singletonService) =>
        _singletonService = singletonService;

    public void ReportServiceLifetimeDetails(string lifetimeDetails)
    {
        Console.Write(lifetimeDetails);
        LogService(_singletonService);
    }

    /// <summary>
    /// This call compiles only because IHttpSingletonService implements IReportServiceLifetime.
    /// </summary>
    private static void LogService<T>(T service) where T : IReportServiceLifetime =>
        Console.WriteLine($" {service.Id}");
}
