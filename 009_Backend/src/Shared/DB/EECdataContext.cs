/*
 * The back end's SQLite database (connection string EEC_DB): one table, EncoderProducts, read by the
 * encoder-info, constants and assistant routes.
 */
using Microsoft.EntityFrameworkCore;

namespace Shared.DB;

public class EECdataContext : DbContext
{
    public EECdataContext(DbContextOptions<EECdataContext> options) : base(options)
    {
    }

    public DbSet<EncoderProduct> EncoderProducts => Set<EncoderProduct>();
}
