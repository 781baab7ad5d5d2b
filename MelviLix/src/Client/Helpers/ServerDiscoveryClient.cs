/*
 * Finds servers on the local network over UDP. FindService binds a listening socket, starts an
 * asynchronous receive and then broadcasts a 12-byte request from every local address. Each reply
 * must start with the response identifier. The rest of the reply is deserialized into a
 * tab-separated string, and its first two fields, together with the sender's IP, are raised
 * through ServerFound. The receive is re-armed after each datagram.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using MelviLix.Helpers;

namespace MelviLix.Client.Helpers
{
    public class ServerDiscoveryClient
    {
        /// <summary>
        /// Shared by every receive, so each callback reads or copies it before re-arming, since the
        /// next receive writes into it.
        /// </summary>
        byte[] mResponseBuffer = new byte[1024];
        /// <summary>
        /// Only the first four bytes get the request identifier; the other eight stay zero.
        /// </summary>
        byte[] mRequestBuffer = new byte[12];

        public Socket ResponseSocket { get; set; }
        public int CurrentServiceID { get; set; }

        public delegate void ServerFoundDelegate(string username, string location, string ip);
        public event ServerFoundDelegate ServerFound;

        public ServerDiscoveryClient()
        {
        }

        public void FindService()
        {
            ResponseSocket =
                new Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Dgram, ProtocolType.Udp);
            // Replies arrive on this port, while requests are sent to port 11314.
            EndPoint endpoint = new IPEndPoint(IPAddress.Any, 11315);
            ResponseSocket.Bind(endpoint);

            // Listening starts before the broadcast so that quick replies are not missed.
            ListenForResponses();

            ServerDiscoveryCommon.WriteIntToByteArray(mRequestBuffer, 0, ServerDiscoveryCommon.REQUESTIDENTIFIER);

            //Broadcast on all network cards available
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Each unicast address gets its own socket bound to it, so the broadcast goes out
                // from that address; IPv6 addresses cannot bind to this IPv4 socket, and their
                // exception is caught.
                foreach (var ipInfo in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    try
                    {
                        using var broadcastSocket =
                            new Socket(
                                AddressFamily.InterNetwork,
                                SocketType.Dgram, ProtocolType.Udp);

                        EndPoint ep =
                            new IPEndPoint(IPAddress.Broadcast,
                                11314);

                        // Sending to the broadcast address requires this option.
                        broadcastSocket.SetSocketOption(SocketOptionLevel.Socket,
                            SocketOptionName.Broadcast, 1);


                        EndPoint ip =
                            new IPEndPoint(ipInfo.Address, 0);

                        broadcastSocket.Bind(ip);

                        // Send request message
                        broadcastSocket.SendTo(mRequestBuffer, mRequestBuffer.Length,
                            SocketFlags.None, ep);

                        broadcastSocket.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }



        }

        public void ListenForResponses()
        {
            EndPoint ep = new IPEndPoint(0, 0);

            ResponseSocket.BeginReceiveFrom(
                        mResponseBuffer, 0, mResponseBuffer.Length,
                        SocketFlags.None, ref ep,
                        OnReceiveResponse, this);
        }

        void OnReceiveResponse(IAsyncResult result)
        {
            var state = (ServerDiscoveryClient)result.AsyncState;

            EndPoint endpoint = new IPEndPoint(0, 0);

            var cSocket = state.ResponseSocket;
            if (cSocket != null)
            {
                // Exceptions are swallowed, including the one raised when Close disposes the
                // socket during a pending receive; an exception thrown before a re-arm ends
                // listening.
                try
                {
                    // Complete reading from socket 
                    cSocket.EndReceiveFrom(result, ref endpoint);

                    byte[] actualData = state.mResponseBuffer;
                    var newData = new byte[4];

                    var returnData = new byte[1024];

                    for (var i = 0; i < newData.Length; i++)
                    {
                        newData[i] = actualData[i];
                    }

                    var verify = ServerDiscoveryCommon.ReadIntFromByteArray(newData, 0);

                    // A datagram without the response identifier is dropped and listening
                    // continues.
                    if (verify != ServerDiscoveryCommon.RESPONSEIDENTIFIER)
                    {
                        state.ListenForResponses();
                        return;
                    }

                    // Copies the 1020 payload bytes after the header; the last four bytes of
                    // returnData stay zero.
                    for (var i = 0; i < actualData.Length - 4; i++)
                    {
                        returnData[i] = actualData[4 + i];
                    }

                    // Re-armed only after the copy, because the next receive overwrites
                    // mResponseBuffer; re-arming here, before the handler runs, lets replies keep
                    // arriving.
                    state.ListenForResponses();


                    if (ServerFound != null)
                    {
                        var resp = (string)ServerDiscoveryCommon.ByteArrayToObject(returnData);
                        // A reply with fewer than two tab-separated fields throws here and ends in
                        // the catch.
                        var split = resp.Split(['\t']);
                        var username = split[0];
                        var location = split[1];
                        ServerFound(username, location, ((IPEndPoint)endpoint).Address.ToString());
                    }
                }
                catch (Exception)
                {
                }


            }
        }

        /// <summary>
        /// Setting the property to null makes a callback still in flight skip all of its work.
        /// </summary>
        public void Close()
        {
            if (ResponseSocket != null)
            {
                ResponseSocket.Close();
                ResponseSocket = null;
            }
        }


    }
}
