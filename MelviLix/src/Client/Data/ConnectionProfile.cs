/*
 * Keeps one saved server connection and decides which address to reach it on. A manual profile
 * uses the local and public addresses the user entered. An automatic profile sends its AccessID to
 * a lookup web API, which refreshes the stored addresses before the local one is probed.
 * GetServerAddressAsync is the entry point: it picks a path by Manual and stores the chosen
 * address in CurrentUrl. Profiles persist through ISerializable, and GatewayAddress, PublicKey and
 * RememberMe are read back through the SerCheck helper rather than directly.
 */
using MelviLix.Client.Common;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;

namespace MelviLix.Client.Data
{
    [Serializable]
    public class ConnectionProfile : ISerializable
    {
        /// <summary>
        /// Set to the current time by the convenience constructor and by each Update call.
        /// </summary>
        public DateTime LastTime { get; set; }

        public bool Manual { get; set; }

        /// <summary>
        /// Sent to the lookup API, compared with the ID a server reports in CheckAccessIdAsync, and
        /// shown by GetInfoText for automatic profiles.
        /// </summary>
        public string? AccessID { get; set; }

        public string Name { get; set; }

        public string LocalAddress { get; set; }

        public string PublicAddress { get; set; }

        public string GatewayAddress { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }

        public bool RememberMe { get; set; }

        public string PublicKey { get; set; }

        /// <summary>
        /// Last result of GetServerAddressAsync, which may be null when the lookup API answers with
        /// a failure status, or empty when no address is known.
        /// </summary>
        public string? CurrentUrl { get; set; }


        #region Constructor, GetData, SetData
        public override string ToString()
        {
            return Name;
        }

        public ConnectionProfile()
        {

        }

        /// <summary>
        /// Starts a profile aimed at the loopback address with placeholder credentials, so a new
        /// profile has a usable local target before anything is edited.
        /// </summary>
        public ConnectionProfile(bool manual)
        {
            Manual = manual;
            Name = "Local";
            PublicAddress = "";
            LocalAddress = "http://127.0.0.1/";
            GatewayAddress = "";
            UserName = "User";
            Password = "Pass";
            LastTime = DateTime.Now;
            RememberMe = true;
        }

        /// <summary>
        /// All reads share one try block, so if one key fails, it and every property after it keep
        /// their default values instead of the deserialization failing.
        /// </summary>
        public ConnectionProfile(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                //Get the values from info and assign them to the appropriate properties
                LastTime = (DateTime)info.GetValue("LastTime", typeof(DateTime));
                Manual = (bool)info.GetValue("Manual", typeof(bool));
                AccessID = (string)info.GetValue("AccessID", typeof(string));
                Name = (string)info.GetValue("Name", typeof(string));
                LocalAddress = (string)info.GetValue("LocalAddress", typeof(string));
                // PublicAddress is kept under the key "ServerUrl", and GetObjectData writes the
                // same key, so the two must change together.
                PublicAddress = (string)info.GetValue("ServerUrl", typeof(string));
                GatewayAddress = (string)SerCheck.GetValue(info, "GatewayAddress", typeof(string));
                Password = (string)info.GetValue("Password", typeof(string));
                UserName = (string)info.GetValue("UserName", typeof(string));
                PublicKey = (string)SerCheck.GetValue(info, "PublicKey", typeof(string));
                RememberMe = (bool)SerCheck.GetValue(info, "RememberMe", typeof(bool));
            }
            catch (System.Exception)
            {
                //Something went wrong

            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            //Add values to the info object
            info.AddValue("LastTime", LastTime);
            info.AddValue("Manual", Manual);
            info.AddValue("AccessID", AccessID);
            info.AddValue("Name", Name);
            info.AddValue("LocalAddress", LocalAddress);
            info.AddValue("ServerUrl", PublicAddress);
            info.AddValue("GatewayAddress", GatewayAddress);
            // The password is written only when RememberMe is set, so a reloaded profile without
            // it has an empty Password.
            info.AddValue("Password", RememberMe ? Password : "");
            info.AddValue("UserName", UserName);
            info.AddValue("PublicKey", PublicKey);
            info.AddValue("RememberMe", RememberMe);
        }
        #endregion
        #region Functions

        public string GetInfoText()
        {
            return (Manual ?
                (!string.IsNullOrEmpty(PublicAddress) ? PublicAddress : LocalAddress) :
                AccessID)
                + (!string.IsNullOrEmpty(UserName) ? " (" + UserName + ")" : "");
        }
        /// <summary>
        /// Replaces the server identity and addresses and stamps LastTime, but leaves Manual, the
        /// credentials and RememberMe untouched.
        /// </summary>
        public void Update(string serverName, string accessId, string localAddress, string publicAddress, string gatewayAddress, string publicKey)
        {
            Name = serverName;
            AccessID = accessId;
            LocalAddress = localAddress;
            PublicAddress = publicAddress;
            GatewayAddress = gatewayAddress;
            PublicKey = publicKey;
            LastTime = DateTime.Now;
        }

        public async Task<string> GetServerAddressAsync(CancellationToken ct)
        {
            if (Manual)
            {
                CurrentUrl = GetManualAddress();
            }
            else
            {
                CurrentUrl = await GetAutomaticAddressAsync(ct);
            }
            return CurrentUrl;
        }

