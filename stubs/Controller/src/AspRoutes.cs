// STAND-IN for the controller: the ASP.NET API routes AspHttpClient calls beyond the configurator's
// start — login while the configuration is loading (503), backup/archive/export/restore as server
// operations (one at a time, polled, the produced file fetched once), chunked uploads, import of an
// exported node, an export file kept, data-file upload, the address blocklist, the messaging switch,
// the update routes and the KNX address matching (each object proposed as a control of its own).
// Everything works on the stand-in's own tree and state; these requests are answered here before
// ApiService's own dispatch (ControllerHost.BeginWebReceive).
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

using BrideRia.Data;
using MelviLix.Common;
using MelviLix.Dtos;
using MelviLix.Helpers.Serialization;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using MelviLix.Services.Http;

namespace NORSAVANController;

public partial class ApiService
{
    /// <summary>A server-side operation (backup, export, restore) as the operations routes report it.</summary>
    public sealed class Operation
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string State { get; set; } = "Running";
        public int Percent { get; set; }
        public string Error { get; set; }
        public byte[] File { get; set; }
        public CancellationTokenSource Cancel { get; } = new();
    }

    private readonly ConcurrentDictionary<Guid, Operation> _operations = new();
    private readonly object _operationSlot = new();
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<int, byte[]>> _uploads = new();
    private readonly List<BlocklistDto> _blocklist = new();
    private long _blocklistLastId;
    private long _blocklistSeenId;
    private bool _messagingEnabled = true;

    /// <summary>The operations of this controller (tests look at their states).</summary>
    public IReadOnlyDictionary<Guid, Operation> Operations => _operations;

    /// <summary>Versions this controller ran before (newest last): the revert target is the last one.</summary>
    public List<string> PreviousVersions { get; } = new();

    /// <summary>Builds the cloud offers for this controller (GET api/updates/get-pull-request-builds).</summary>
    public List<UpdateData> PullRequestBuilds { get; } = new();

    /// <summary>
    /// Answers the AspHttpClient routes of this file; false for any other request (left to the
    /// other services). Runs before ApiService.Route, on the request as HttpRequest parsed it.
    /// </summary>
    public bool AnswerAsp(HttpRequest request, Stream stream)
    {
        string[] path = request.Parameters.Select(x => x.ToLowerInvariant()).ToArray();
        string route = string.Join("/", path);
        string method = request.Type?.ToUpperInvariant();
        var query = System.Web.HttpUtility.ParseQueryString(QueryOf(request));

        if (route == "account/login" && Controller.ConfigurationLoading)
        {
            Answer(stream, 503, "Service Unavailable", Encoding.UTF8.GetBytes("{\"error\":\"The controller is loading its configuration.\"}"));
            return true;
        }

        bool known = route.StartsWith("import-export/", StringComparison.Ordinal) || route.StartsWith("upload/", StringComparison.Ordinal)
            || route.StartsWith("blocklist", StringComparison.Ordinal) || route == "server/toggle-messaging"
            || route.StartsWith("updates/", StringComparison.Ordinal) || route.StartsWith("urls/", StringComparison.Ordinal) || route == "ai/match-knx-devices";
        if (!known)
            return false;
        // The installer addresses are asked before any login (the versions differ, so no login is possible).
        if (Host.Sessions.Find(HttpServerBase.CurrentContext) == null && !route.StartsWith("urls/", StringComparison.Ordinal))
        {
            request.SendUnauthorized(stream);
            return true;
        }

        try
        {
            AnswerRoute(request, stream, method, path, route, query);
        }
        catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidOperationException)
        {
            Answer(stream, 400, "Bad Request", Encoding.UTF8.GetBytes(ex.Message), "text/plain");
        }
        catch (Exception ex) when (!(ex is IOException))
        {
            Answer(stream, 500, "Internal Server Error", Encoding.UTF8.GetBytes(ex.GetType().Name + ": " + ex.Message), "text/plain");
        }

        return true;
    }

    private void AnswerRoute(HttpRequest request, Stream stream, string method, string[] path, string route, System.Collections.Specialized.NameValueCollection query)
    {
        switch (method + " " + route)
        {
            case "POST import-export/backup/start":
            case "POST import-export/archive/start":
                StartOperation(stream, op => RunBackup(op, query["type"], query["comment"], query["version"]));
                return;
            case "GET import-export/backup-progress":
                Operation running = _operations.Values.FirstOrDefault(x => x.State == "Running");
                if (running == null)
                    request.SendNotFound(stream);
                else
                    AnswerJson(stream, running.Percent);
                return;
            case "POST import-export/export/start":
                long hostId = long.Parse(query["hostId"], CultureInfo.InvariantCulture);
                bool includeValues = !bool.TryParse(query["includeValues"], out bool values) || values;
                StartOperation(stream, op => RunExport(op, hostId, query["comment"], includeValues));
                return;
            case "POST import-export/restore/start":
                UploadInfo restore = ReadBody<UploadInfo>(request) ?? throw new ArgumentException("No upload named.");
                bool createBackup = bool.TryParse(query["createBackup"], out bool backup) && backup;
                StartOperation(stream, op => RunRestore(op, restore, createBackup));
                return;
            case "POST import-export/import-upload":
                Import(ReadBody<UploadInfo>(request) ?? throw new ArgumentException("No upload named."));
                request.SendOK(stream);
                return;
            case "POST import-export/upload-upload":
                KeepExport(ReadBody<UploadInfo>(request) ?? throw new ArgumentException("No upload named."));
                request.SendOK(stream);
                return;
            case "POST upload/chunk":
                ReceiveChunk(request);
                request.SendOK(stream);
                return;
            case "POST upload/upload-datafile":
                UploadDataFile(ReadBody<UploadInfo>(request) ?? throw new ArgumentException("No upload named."));
                request.SendOK(stream);
                return;
            case "GET blocklist":
                lock (_blocklist)
                    AnswerJson(stream, _blocklist.ToList());
                return;
            case "GET blocklist/unseen":
                lock (_blocklist)
                    AnswerJson(stream, _blocklist.Where(x => x.Id > _blocklistSeenId).ToList());
                return;
            case "POST blocklist/seen":
                long seen = NorsavanSerializer.Deserialize<long>(Encoding.UTF8.GetString(ReadContent(request) ?? Array.Empty<byte>()));
                lock (_blocklist)
                    _blocklistSeenId = Math.Max(_blocklistSeenId, seen);
                request.SendOK(stream);
                return;
            case "POST blocklist":
                IPAddress address = NorsavanSerializer.Deserialize<IPAddress>(Encoding.UTF8.GetString(ReadContent(request) ?? Array.Empty<byte>()))
                    ?? throw new ArgumentException("No address.");
                Block(address);
                request.SendOK(stream);
                return;
            case "DELETE blocklist":
                var ids = (query.GetValues("ids") ?? Array.Empty<string>()).Select(x => long.Parse(x, CultureInfo.InvariantCulture)).ToList();
                lock (_blocklist)
                    _blocklist.RemoveAll(x => ids.Contains(x.Id));
                request.SendOK(stream);
                return;
            case "POST server/toggle-messaging":
                _messagingEnabled = !_messagingEnabled;
                Controller.LogConfigMessage(AdminLogSourceType.SetValue, CurrentUser, "Messaging " + (_messagingEnabled ? "enabled." : "disabled."));
                AnswerJson(stream, _messagingEnabled);
                return;
            case "GET updates/get-pull-request-builds":
                AnswerJson(stream, PullRequestBuilds);
                return;
            case "GET updates/revert-version":
                if (PreviousVersions.Count == 0)
                    request.SendNotFound(stream);
                else
                    AnswerJson(stream, PreviousVersions[PreviousVersions.Count - 1]);
                return;
            case "POST updates/revert":
                string version = query["version"];
                if (PreviousVersions.Count == 0 || version != PreviousVersions[PreviousVersions.Count - 1])
                {
                    request.SendNotFound(stream);
                    return;
                }

                PreviousVersions.RemoveAt(PreviousVersions.Count - 1);
                Controller.LogSystemUpdateMessage("Reverted to " + version + ".");
                request.SendOK(stream);
                return;
            case "GET urls/get-config-installer-url":
            case "GET urls/get-client-installer-url":
                string installer = ConfigService.FindInstaller(Controller, path[1].Contains("config") ? "NORSAVANConfig" : "NORSAVANClient");
                if (installer == null)
                    request.SendNotFound(stream);
                else
                    AnswerJson(stream, Host.Url + "Install/" + Uri.EscapeDataString(installer));
                return;
            case "POST ai/match-knx-devices":
                KnxImportMappingRequest knx = NorsavanSerializer.Deserialize<KnxImportMappingRequest>(Encoding.UTF8.GetString(ReadContent(request) ?? Array.Empty<byte>()))
                    ?? throw new ArgumentException("No objects to match.");
                AnswerJson(stream, new KnxImportMappingResponse
                {
                    RequestId = Guid.NewGuid().ToString("N"),
                    Controls = (knx.Objects ?? new List<KnxImportDto>()).Select(x => new KnxImportSuggestionDto { Address = x.Address }).ToList(),
                    Statuses = new List<KnxImportSuggestionDto>()
                });
                return;
        }

        // import-export/operations/{id}[/file]
        if (path.Length >= 3 && path[0] == "import-export" && path[1] == "operations" && Guid.TryParse(path[2], out Guid id)
            && _operations.TryGetValue(id, out Operation operation))
        {
            if (method == "GET" && path.Length == 3)
            {
                AnswerJson(stream, new { operation.State, operation.Percent, operation.Error });
                return;
            }

            if (method == "GET" && path.Length == 4 && path[3] == "file" && operation.State == "Succeeded" && operation.File != null)
            {
                _operations.TryRemove(id, out _);
                Answer(stream, 200, "OK", operation.File, "application/octet-stream");
                return;
            }

            if (method == "DELETE" && path.Length == 3)
            {
                operation.Cancel.Cancel();
                _operations.TryRemove(id, out _);
                request.SendOK(stream);
                return;
            }
        }

        request.SendNotFound(stream);
    }

    #region Operations

    private void StartOperation(Stream stream, Action<Operation> work)
    {
        Operation operation;
        lock (_operationSlot)
        {
            if (_operations.Values.Any(x => x.State == "Running"))
            {
                Answer(stream, 409, "Conflict", Encoding.UTF8.GetBytes("Another backup, export or restore is in progress."), "text/plain");
                return;
            }

            operation = new Operation();
            _operations[operation.Id] = operation;
        }

        Task.Run(() =>
        {
            try
            {
                work(operation);
                operation.Cancel.Token.ThrowIfCancellationRequested();
                operation.Percent = 100;
                operation.State = "Succeeded";
            }
            catch (OperationCanceledException)
            {
                operation.State = "Cancelled";
            }
            catch (Exception ex)
            {
                operation.Error = ex.Message;
                operation.State = "Failed";
            }
        });
        AnswerJson(stream, new { operation.Id });
    }

    /// <summary>A backup file: the whole tree with what kind of backup it is.</summary>
    private void RunBackup(Operation operation, string type, string comment, string version)
    {
        string tree;
        lock (Controller.TreeLock)
            tree = NorsavanSerializer.Serialize(base.Configuration);
        operation.Percent = 50;
        operation.File = Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(new BackupFile
        {
            Kind = "Backup",
            Type = type ?? "Manual",
            Comment = comment,
            Version = version,
            Created = DateTime.UtcNow,
            Configuration = tree
        }));
        Controller.LogConfigMessage(AdminLogSourceType.Info, string.Empty, (type ?? "Manual") + " backup made (" + operation.File.Length + " bytes).");
    }

    private void RunExport(Operation operation, long hostId, string comment, bool includeValues)
    {
        string node;
        lock (Controller.TreeLock)
        {
            NodeHost host = base.Configuration.FirstOrDefault(x => x.Id == hostId) ?? throw new ArgumentException("No node with the id " + hostId + ".");
            node = NorsavanSerializer.Serialize(host);
        }

        operation.File = Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(new BackupFile
        {
            Kind = "Export",
            Comment = comment,
            IncludeValues = includeValues,
            Created = DateTime.UtcNow,
            Configuration = node
        }));
    }

    private void RunRestore(Operation operation, UploadInfo upload, bool createBackup)
    {
        BackupFile file = ReadUploadedFile(upload, "Backup");
        NodeHost tree = NorsavanSerializer.Deserialize<NodeHost>(file.Configuration) ?? throw new InvalidDataException("The backup holds no configuration.");
        operation.Percent = 30;
        if (createBackup)
        {
            string folder = Path.Combine(Path.GetDirectoryName(Controller.ConfigurationFile), "Backups");
            Directory.CreateDirectory(folder);
            File.Copy(Controller.ConfigurationFile, Path.Combine(folder, "PreRestore-" + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".cfg"));
        }

        operation.Percent = 60;
        operation.Cancel.Token.ThrowIfCancellationRequested();
        Controller.UploadConfigurationAsync(tree, operation.Cancel.Token).GetAwaiter().GetResult();
        Controller.LogConfigMessage(AdminLogSourceType.ConfigChanged, string.Empty, "Configuration restored from " + upload.FileName + ".");
    }

    #endregion

    #region Uploads

    /// <summary>One part of a chunked upload: multipart form fields uploadId, chunkIndex and the file part chunk.</summary>
    private void ReceiveChunk(HttpRequest request)
    {
        byte[] body = ReadContent(request) ?? throw new ArgumentException("The chunk did not arrive.");
        request.Headers.TryGetValue("content-type", out string contentType);
        Dictionary<string, byte[]> parts = ReadMultipart(body, contentType);
        if (!parts.TryGetValue("uploadId", out byte[] uploadId) || !parts.TryGetValue("chunkIndex", out byte[] index) || !parts.TryGetValue("chunk", out byte[] chunk))
            throw new ArgumentException("A chunk needs uploadId, chunkIndex and chunk.");
        _uploads.GetOrAdd(Encoding.UTF8.GetString(uploadId), _ => new ConcurrentDictionary<int, byte[]>())
            [int.Parse(Encoding.UTF8.GetString(index), CultureInfo.InvariantCulture)] = chunk;
    }

    /// <summary>The uploaded file put together from its chunks (all of them must be there); the chunks are dropped.</summary>
    private byte[] TakeUpload(UploadInfo upload)
    {
        if (upload.UploadId == null || !_uploads.TryRemove(upload.UploadId, out ConcurrentDictionary<int, byte[]> chunks))
            throw new InvalidDataException("Nothing was uploaded under that id.");
        if (chunks.Count != upload.TotalChunks || Enumerable.Range(0, upload.TotalChunks).Any(x => !chunks.ContainsKey(x)))
            throw new InvalidDataException($"The upload is incomplete: {chunks.Count} of {upload.TotalChunks} chunks arrived.");
        using var file = new MemoryStream();
        for (int i = 0; i < upload.TotalChunks; i++)
            file.Write(chunks[i], 0, chunks[i].Length);
        return file.ToArray();
    }

    private BackupFile ReadUploadedFile(UploadInfo upload, string kind) => ReadBackupFile(TakeUpload(upload), upload.FileName, kind);

    /// <summary>A backup or export file (kind "Backup" / "Export") from its bytes; InvalidDataException when it is none.</summary>
    internal static BackupFile ReadBackupFile(byte[] data, string fileName, string kind)
    {
        BackupFile file;
        try
        {
            file = NorsavanSerializer.Deserialize<BackupFile>(Encoding.UTF8.GetString(data));
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException || ex is NotSupportedException)
        {
            file = null;
        }

        if (file?.Kind != kind || file.Configuration == null)
            throw new InvalidDataException(fileName + " is not a" + (kind == "Export" ? "n export" : " backup") + " file.");
        return file;
    }

    /// <summary>An exported node (SourceId = its id in the file, or the file's top node) added below / put in place of the node TargetId.</summary>
    private void Import(UploadInfo upload)
    {
        BackupFile file;
        try
        {
            file = ReadUploadedFile(upload, "Export");
        }
        catch (InvalidDataException ex)
        {
            throw new ArgumentException(ex.Message);
        }

        NodeHost exported = NorsavanSerializer.Deserialize<NodeHost>(file.Configuration) ?? throw new ArgumentException("The file holds no node.");
        NodeHost source = exported.FirstOrDefault(x => x.Id == upload.SourceId) ?? exported;
        if (!string.IsNullOrEmpty(upload.SourceName))
            source.Name = upload.SourceName;
        lock (Controller.TreeLock)
        {
            NodeHost target = base.Configuration.FirstOrDefault(x => x.Id == upload.TargetId) ?? throw new ArgumentException("No node with the id " + upload.TargetId + ".");
            NodeHost result;
            if (upload.Action == ImportActionEnum.Replace)
            {
                NodeHost parent = target.Parent ?? throw new ArgumentException("The root cannot be replaced.");
                int index = parent.GetIndexOf(target);
                if (!target.Remove())
                    throw new ArgumentException("The node cannot be replaced.");
                result = parent.AddSubnodeCopy(source, index);
            }
            else
            {
                result = target.AddSubnodeCopy(source, -1);
            }

            if (result == null)
                throw new ArgumentException("The node could not be imported (invalid or duplicate name).");
            Controller.LogConfigMessage(AdminLogSourceType.Add, CurrentUser, "Path: " + result.Path + ", imported from " + Path.GetFileName(upload.FileName) + ".");
            Controller.MarkChanged();
        }
    }

    /// <summary>An uploaded export file kept under its name in the folder Exports.</summary>
    private void KeepExport(UploadInfo upload)
    {
        string name = Path.GetFileName(upload.FileName ?? string.Empty);
        if (name.Length == 0)
            throw new ArgumentException("The export file needs a name.");
        string folder = Path.Combine(Path.GetDirectoryName(Controller.ConfigurationFile), "Exports");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, name), TakeUpload(upload));
    }

    /// <summary>A data file of a node: NodeData/&lt;guid&gt;/Name.</summary>
    private void UploadDataFile(UploadInfo upload)
    {
        NodeHost node;
        lock (Controller.TreeLock)
            node = base.Configuration.GetNode(upload.NodePath, true) ?? throw new ArgumentException("No node at " + upload.NodePath + ".");
        string name = Path.GetFileName(upload.Name ?? string.Empty);
        if (name.Length == 0)
            throw new ArgumentException("The data file needs a name.");
        byte[] data = TakeUpload(upload);
        string folder = Path.Combine(Path.GetDirectoryName(Controller.ConfigurationFile), "NodeData", node.Guid.ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, name), data);
    }

    /// <summary>The named parts of a multipart/form-data body.</summary>
    private static Dictionary<string, byte[]> ReadMultipart(byte[] body, string contentType)
    {
        string boundary = contentType?.Split(';').Select(x => x.Trim())
            .FirstOrDefault(x => x.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))?.Substring(9).Trim('"')
            ?? throw new ArgumentException("The chunk is not multipart/form-data.");
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        var result = new Dictionary<string, byte[]>();
        int start = IndexOf(body, delimiter, 0);
        while (start >= 0)
        {
            int partStart = start + delimiter.Length;
            if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
                break;
            partStart += 2; // CRLF after the delimiter
            int next = IndexOf(body, delimiter, partStart);
            if (next < 0)
                break;
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
            if (headerEnd < 0 || headerEnd > next)
                break;
            string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
            string name = headers.Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Where(x => x.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                .SelectMany(x => x.Split(';')).Select(x => x.Trim())
                .FirstOrDefault(x => x.StartsWith("name=", StringComparison.OrdinalIgnoreCase))?.Substring(5).Trim('"');
            int contentStart = headerEnd + 4;
            int contentEnd = next - 2; // CRLF before the delimiter
            if (name != null && contentEnd >= contentStart)
                {
                var content = new byte[contentEnd - contentStart];
                Array.Copy(body, contentStart, content, 0, content.Length);
                result[name] = content;
            }
            start = next;
        }

        return result;
    }

    private static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
                j++;
            if (j == pattern.Length)
                return i;
        }

        return -1;
    }

    #endregion

    #region Blocklist

    /// <summary>Puts an address on the blocklist (again: its time is renewed).</summary>
    public void Block(IPAddress address)
    {
        lock (_blocklist)
        {
            BlocklistDto entry = _blocklist.FirstOrDefault(x => x.Address.Equals(address));
            if (entry == null)
                _blocklist.Add(entry = new BlocklistDto { Id = ++_blocklistLastId, Address = address });
            entry.LastBlockedUtc = DateTime.UtcNow;
        }
    }

    #endregion

    #region Answers

    /// <summary>The query of the request line (HttpRequest keeps path segments only when the path has some).</summary>
    private static string QueryOf(HttpRequest request)
    {
        string head = Encoding.ASCII.GetString(request.HeaderBuffer, 0, Math.Min(request.HeaderLength, request.HeaderBuffer.Length));
        string target = head.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ').ElementAtOrDefault(1) ?? string.Empty;
        int mark = target.IndexOf('?');
        return mark < 0 ? string.Empty : target.Substring(mark);
    }

    private void AnswerJson(Stream stream, object value)
        => Answer(stream, 200, "OK", Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(value)), "application/json");

    private static void Answer(Stream stream, int status, string reason, byte[] body, string contentType = "application/json")
    {
        string connection = HttpServerBase.CurrentContext?.KeepAlive == false ? "close" : "keep-alive";
        string header = $"HTTP/1.1 {status} {reason}\r\nConnection: {connection}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\n\r\n";
        byte[] head = Encoding.ASCII.GetBytes(header);
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }

    #endregion

    /// <summary>The JSON body AspHttpClient sends after an upload (restore, import, data file).</summary>
    public class UploadInfo
    {
        public string UploadId { get; set; }
        public int TotalChunks { get; set; }
        public string FileName { get; set; }
        public ImportActionEnum Action { get; set; }
        public long? SourceId { get; set; }
        public long? TargetId { get; set; }
        public string SourceName { get; set; }
        public string NodePath { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A backup or export file as the stand-in writes it.</summary>
    public class BackupFile
    {
        public string Kind { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
        public string Version { get; set; }
        public bool IncludeValues { get; set; }
        public DateTime Created { get; set; }
        public string Configuration { get; set; }
    }
}
