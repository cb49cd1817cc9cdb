// Stand-in for the IoT host (GWDataCenter.Database): its database, SQLite through EF Core.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace GWDataCenter.Database
{
    /// <summary>
    /// A row of the host's external-process table.
    /// </summary>
    public class GWExProcTableRow
    {
        public string Proc_parm { get; set; }
    }

    public class GWDbProvider
    {
        /// <summary>
        /// Names the SQLite file; unset, GWDataCenter.db in the working folder.
        /// </summary>
        public const string DbFileSetting = "GWDATACENTER_DB";

        /// <summary>
        /// Taken around every use of a shared context.
        /// </summary>
        public static readonly object lockstate = new object();

        /// <summary>
        /// A provider with TContext registered on the host's SQLite file.
        /// </summary>
        public ServiceProvider Initialize<TContext>() where TContext : DbContext
        {
            string file = Environment.GetEnvironmentVariable(DbFileSetting);
            if (string.IsNullOrWhiteSpace(file)) file = "GWDataCenter.db";
            return new ServiceCollection()
                .AddDbContext<TContext>(options => options.UseSqlite($"Data Source={file}"))
                .BuildServiceProvider();
        }
    }
}