        /// <summary>
        /// A failure status returns null at once, without probing anything, while an exception
        /// falls through and picks from the addresses already stored.
        /// </summary>
        private async Task<string> GetAutomaticAddressAsync(CancellationToken ct)
        {
            try
            {
                var http = new HttpClient
                {
                    BaseAddress = new Uri(NORSAVANUrls.APIUrl + "api/bosclient/"),
                    Timeout = TimeSpan.FromSeconds(5.0)
                };
                // The using disposes the HttpClient after one request, and its 5-second timeout
                // bounds how long the lookup can block.
                using (var client = http)
                {
                    using var response = await client.GetAsync("GetServerAddresses?accessId=" + AccessID, ct);
                    //Read result
                    if (!response.IsSuccessStatusCode)
                        return null;
                    var result = (ServerAddresses)NorsavanSerializer.Deserialize(await response.Content.ReadAsStringAsync(), typeof(ServerAddresses), NORSAVANSerializerContextEnum.Default);
                    // A successful lookup overwrites all four address fields, so later Update or
                    // manual edits to them are replaced on the next automatic call.
                    PublicAddress = result.ServerAddress;
                    LocalAddress = result.LocalAddress;
                    GatewayAddress = result.RemoteAccessAddress;
                    PublicKey = result.PublicKey;
                }
            }
            catch (Exception ex)
            {
                //Some error occured, continue with the stored addresses
            }

            // Only the local address is probed over the network; public and gateway addresses are
            // chosen by presence alone.
            bool localValid = false;
            //Check local
            if (!string.IsNullOrEmpty(LocalAddress))
                localValid = await CheckAccessIdAsync(LocalAddress, ct);

            return GetPreferredAutomaticAddress(localValid);
        }

        /// <summary>
        /// The fixed order is a valid local address, then public, then gateway, then "". For
        /// example, with an invalid local address, an empty PublicAddress and GatewayAddress "g",
        /// the result is "g".
        /// </summary>
        internal string GetPreferredAutomaticAddress(bool localAddressValid)
        {
            if (localAddressValid)
                return LocalAddress;
            if (!string.IsNullOrEmpty(PublicAddress))
                return PublicAddress;
            if (!string.IsNullOrEmpty(GatewayAddress))
                return GatewayAddress;
            return "";
        }

        /// <summary>
        /// No network probe is made here; the local address wins only when IsLocalIpAddress finds
        /// it on this machine's subnet, and a null PublicAddress comes back as "".
        /// </summary>
        private string GetManualAddress()
        {
            //Test local address (if available)
            if (IsLocalIpAddress(LocalAddress))
                return LocalAddress;
            //Check public
            if (string.IsNullOrEmpty(PublicAddress))
                return "";
            return PublicAddress;
        }

        /// <summary>
        /// Manual profiles always pass, while automatic ones pass only when the address reports the
        /// same ID as AccessID; any exception counts as a failure.
        /// </summary>
        public async Task<bool> CheckAccessIdAsync(string address, CancellationToken ct)
        {
            //Validate if this computer is available and is this right computer
            try
            {
                //Validate accessid
                if (Manual)
                    return true; //assume it's fine since it's manual, rely on auth and user access
                if (await MelviLix.Client.Common.WebClient.GetAccessIdAsync(address, ct) == AccessID)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Gives false whenever LocalAddress is empty, whatever targetAddress is, and also when the
        /// host is not an IP literal, because IPAddress.Parse throws and the catch returns false.
        /// </summary>
        internal bool IsLocalIpAddress(string targetAddress)
        {
            if (string.IsNullOrEmpty(LocalAddress))
                return false;
            try
            {
                var url = new Uri(targetAddress);
                if (url.IsLoopback)
                    return true;

                // get host IP addresses
                IPAddress targetIP = IPAddress.Parse(url.Host);
                bool isInSameSubnet = false;
                // Checks each address of this machine and returns true on the first one sharing
                // the target's classful prefix.
                foreach (IPAddress hostIP in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    // compare the hosts IP to the target IP taking into
                    // account the address class
                    byte[] hostIPAddr = targetIP.GetAddressBytes();
                    byte[] targetIPAddr = hostIP.GetAddressBytes();

                    var first8bit = hostIPAddr[0];

                    // A first byte of 224 or above matches no branch, so isInSameSubnet stays
                    // false for that address.
                    if (first8bit >= 0 && first8bit <= 127) // Class A from 0 to 127
                    {
                        isInSameSubnet = hostIPAddr[0] == targetIPAddr[0];
                    }
                    if (first8bit >= 128 && first8bit <= 191) // Class B from 128 to 191
                    {
                        isInSameSubnet = hostIPAddr[0] == targetIPAddr[0] && hostIPAddr[1] == targetIPAddr[1];

                    }
                    if (first8bit >= 192 && first8bit <= 223) // Class C from 192 to 223
                    {
                        isInSameSubnet = hostIPAddr[0] == targetIPAddr[0] && hostIPAddr[1] == targetIPAddr[1] && hostIPAddr[2] == targetIPAddr[2];
                    }

                    if (isInSameSubnet)
                        return true;
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion
    }
}
