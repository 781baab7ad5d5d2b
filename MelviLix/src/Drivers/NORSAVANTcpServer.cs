/*
 * Runs a TCP listener that accepts connections on a background loop and hands each accepted stream
 * to overridable receive hooks. StartServer creates a new AbortSource, starts listening, and
 * launches the accept loop as a long-running task. StopServer cancels that source and stops the
 * listener, which also unblocks a pending accept. Each client is processed on the thread pool, and
 * its stream and socket are closed as soon as both hooks return.
 */
using MelviLix.Drivers.Common;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Drivers;

public abstract class NORSAVANTcpServer
{
    private TcpListener mHttpListener;
    private readonly NodeBase mDevice;

    /// <summary>
    /// Gets the send and receive buffer size of accepted connections.
    /// </summary>
    public static int BufferSize => 1024 * 64;

    /// <summary>
    /// Created anew by every StartServer; the accept loop reads it, so it must be set before that
    /// loop runs.
    /// </summary>
    public CancellationTokenSource AbortSource { get; set; }
    public int Port { get; private set; }
    public IPAddress LocalAddress { get; set; } = IPAddress.Any;

    protected NORSAVANTcpServer(NodeBase device, int port = 0)
    {
        mDevice = device;
        Port = port;
    }

    public void StartServer()
    {
        AbortSource = new CancellationTokenSource();

        try
        {
            mHttpListener = new TcpListener(LocalAddress, Port);
            mHttpListener.Start();

            // With port 0 the OS picks a free port; reading it back from the bound endpoint makes
            // Port report the port actually assigned instead of 0.
            Port = ((IPEndPoint) mHttpListener.LocalEndpoint).Port;

            // Failures to bind or start are only logged by the catch below; the server then stays
            // down and the caller gets no exception.
            _ = Task.Factory.StartNew(HttpListener, AbortSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        catch (Exception ex)
        {
            mDevice.WriteDebug(DebugLogSourceType.Exception, ex.ToString());
        }
    }

    public void StopServer()
    {
        AbortSource?.Cancel();
        mHttpListener?.Stop();
    }

    public void HttpListener()
    {
        // Accept errors, including the one raised when StopServer stops the listener, are
        // swallowed and the loop condition decides whether to continue; after a stop the
        // cancellation ends it.
        while (!AbortSource.IsCancellationRequested)
        {
            try
            {
                TcpClient client = mHttpListener.AcceptTcpClient();
                client.SendBufferSize = BufferSize;
                client.ReceiveBufferSize = BufferSize;
                client.NoDelay = true;
                // The remote address is captured on the accept thread, before the client is handed
                // to the thread pool.
                var ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address;

                _ = Task.Run(() =>
                {
                    ProcessHttpClient(client, ip);
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    private void ProcessHttpClient(TcpClient client, IPAddress ip)
    {
        try
        {
            // The stream is disposed and the client closed once both hooks return, so an override
            // must finish all reading and writing before returning instead of leaving background
            // work on the stream.
            using (NetworkStream stream = client.GetStream())
            {
                // Both hooks run one after the other on the same stream; BeginWebReceive gets the
                // caller address, BeginReceive the whole client.
                BeginWebReceive(stream, ip);
                BeginReceive(stream, client);
            }
        }
        catch (Exception)
        {
            // ignored
        }

        client.Close();
    }

    public virtual void BeginWebReceive(NetworkStream stream, IPAddress address)
    {

    }

    public virtual void BeginReceive(NetworkStream stream, TcpClient client)
    {
    }

    public void Send(System.IO.Stream stream, byte[] data)
    {
        try
        {
            stream.Write(data, 0, data.Length);
            // The bytes are logged only after a successful write; a failed write is reported
            // through DebugException and not rethrown.
            mDevice.WriteDebug(DebugLogSourceType.Write, "Send", data, DebugType.Bytes);
        }
        catch (Exception e)
        {
            mDevice.DebugException("Send", e);
        }
    }

    /// <summary>
    /// Checks whether a tcp connection is still open
    /// </summary>
    public static bool IsConnected(TcpClient client)
    {
        try
        {
            // The property pattern is false for a null client, so a null argument returns false
            // without throwing.
            if (client is { Client.Connected: true })
            {
                // Detect half-closed/reset connection without throwing
                // Poll(SelectRead) is true when data available OR connection closed
                // Then Receive(Peek) == 0 implies graceful close
                if (client.Client.Poll(0, SelectMode.SelectRead))
                {
                    byte[] buf = new byte[1];
                    if (client.Client.Receive(buf, SocketFlags.Peek) == 0)
                        return false;
                    
                    // If we get here, there is data we didn't consume (non-blocking check)
                    return true;
                }
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }
}
