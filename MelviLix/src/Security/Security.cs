/*
 * Wraps one brute-force table, created in the constructor, and forwards table creation, attempt
 * writes and pool clearing to it unchanged.
 */
using MelviLix.Security.Data;
using MelviLix.Security.Tables;

namespace MelviLix.Security
{
    public class Security
    {
        public BruteForce? BruteForce { get; set; }

        public Security()
        {
            BruteForce = new BruteForce();
        }

        public void EnsureCreated()
        {
            BruteForce!.EnsureCreated();
        }

        public void WriteAttemptToDb(BruteForceLog bruteForce)
        {
            BruteForce!.WriteAttemptToDb(bruteForce);
        }

        public void ClearAllConnectionPools()
        {
            BruteForce!.ClearConnectionPool();
        }
    }
}
