/*
 * Camera that starts streaming into a caller-supplied Stream.
 */
namespace MelviLix.Interfaces
{
    public interface ICameraDevice
    {
        void StartStream(System.IO.Stream workSocket);
    }
}
