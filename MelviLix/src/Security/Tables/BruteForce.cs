/*
 * Stores brute-force attempts as one row per address, opening a new security context for each
 * call.
 */
using MelviLix.Database;
using MelviLix.Security.Data;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace MelviLix.Security.Tables
{
    public class BruteForce : DatabaseTable<BruteForceLog>
    {
        public override DbContext GetDb()
        {
            return new SecurityDatabase();
        }

        public void WriteAttemptToDb(BruteForceLog bruteForce)
        {
            using (var db = (SecurityDatabase)GetDb())
            {
                // For an address already stored, only its DateTime is overwritten and saved, and
                // the new log's other fields are not copied; an address not yet stored is inserted
                // through AddItem.
                BruteForceLog dbBruteForceLog = db.BruteForceLogs.FirstOrDefault(x => x.Address == bruteForce.Address);
                if (dbBruteForceLog != null)
                {
                    dbBruteForceLog.DateTime = bruteForce.DateTime;
                    db.SaveChanges();
                }
                else
                {
                    AddItem(bruteForce);
                }
            }
        }
    }
}
