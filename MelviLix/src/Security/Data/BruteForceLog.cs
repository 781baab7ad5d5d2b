using System;
using System.ComponentModel.DataAnnotations.Schema;
using MelviLix.Database;

namespace MelviLix.Security.Data
{
    // One row per remote address: the time of its last failed attempt.
    // The table carries the name of its DatabaseTable class (BruteForce), which ClearAsync deletes from.
    [Serializable]
    [Table("BruteForce")]
    public class BruteForceLog : DbItemBase
    {
        public BruteForceLog()
        {
        }

        public BruteForceLog(string address, DateTime dateTime)
        {
            this.Address = address;
            this.DateTime = dateTime;
        }

        public string Address { get; set; }
        public DateTime DateTime { get; set; }
    }
}
