// STAND-IN for the controller: what its two web services share — the answers in the JSON form the
// client reads (NorsavanSerializer), the login check against the tree's users, and the caller of
// the current request.
using System.Globalization;
using System.Text;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using MelviLix.Services.Http;
using MelviLix.Services.Result;

namespace NORSAVANController;

public abstract class ControllerServiceBase : ServiceBase
{
    protected ControllerServiceBase(ControllerHost host)
    {
        Host = host;
    }

    protected ControllerHost Host { get; }

    protected ControllerServer Controller => Host.Server;

    protected NodeHost Configuration => Controller.Configuration;

    /// <summary>The session of the current request; null without a valid session cookie.</summary>
    protected Session CurrentSession => Host.Sessions.Find(HttpServerBase.CurrentContext);

    protected string CurrentUser => CurrentSession?.UserName ?? string.Empty;

    /// <summary>An answer holding <paramref name="value"/> as NorsavanSerializer JSON (Default context).</summary>
    protected Stream Json(object value)
    {
        SetContentType("application/json");
        return new MemoryStream(Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(value)));
    }

    protected Stream Bytes(Stream data)
    {
        SetContentType("application/octet-stream");
        return data;
    }

    /// <summary>
    /// Checks the credentials of a login; on success opens a session, answers 200 with the
    /// LoginResult and the session cookie, else answers 401 Unauthorized. A configurator login
    /// (<paramref name="administratorOnly"/>) needs a user with Administrator privileges.
    /// </summary>
    protected void AnswerLogin(HttpRequest request, Stream stream, string userName, string password, string deviceName, string language, bool administratorOnly)
    {
        NodeHost user;
        lock (Controller.TreeLock)
        {
            user = Sessions.FindUser(Configuration, userName, password);
            if (user != null && administratorOnly && !(user.GetSetting("Privileges") is UserType.Administrator))
                user = null;
        }

        if (user == null)
        {
            if (administratorOnly)
                Controller.LogConfigMessage(AdminLogSourceType.LoginError, userName ?? string.Empty, "Login refused from " + HttpServerBase.CurrentContext?.IP + ".");
            else
                Controller.LogUserMessage(UserLogSourceType.LoginError, userName ?? string.Empty, "Login refused from " + HttpServerBase.CurrentContext?.IP + ".");
            request.SendUnauthorized(stream);
            return;
        }

        Session session = Host.Sessions.Open(user, deviceName);
        if (administratorOnly)
            Controller.LogConfigMessage(AdminLogSourceType.Login, session.UserName, "Configurator login from " + (deviceName ?? HttpServerBase.CurrentContext?.IP?.ToString()) + ".");
        else
            Controller.LogUserMessage(UserLogSourceType.Login, session.UserName, "Login from " + (deviceName ?? HttpServerBase.CurrentContext?.IP?.ToString()) + ".");

        DateTime now = DateTime.Now;
        var result = new LoginResult
        {
            SessionID = session.Token,
            ServerUTCOffset = (int)TimeZoneInfo.Local.GetUtcOffset(now).TotalMinutes,
            Status = "OK",
            UserPath = session.UserPath,
            ServerVersion = Controller.Version,
            StartTime = Controller.LastStartTime.GetJSTicks(),
            Culture = GetCulture(language),
            Privileges = session.Privileges,
            ServerTime = now.GetJSTicks(),
            DeviceName = deviceName,
            UnacknowledgedAlerts = new List<Event>()
        };

        HttpServerBase.CurrentContext.SetCookie = Sessions.SetCookieValue(session);
        request.SendResponse(stream, Json(result));
    }

    private static CultureInfo GetCulture(string name)
    {
        try
        {
            return string.IsNullOrEmpty(name) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(name);
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    /// <summary>The body of the current request read as <typeparamref name="T"/> (JSSer, as ServiceBase reads bodies).</summary>
    protected static T ReadBody<T>(HttpRequest request) where T : class
    {
        byte[] content = ReadContent(request);
        return content == null || content.Length == 0 ? null : JSSer.Deserialize(Encoding.UTF8.GetString(content), typeof(T)) as T;
    }

    /// <summary>
    /// The body of the current request: HttpRequest.ReadContent reads a Content-Length body;
    /// HttpClient sends JsonContent and unsized streams (AspHttpClient) chunked instead.
    /// </summary>
    protected static byte[] ReadContent(HttpRequest request)
    {
        if (!(request.Headers.TryGetValue("transfer-encoding", out string encoding) && encoding.Trim().Equals("chunked", StringComparison.OrdinalIgnoreCase)))
            return request.ReadContent();

        var reader = new ChunkReader(request);
        using var body = new MemoryStream();
        while (true)
        {
            string sizeLine = reader.ReadLine();
            if (sizeLine == null)
                return null;
            int size = Convert.ToInt32(sizeLine.Split(';')[0].Trim(), 16);
            if (size == 0)
                break;
            if (!reader.CopyTo(body, size) || reader.ReadLine() == null)
                return null;
        }

        // Trailer lines end at an empty line.
        string trailer;
        do
            trailer = reader.ReadLine();
        while (!string.IsNullOrEmpty(trailer));
        return body.ToArray();
    }

    /// <summary>Reads a chunked body: first the bytes that arrived with the header, then the connection.</summary>
    private sealed class ChunkReader
    {
        private readonly HttpRequest _request;
        private int _offset;

        public ChunkReader(HttpRequest request) => _request = request;

        private int ReadByte()
        {
            if (_offset < _request.DataReceived)
                return _request.Buffer[_offset++];
            return _request.Stream.ReadByte();
        }

        /// <summary>One line without its CRLF; null when the connection ended.</summary>
        public string ReadLine()
        {
            var line = new StringBuilder();
            int b;
            while ((b = ReadByte()) >= 0)
            {
                if (b == '\n')
                    return line.ToString().TrimEnd('\r');
                line.Append((char)b);
            }

            return null;
        }

        public bool CopyTo(Stream target, int count)
        {
            var block = new byte[Math.Min(count, 81920)];
            while (count > 0)
            {
                int fromBuffer = Math.Min(count, _request.DataReceived - _offset);
                if (fromBuffer > 0)
                {
                    target.Write(_request.Buffer, _offset, fromBuffer);
                    _offset += fromBuffer;
                    count -= fromBuffer;
                    continue;
                }

                int read = _request.Stream.Read(block, 0, Math.Min(count, block.Length));
                if (read <= 0)
                    return false;
                target.Write(block, 0, read);
                count -= read;
            }

            return true;
        }
    }
}
