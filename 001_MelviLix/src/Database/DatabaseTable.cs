using MelviLix.Log.Common;
using MelviLix.Log.Filters;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Database
{
    public abstract class DatabaseTable<T> : IDatabaseTable where T : DbItemBase, IDbItem, new()
    {
        private bool _isDisconnected = false;
        private readonly object _disconnectLock = new();

        public SemaphoreSlim CanAccess = new SemaphoreSlim(1, 1);

        public DatabaseTable()
        {
            Table = GetType().Name;
        }

        [Obsolete("Use EnsureCreatedAsync instead")]
        public void EnsureCreated()
        {
            using (DbContext db = GetDb())
            {
                db.Database.EnsureCreated();
            }
        }

        public async Task EnsureCreatedAsync(CancellationToken cancellationToken)
        {
            await using (DbContext db = GetDb())
            {
                await db.Database.EnsureCreatedAsync(cancellationToken);
            }
        }

        public async Task<List<T>> GetItemsAsync(CancellationToken cancellationToken)
        {
            await CanAccess.WaitAsync(cancellationToken);
            try
            {
                await using (DbContext db = GetDb())
                {
                    return await db.Set<T>().AsNoTracking().ToListAsync(cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        public virtual List<T> GetItemsFiltered(LogFilter filter)
        {
            CanAccess.Wait();
            try
            {
                using (DbContext db = GetDb())
                {
                    filter.Skip = Math.Max(0, db.Set<T>().Count() - (filter.CurrentPage * filter.Limit) - filter.Limit);
                    return db.Set<T>().Skip(filter.Skip).Take(filter.Limit).ToList();
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        public virtual async Task AddItemAsync(T logDataCommon, CancellationToken cancellationToken)
        {
            await CanAccess.WaitAsync(cancellationToken);
            try
            {
                await using (DbContext db = GetDb())
                {
                    db.Set<T>().Add(logDataCommon);
                    await db.SaveChangesAsync(cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }
        public virtual async Task AddItemsAsync(List<T> items, CancellationToken cancellationToken)
        {
            await CanAccess.WaitAsync(cancellationToken);
            try
            {
                await using (DbContext db = GetDb())
                {
                    db.Set<T>().AddRange(items);
                    await db.SaveChangesAsync(cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        public async Task ClearAsync(CancellationToken cancellationToken)
        {
            await CanAccess.WaitAsync(cancellationToken);
            try
            {
                await using (DbContext db = GetDb())
                {
                    await db.Database.ExecuteSqlRawAsync("DELETE FROM \"" + Table?.Replace("\"", "\"\"") + "\"", cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }



        public virtual void DisconnectDatabases()
        {
            lock (_disconnectLock)
            {
                if (!_isDisconnected)
                {
                    // Acquire the lock and hold it until ConnectDatabases is called
                    // This ensures new operations wait until the database is reconnected
                    CanAccess.Wait();
                    _isDisconnected = true;
                }
            }

            // Clear the connection pool so the existing DbContexts are released
            // This disconnects the existing connections
            using (DbContext db = this.GetDb())
            {
                SqliteConnection.ClearPool((SqliteConnection)db.Database.GetDbConnection());
            }
        }

        public async Task DeleteExceedingByTimeAsync(int rowsLimit, CancellationToken cancellationToken)
        {
            await CanAccess.WaitAsync(cancellationToken);
            try
            {
                await using (DbContext db = GetDb())
                {
                    // Count rows only (no data loaded)
                    int count = await db.Set<T>().CountAsync(cancellationToken);

                    if (count > rowsLimit)
                    {
                        int toDelete = count - rowsLimit;

                        await db.Set<T>()
                            .OrderBy(e => ((LogDataCommon)(object)e).Time)
                            .Take(toDelete)
                            .ExecuteDeleteAsync(cancellationToken);
                    }
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        public virtual void ConnectDatabases()
        {
            lock (_disconnectLock)
            {
                if (_isDisconnected)
                {
                    // Release the lock acquired in DisconnectDatabases
                    CanAccess.Release();
                    _isDisconnected = false;
                }
            }
        }

        public abstract DbContext GetDb();

        public string? Table { get; set; }
    }
}
