/*
 * Database item identified by a settable 64-bit ID.
 */
namespace MelviLix.Database
{
    public interface IDbItem
    {
        long ID { get; set; }
    }
}
