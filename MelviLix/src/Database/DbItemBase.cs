/*
 * Abstract base that gives each stored item the long ID key that DatabaseTable uses to delete
 * rows.
 */
using System;

namespace MelviLix.Database
{
    [Serializable]
    public abstract class DbItemBase : IDbItem
    {
        protected DbItemBase()
        {
        }

        public long ID { get; set; }
    }
}
