/*
 * Serializable holder for a server address, a local address with its LocalValid flag, a public key
 * and a remote access address.
 */
#region
#endregion

namespace MelviLix.Data
{
    [Serializable]
    public class ServerAddresses
    {
        public string? ServerAddress;
        public string? LocalAddress;
        public bool LocalValid;
        public string? PublicKey;
        public string? RemoteAccessAddress;
    }
}
