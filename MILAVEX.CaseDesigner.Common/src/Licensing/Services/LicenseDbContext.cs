/*
 * Supplies the configured database connection for LicenseDataService's raw SQL.
 */
using Microsoft.EntityFrameworkCore;

namespace MILAVEX.CaseDesigner.Common.Licensing.Services;

public class LicenseDbContext(DbContextOptions<LicenseDbContext> options) : DbContext(options)
{
}
