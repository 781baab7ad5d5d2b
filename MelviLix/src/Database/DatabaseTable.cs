/*
 * Base class for tables, each reached through a fresh DbContext that GetDb returns on every call.
 * Each read, write and trim method opens one context, runs one query or save, and disposes it. A
 * single-slot SemaphoreSlim, CanAccess, serializes these methods across threads and async callers.
 * DisconnectDatabases takes that slot and keeps it until ConnectDatabases returns it, so those
 * methods wait in the meantime. The trimming methods first count rows, then delete the oldest ones
 * by their Time column, using ID-only stubs.
 */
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
        /// <summary>
        /// Records that the disconnect holds the semaphore slot, so repeated disconnects take it
        /// only once. Releasing beyond the maximum of one would throw SemaphoreFullException.
        /// </summary>
        private bool _isDisconnected = false;
        private readonly object _disconnectLock = new();

        public SemaphoreSlim CanAccess = new SemaphoreSlim(1, 1);

        public DatabaseTable()
        {
            // Defaults to the concrete subclass's name, which ClearAsync uses as the table name.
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

        /// <summary>
        /// Does not wait on CanAccess, so it runs even while the table is disconnected.
        /// </summary>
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
                    // Reads without change tracking, since the context is disposed straight after
                    // the read anyway.
                    return await db.Set<T>().AsNoTracking().ToListAsync(cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        /// <summary>
        /// Counts the window from the end, and writes the computed Skip back into the caller's
        /// filter. With 100 rows, Offset 10 and Limit 20, Skip is 70, which returns rows 70 to 89.
        /// With 25 rows, the result max(0, -5) gives Skip 0. No OrderBy is applied, so positions
        /// follow the provider's default order.
        /// </summary>
        public virtual List<T> GetItemsFiltered(LogFilter filter)
        {
            CanAccess.Wait();
            try
            {
                using (DbContext db = GetDb())
                {
                    filter.Skip = Math.Max(0, db.Set<T>().Count() - filter.Offset - filter.Limit);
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
        public virtual void AddItem(T item)
        {
            CanAccess.Wait();
            try
            {
                using (DbContext db = GetDb())
                {
                    db.Set<T>().Add(item);
                    db.SaveChanges();
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        public virtual void AddItems(List<T> items)
        {
            CanAccess.Wait();
            try
            {
                using (DbContext db = GetDb())
                {
                    db.Set<T>().AddRange(items);
                    db.SaveChanges();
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
                    // Quotes the table name as an SQL identifier and doubles any embedded quotes,
                    // so a"b becomes "a""b". The delete goes straight to the database and bypasses
                    // change tracking.
                    await db.Database.ExecuteSqlRawAsync("DELETE FROM \"" + Table?.Replace("\"", "\"\"") + "\"", cancellationToken);
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }



        /// <summary>
        /// Wait sits inside the lock, so if an operation is running it blocks until that operation
        /// releases the slot. A concurrent ConnectDatabases waits on the lock in the meantime. The
        /// connection close below runs even when the table was already disconnected.
        /// </summary>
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
                db.Database.CloseConnection();
            }
        }

        /// <summary>
        /// Keeps only the newest rowsLimit rows. For example, 1200 rows with a limit of 1000
        /// removes the 200 with the earliest Time, and a limit of zero removes every row.
        /// </summary>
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

                        // The ordering reads a DateTime property named Time by name, so every T
                        // must map such a property for the query to translate.
                        List<long> ids = await db.Set<T>()
                            .OrderBy(e => EF.Property<DateTime>(e, nameof(LogDataCommon.Time)))
                            .Take(toDelete)
                            .Select(e => e.ID).ToListAsync(cancellationToken);
                        // Stubs that carry only an ID are attached as deleted, so SaveChanges
                        // issues the deletes by key without loading the rows.
                        db.Set<T>().RemoveRange(ids.Select(id => new T { ID = id }));
                        await db.SaveChangesAsync(cancellationToken);
                    }
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        /// <summary>
        /// Synchronous counterpart of DeleteExceedingByTimeAsync, with the same count-then-delete
        /// steps under the same semaphore.
        /// </summary>
        public void DeleteExceedingByTime(int rowsLimit)
        {
            CanAccess.Wait();
            try
            {
                using (DbContext db = GetDb())
                {
                    int count = db.Set<T>().Count();

                    if (count > rowsLimit)
                    {
                        List<long> ids = db.Set<T>()
                            .OrderBy(e => EF.Property<DateTime>(e, nameof(LogDataCommon.Time)))
                            .Take(count - rowsLimit)
                            .Select(e => e.ID).ToList();
                        db.Set<T>().RemoveRange(ids.Select(id => new T { ID = id }));
                        db.SaveChanges();
                    }
                }
            }
            finally
            {
                CanAccess.Release();
            }
        }

        // Microsoft.Data.Sqlite 3.1 keeps no connection pool: a connection releases the database file
        // when it closes, so closing the connection is what clearing the pool comes to.
        public void ClearConnectionPool()
        {
            using (DbContext db = GetDb())
            {
                db.Database.CloseConnection();
            }
        }

        /// <summary>
        /// Releases the slot only after a matching disconnect, so calling this without one does
        /// nothing.
        /// </summary>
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

        /// <summary>
        /// Callers dispose the returned context after each operation, so every call must hand out a
        /// new instance.
        /// </summary>
        public abstract DbContext GetDb();

        public string? Table { get; set; }
    }
}
