using System.IO;
using MelviLix.Database;
using MelviLix.Helpers.Instance;
using MelviLix.Log.Data;
using Microsoft.EntityFrameworkCore;

namespace MelviLix.Log
{
    /// <summary>
    /// The controller's log tables; each table is named after its table class (Admin, Debug, Devices).
    /// </summary>
    public class LogDatabase : DbContext
    {
        private readonly bool mIsSdCardHardware;

        public LogDatabase(bool isSdCardHardware) : base()
        {
            mIsSdCardHardware = isSdCardHardware;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Data Source={Path.Combine(NORSAVANServerInstance.Server.AppDir, "Log.db")}")
                .AddInterceptors(new SqlitePragmaInterceptor(mIsSdCardHardware));
        }

        public DbSet<AdminLog> Admin { get; set; }
        public DbSet<DebugLog> Debug { get; set; }
        public DbSet<DevicesLog> Devices { get; set; }
    }
}
