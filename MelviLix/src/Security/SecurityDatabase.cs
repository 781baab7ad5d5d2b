/*
 * Entity Framework context over a SQLite file named Security.db in the server instance's AppDir,
 * exposing brute-force log rows; the path is read each time a context is configured.
 */
using MelviLix.Helpers.Instance;
using MelviLix.Security.Data;
using Microsoft.EntityFrameworkCore;
using System.IO;

namespace MelviLix.Security
{
    public class SecurityDatabase : DbContext
    {
        public SecurityDatabase() : base()
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Data Source={Path.Combine(NORSAVANServerInstance.Server.AppDir, "Security.db")}");
        }

        public DbSet<BruteForceLog> BruteForceLogs { get; set; }
    }
}
