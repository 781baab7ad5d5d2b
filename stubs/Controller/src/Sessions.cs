// STAND-IN for the controller: its login sessions. A login checks the user nodes below the tree's
// Users node (node name = login name, settings Password, Enabled, Privileges); a successful login
// gets a random session token that travels as the cookie NORSAVANSession and lets
// [Authorize] web-service methods run (AuthorizeAttribute.Authorizer).
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using MelviLix.Data;
using MelviLix.Node.Common;
using MelviLix.Services.Http;

namespace NORSAVANController;

public class Session
{
    public string Token { get; set; }
    public string UserName { get; set; }
    public UserType Privileges { get; set; }
    public string UserPath { get; set; }
    public string DeviceName { get; set; }
    public DateTime Started { get; set; }
}

public class Sessions
{
    public const string CookieName = "NORSAVANSession";

    private const string UserNodeType = "NORSAVANGeneral.User, NORSAVANGeneral";

    private readonly ConcurrentDictionary<string, Session> _sessions = new();

    /// <summary>
    /// The enabled user <paramref name="userName"/> of <paramref name="configuration"/> whose
    /// password is <paramref name="password"/>; null when there is none.
    /// </summary>
    public static NodeHost FindUser(NodeHost configuration, string userName, string password)
    {
        NodeHost users = configuration?.UsersHost;
        if (users == null || string.IsNullOrEmpty(userName))
            return null;

        NodeHost user = users.GetNodes().FirstOrDefault(x => x.NodeObjectType == UserNodeType && x.Name == userName);
        if (user == null || !(user.GetSetting("Enabled") is true))
            return null;

        string stored = user.GetSetting("Password") as string ?? string.Empty;
        return stored == (password ?? string.Empty) ? user : null;
    }

    public Session Open(NodeHost user, string deviceName)
    {
        var bytes = new byte[24];
        using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(bytes);

        var session = new Session
        {
            Token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_'),
            UserName = user.Name,
            UserPath = user.Path,
            Privileges = user.GetSetting("Privileges") is UserType privileges ? privileges : UserType.Guest,
            DeviceName = deviceName,
            Started = DateTime.Now
        };
        _sessions[session.Token] = session;
        return session;
    }

    public static string SetCookieValue(Session session) => CookieName + "=" + session.Token + "; Path=/";

    /// <summary>
    /// The session the connection's cookie names; null when it names none (or one that ended).
    /// </summary>
    public Session Find(HttpContext context)
    {
        string cookie = context?.Cookie;
        if (string.IsNullOrEmpty(cookie))
            return null;

        foreach (string part in cookie.Split(';'))
        {
            string item = part.Trim();
            if (item.StartsWith(CookieName + "=", StringComparison.Ordinal)
                && _sessions.TryGetValue(item.Substring(CookieName.Length + 1), out Session session))
                return session;
        }

        return null;
    }

    public void Close(Session session)
    {
        if (session != null)
            _sessions.TryRemove(session.Token, out _);
    }

    /// <summary>Ends every session of the user <paramref name="userName"/>.</summary>
    public void CloseUser(string userName)
    {
        foreach (Session session in _sessions.Values.Where(x => x.UserName == userName).ToList())
            Close(session);
    }

    public void Clear() => _sessions.Clear();
}
