/*
 * Accepts TCP connections on a plain port and a TLS port, each in its own long-running accept
 * loop, and serves every connection on a thread-pool task. BeginRec reads requests in a keep-alive
 * loop, records client data in the thread-static CurrentContext and passes each request to the
 * subclass's BeginWebReceive. StartServer must run before StopServer or Restart, because
 * AbortSource is only created in Start.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Services.Http
{
    public abstract class HttpServerBase
    {
        X509Certificate2 mServerCertificate;
        TcpListener mHttpListener;
        TcpListener mHttpsListener;

        /// <summary>
        /// Each thread has its own copy; BeginRec sets it on the connection's thread, so code
        /// running synchronously under BeginWebReceive sees that connection's context. It is not
        /// cleared afterwards.
        /// </summary>
        [ThreadStatic]
        public static HttpContext CurrentContext;

        /// <summary>
        /// Number of connections currently inside BeginRec, changed only through Interlocked.
        /// </summary>
        public static int ThreadCount;
        public bool HttpRunning { get; set; }
        public bool HttpsRunning { get; set; }
        
        public CancellationTokenSource AbortSource { get; set; }
        /// <summary>
        /// Called once per parsed request on the connection's thread with the plain or TLS stream;
        /// setting CurrentContext.KeepAlive to false ends the connection after it returns.
        /// </summary>
        public abstract void BeginWebReceive(HttpRequest request, Stream stream);
        int mPortHttp;
        int mPortHttps;

        public void StartServer(int portHttp, int portHttps, X509Certificate2 certificate)
        {
            mServerCertificate = certificate;
            mPortHttp = portHttp;
            mPortHttps = portHttps;
            Start();
        }
        /// <summary>
        /// Cancels before stopping, so when the stopped listeners make AcceptTcpClient throw, both
        /// loops see the cancelled token and exit without restarting.
        /// </summary>
        public void StopServer()
        {
            AbortSource.Cancel();
            mHttpListener?.Stop();
            mHttpsListener?.Stop();
        }
        private void Start()
        {
            AbortSource = new CancellationTokenSource();

            // Each port has its own try, so a port that cannot be opened is logged and the other
            // still starts; its running flag is set only on success.
            try
            {
                mHttpListener = new TcpListener(IPAddress.Any, mPortHttp);
                mHttpListener.Start();
                Task.Factory.StartNew(HttpListener, AbortSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                HttpRunning = true;
            }
            catch (Exception)
            {
                Console.WriteLine("Error listening on port: " + mPortHttp);
            }

            try
            {
                mHttpsListener = new TcpListener(IPAddress.Any, mPortHttps);
                mHttpsListener.Start();
                Task.Factory.StartNew(HttpsListener, AbortSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                HttpsRunning = true;
            }
            catch (Exception)
            {
                Console.WriteLine("Error listening on port: " + mPortHttps);
            }
        }
        /// <summary>
        /// Trace: the HTTP loop fails unexpectedly and calls Restart; StopServer cancels the old
        /// source and stops both listeners, so the HTTPS loop throws, finds its old token cancelled
        /// and exits; Start then opens both ports with a new source and new loops.
        /// </summary>
        public void Restart()
        {
            if (AbortSource.IsCancellationRequested)
                return;
            StopServer();
            Start();
        }
        public void HttpListener()
        {
            // Captured once, so this loop stays tied to the source it started with even after
            // Restart replaces AbortSource.
            var token = AbortSource.Token;
            try
            {
                while (token.IsCancellationRequested == false)
                {
                    var client = mHttpListener.AcceptTcpClient();
                    try
                    {
                        client.SendBufferSize = HttpCommandBase.BufferSize;
                        client.ReceiveBufferSize = HttpCommandBase.BufferSize;
                        client.NoDelay = true;
                        IPAddress ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address;

                        Task.Run(() =>
                        {
                            ProcessHttpClient(client, ip);
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception HttpListener Process " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception HttpListener AcceptTcpClient " + ex.Message);
                if (!token.IsCancellationRequested)
                    Restart();
            }

        }
        private void ProcessHttpClient(TcpClient client, IPAddress ip)
        {
            try
            {
                using (Stream stream = client.GetStream())
                {
                    BeginRec(stream, ip);
                }
            }
            catch (Exception)
            {

            }
            client.Close();
        }

        public void HttpsListener()
        {
            var token = AbortSource.Token;
            try
            {
                while (token.IsCancellationRequested == false)
                {
                    var client = mHttpsListener.AcceptTcpClient();
                    try
                    {
                        client.SendBufferSize = HttpCommandBase.BufferSize;
                        client.ReceiveBufferSize = HttpCommandBase.BufferSize;
                        client.NoDelay = true;
                        IPAddress ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address;

                        Task.Run(() =>
                        {
                            ProcessHttpsClient(client, ip);
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception HttpListener " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception HttpListener AcceptTcpClient " + ex.Message);
                if (!token.IsCancellationRequested)
                    Restart();
            }

        }
        private void ProcessHttpsClient(TcpClient client, IPAddress ip)
        {
            try
            {
                // Disposing the SslStream also disposes the inner stream, since
                // leaveInnerStreamOpen is false; the handshake uses the configured certificate and
                // asks for no client certificate, and a failed handshake is swallowed before the
                // client is closed.
                using (Stream stream = client.GetStream())
                using (SslStream sslStream = new SslStream(stream, false))
                {
                    sslStream.AuthenticateAsServer(mServerCertificate);
                    BeginRec(sslStream, ip);
                }
            }
            catch (Exception)
            {

            }
            client.Close();
        }

        public void BeginRec(Stream stream, IPAddress address)
        {
            // Index is the active count after this increment, not a unique id: with two
            // connections open a new one gets 3, and after one closes the next also gets 3.
            int index = Interlocked.Increment(ref ThreadCount);
            CurrentContext = new HttpContext { IP = address, Index = index, KeepAlive = true };
            try
            {
                while (CurrentContext.KeepAlive)
                {
                    HttpRequest request = new HttpRequest();
                    request.FromStream(stream, CurrentContext);

                    // A request with no headers ends the connection loop.
                    if (request.Headers.Count == 0)
                        break;
                    // Values carry over between requests on one connection, so a request without
                    // one of these headers keeps the earlier value.
                    if (request.Headers.ContainsKey("user-agent"))
                        CurrentContext.UserAgent = request.Headers["user-agent"];
                    if (request.Headers.ContainsKey("cookie"))
                        CurrentContext.Cookie = request.Headers["cookie"];
                    if (request.Headers.ContainsKey("authorization"))
                        CurrentContext.Authorization = request.Headers["authorization"];
                    // Replaces the socket address; an unparsable value throws, which ends the
                    // connection through the catch below.
                    if (request.Headers.ContainsKey("x-real-ip"))
                        CurrentContext.IP = IPAddress.Parse(request.Headers["x-real-ip"]);

                    // Only a value equal to keep-alive in any letter case keeps the connection
                    // open, e.g. Keep-Alive does and close does not; a missing header closes it
                    // after this request.
                    if (request.Headers.ContainsKey("connection"))
                        CurrentContext.KeepAlive = request.Headers["connection"].ToLower() == "keep-alive";
                    else
                        CurrentContext.KeepAlive = false;

                    CurrentContext.Request = request;

                    BeginWebReceive(request, stream);
                }
            }
            catch (Exception ex)
            {

            }
            CurrentContext?.Tag?.Complete?.Set();

            // Reached even after an exception, which keeps ThreadCount balanced.
            Interlocked.Decrement(ref ThreadCount);
        }
    }
}
