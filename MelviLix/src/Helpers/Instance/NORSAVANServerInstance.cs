using MelviLix.Interfaces;

namespace MelviLix.Helpers.Instance
{
    /// <summary>
    /// The server running in this process; null in the configurator and the client, which run no server.
    /// The server program sets it when it starts.
    /// </summary>
    public static class NORSAVANServerInstance
    {
        public static IServer Server { get; set; }
    }
}
