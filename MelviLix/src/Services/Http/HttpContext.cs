using System.Net;
using System.Threading;

namespace MelviLix.Services.Http
{
    /// <summary>
    /// State of one client connection of <see cref="HttpServerBase"/> (one per connection thread,
    /// see HttpServerBase.CurrentContext): who is calling, the last request and what the next
    /// response must carry.
    /// </summary>
    public class HttpContext
    {
        /// <summary>Client address (the proxy's x-real-ip when present).</summary>
        public IPAddress IP { get; set; }

        /// <summary>Number of the connection thread that serves this client.</summary>
        public int Index { get; set; }

        /// <summary>False once the connection is to be closed after the current response.</summary>
        public bool KeepAlive { get; set; }

        public string UserAgent { get; set; }

        public string Cookie { get; set; }

        public string Authorization { get; set; }

        /// <summary>Request being served.</summary>
        public HttpRequest Request { get; set; }

        /// <summary>Content-Type of the next response with content.</summary>
        public string ContentType { get; set; }

        /// <summary>Set-Cookie value of the next response; cleared once sent.</summary>
        public string SetCookie { get; set; }

        /// <summary>Work that outlives a request on this connection; released when the connection ends.</summary>
        public HttpContextTag Tag { get; set; }
    }

    /// <summary>
    /// Attached to a connection by a service that keeps working with it (for instance a stream
    /// pushed to the client) and waits on <see cref="Complete"/>, which the server sets when the
    /// connection ends.
    /// </summary>
    public class HttpContextTag
    {
        public ManualResetEvent Complete { get; set; } = new ManualResetEvent(false);
    }
}
