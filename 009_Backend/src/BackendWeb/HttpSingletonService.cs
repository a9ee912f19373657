/*
 * Registered as a singleton. The driver choice itself is 012's DesktopNCPFactory (one factory,
 * emulated Quadro by default, a new driver on every SetNCP); this service lends it the Id and
 * Lifetime that the back end reports.
 */
using BusinessLogicLayer.Encoders;
using Shared.Enums;

namespace BackendWeb;

public class HttpSingletonService : IHttpSingletonService
{
    private readonly IDesktopNCPFactory ncpFactory = new DesktopNCPFactory();

    public Guid Id { get; } = Guid.NewGuid();

    public ServiceLifetime Lifetime => ServiceLifetime.Singleton;

    public INCP NCP => ncpFactory.GetNCPInstance();

    public NCPTYPE GetNCPTYPE() => ncpFactory.GetNCPTYPE();

    public void SetNCP(NCPTYPE ncpType) => ncpFactory.SetNCP(ncpType);
}
