/*
 * The process-wide encoder driver choice: which NCP type is selected, and the driver (INCP) last
 * created for it. Each SetNCP creates a new driver, which ncp/setncp then registers for one client.
 */
using BusinessLogicLayer.Encoders;
using Shared.Enums;

namespace BackendWeb;

public interface IHttpSingletonService : IReportServiceLifetime
{
    /// <summary>The driver created by the last SetNCP, or one of the default type on first use.</summary>
    INCP NCP { get; }

    NCPTYPE GetNCPTYPE();

    void SetNCP(NCPTYPE ncpType);
}
