/*
 * Lets a service report its instance Id and its dependency-injection lifetime.
 */
namespace BackendWeb;

public interface IReportServiceLifetime
{
    Guid Id { get; }

    ServiceLifetime Lifetime { get; }
}
