// STAND-IN for the controller: the "api/..." routes AspHttpClient calls on the configurator's path —
// login/logout, the configuration, and a node's media file. HttpRequest reads "api/a/b-c/5" as
// name "api" with the parameters a, b-c, 5; Route turns that into the method name "ABC" with the
// parameter 5, which ServiceBase then dispatches.
using System.Globalization;
using System.Linq;
using MelviLix.Dtos;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using MelviLix.Services.Http;
using MelviLix.Services.Http.Attributes;

namespace NORSAVANController;

public partial class ApiService : ControllerServiceBase
{
    public ApiService(ControllerHost host) : base(host)
    {
    }

    public override string BasePath => "api";

    /// <summary>
    /// Rewrites an "api" request: the leading non-numeric segments make the method name (each in
    /// Pascal case, dashes dropped), the rest stay parameters.
    /// </summary>
    public static void Route(HttpRequest request)
    {
        List<string> segments = request.Parameters;
        int count = segments.TakeWhile(x => !long.TryParse(x, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)).Count();
        request.Url = "api/" + string.Join("/", segments.Take(count));
        request.Name = string.Concat(segments.Take(count)
            .SelectMany(x => x.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries))
            .Select(x => char.ToUpperInvariant(x[0]) + x.Substring(1)));
        request.Parameters = segments.Skip(count).ToList();
    }

    /// <summary>POST api/account/login (LoginDto): the session cookie, or 401 for unknown credentials.</summary>
    public void AccountLogin(HttpRequest request, Stream stream)
    {
        LoginDto par = ReadBody<LoginDto>(request);
        AnswerLogin(request, stream, par?.UserName, par?.Password, null, null, true);
    }

    [Authorize]
    public void AccountLogout()
    {
        Session session = CurrentSession;
        Host.Sessions.Close(session);
        Controller.LogUserMessage(UserLogSourceType.Logout, session?.UserName ?? string.Empty, "Logout.");
    }

    /// <summary>GET api/configuration: the whole tree as GetConfigData sends it.</summary>
    [Authorize]
    public Stream Configuration()
    {
        lock (Controller.TreeLock)
            return Json(base.Configuration);
    }

    /// <summary>GET api/media/get-file/{id}: the media file of the node with that id.</summary>
    [Authorize]
    public Stream MediaGetFile(string id)
    {
        lock (Controller.TreeLock)
        {
            NodeHost node = FindNode(id);
            Stream data = node?.NodeObject is IMediaFile mediaFile ? mediaFile.GetDataFile() : null;
            if (data == null && node?.MediaFile != null)
                data = new MemoryStream(node.MediaFile);
            return data == null ? null : Bytes(data);
        }
    }

    /// <summary>PUT api/media/set-file/{id}: the body becomes the media file of the node with that id.</summary>
    [Authorize]
    public void MediaSetFile(Stream stream)
    {
        HttpRequest request = HttpServerBase.CurrentContext.Request;
        byte[] content = ReadContent(request) ?? throw new IOException("The media file did not arrive.");
        lock (Controller.TreeLock)
        {
            NodeHost node = FindNode(request.Parameters.FirstOrDefault()) ?? throw new ArgumentException("No node with that id.");
            using (var data = new MemoryStream(content))
                node.SetMediaFile(data);
            Controller.LogConfigMessage(AdminLogSourceType.SetFile, CurrentUser, "Path: " + node.Path + ", media file (" + content.Length + " bytes).");
            Controller.MarkChanged();
        }
    }

    private NodeHost FindNode(string id)
        => long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value)
            ? base.Configuration?.FirstOrDefault(x => x.Id == value)
            : null;
}
