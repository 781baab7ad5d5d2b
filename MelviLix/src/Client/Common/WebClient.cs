using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Client.Data;
using MelviLix.Data;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.References.Common;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using Microsoft.AspNetCore.Mvc;
using NuGet.Versioning;

namespace MelviLix.Client.Common;


public sealed class OperationConnectionLostException : HttpRequestException
{
    public OperationConnectionLostException()
        : base("Lost the connection to the server while waiting for the operation to finish.")
    {
    }
}

public sealed class OperationInProgressException : HttpRequestException
{
    public OperationInProgressException(string message) : base(message)
    {
    }
}



public class WebClient
{
    public readonly ConnectionProfile Profile;

    public NORSAVANHttpClient HttpClient;

    public string? Cookie => HttpClient?.Cookie;

    public WebClient(ConnectionProfile profile)
    {
        Profile = profile;
        HttpClient = new NORSAVANHttpClient(profile.CurrentUrl, "", HandlerServerCertificateValidationCallback, 60, true);
    }

    private bool HandlerServerCertificateValidationCallback(object sender, X509Certificate? certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <returns></returns>
    public Stream Default()
    {
        return HttpClient.GetStream("Default");
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <returns></returns>
    public Stream Worker()
    {
        return HttpClient.GetStream("Worker.js");
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="user"></param>
    /// <param name="pass"></param>
    /// <returns></returns>
    public Stream Demo(string user, string pass)
    {
        return HttpClient.GetStream("Demo?user=" + Uri.EscapeDataString(user) + "&pass=" + Uri.EscapeDataString(pass));
    }



    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="assembly"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public Stream Styles(string assembly, string path)
    {
        return HttpClient.GetStream("Styles/" + assembly + "/" + path);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="assembly"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public Stream Scripts(string assembly, string path)
    {
        return HttpClient.GetStream("Scripts/" + assembly + "/" + path);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Stream Install(string path)
    {
        return HttpClient.GetStream("Install/" + path);
    }

    public async Task<SemanticVersion?> GetServerSemanticVersionAsync(CancellationToken cancellationToken)
    {
        return SemanticVersion.TryParse(await HttpClient.GetAsync<string>("GetServerSemanticVersion", cancellationToken), out var serverVersion) 
            ? serverVersion 
            : null;
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <returns></returns>
    public async Task<string?> GetServerVersionAsync(CancellationToken cancellationToken)
    {
        return await HttpClient.GetAsync<string>("GetServerVersion", cancellationToken);
    }


    public Task<Uri?> GetClientInstallerUrlAsync(CancellationToken cancellationToken)
    {
        return GetInstallerUrlAsync("api/urls/get-client-installer-url", cancellationToken);
    }

    public Task<Uri?> GetConfigInstallerUrlAsync(CancellationToken cancellationToken)
    {
        return GetInstallerUrlAsync("api/urls/get-config-installer-url", cancellationToken);
    }

    private async Task<Uri?> GetInstallerUrlAsync(string function, CancellationToken cancellationToken)
    {
        using var response = await HttpClient.HttpClient.GetAsync(function, cancellationToken);

        if (response.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.InternalServerError)
            return null;

        response.EnsureSuccessStatusCode();

        var url = await response.Content.ReadFromJsonAsync<string>(NorsavanSerializer.DefaultOptions,
            cancellationToken);

        return string.IsNullOrWhiteSpace(url)
            ? null
            : new Uri(url);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Stream Image(string path)
    {
        return HttpClient.GetStream(path);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Stream Sound(string path)
    {
        return HttpClient.GetStream(path);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Stream Files(string name)
    {
        return HttpClient.GetStream("Files?name=" + Uri.EscapeDataString(name));
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <param name="display"></param>
    /// <returns></returns>
    public Stream DataFiles(string path, string name, string display)
    {
        return HttpClient.GetStream("DataFiles?path=" + Uri.EscapeDataString(path) + "&name=" + Uri.EscapeDataString(name) + "&display=" + Uri.EscapeDataString(display));
    }



    /// <summary>
    /// Helper for downloading a file from its url.
    /// </summary>
    /// <param name="paramUrl"></param>
    /// <returns></returns>
    public Stream DownloadFile(string paramUrl)
    {
        return HttpClient.GetStream(paramUrl);
    }



    public static async Task<string?> GetAccessIdAsync(string url, CancellationToken ct)
    {
        try
        {
            using var handler = new HttpClientHandler();

            using var httpClient = new HttpClient(handler);

            httpClient.Timeout = new TimeSpan(0, 0, 0, 3);

            var response = await httpClient.GetAsync(url + "GetAccessID", ct);

            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();
                var o = NorsavanSerializer.Deserialize<string>(json);
                return o;
            }
        }
        catch (Exception)
        {
        }

        return "";
    }

    #region Login

    /// <summary>
    /// Use login/logout via AspClient instead
    /// </summary>
    [Obsolete("Use login/logout via AspClient instead")]
    public async Task<LoginResult?> LoginOldAsync(LoginParams par, CancellationToken cancellationToken)
    {
        return await HttpClient.PostAsync<LoginResult>("Login", par, cancellationToken);
    }
    /// <summary>
    /// Use login/logout via AspClient instead
    /// </summary>
    [Obsolete("Use login/logout via AspClient instead")]
    public async Task<LoginResult?> LoginConfigOldAsync(LoginParams par, CancellationToken cancellationToken)
    {
        return await HttpClient.PostAsync<LoginResult>("LoginConfig", par, cancellationToken);
    }

    /// <summary>
    /// Use login/logout via AspClient instead
    /// </summary>
    [Obsolete("Use login/logout via AspClient instead")]
    public async Task<ObjectResult?> LogoutOldAsync(CancellationToken cancellationToken)
    {
        return await HttpClient.GetAsync<ObjectResult>("Logout", cancellationToken);
    }
    public async Task<List<string>?> GetDefaultPassUsersAsync(CancellationToken cancellationToken)
    {
        return await HttpClient.GetAsync<List<string>>("GetDefaultPassUsers", cancellationToken);
    }
    #endregion

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public ObjectResult? UploadBackupBytes(UploadDataParams data)
    {
        return Task.Run(async () => await HttpClient.PostAsync<ObjectResult>("UploadBackupBytes", data, CancellationToken.None)).GetAwaiter().GetResult();
    }


    #region Settings

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream? GetConfigData(GetConfigDataParams par)
    {
        return HttpClient.PostStr("GetConfigData", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetNodeData(NodePathParams par)
    {
        return HttpClient.PostStr("GetNodeData", par);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetNode(NodePathParams par)
    {
        return HttpClient.PostStr("GetNode", par);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetValueConfig(GetValueParams par)
    {
        return HttpClient.PostStr("GetValueConfig", par);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<ObjectResult?> SetSettingConfigAsync(SetValueParams par, CancellationToken ct)
    {
        var ret = await HttpClient.PostAsync<ObjectResult>("SetSettingConfig", par, ct);
        if (ret is { StatusCode: not 200 }) throw new Exception(ret.ToString());
        return ret;
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task<ObjectResult?> SetValueConfigAsync(SetValueParams par, CancellationToken ct)
    {
        return await HttpClient.PostAsync<ObjectResult>("SetValueConfig", par, ct);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public async Task<ObjectResult?> CallFunctionConfigAsync(CallFunctionParams par)
    {
        return await HttpClient.PostAsync<ObjectResult>("CallFunctionConfig", par, CancellationToken.None);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public async Task<ObjectResult?> CallFunctionConfigAsync(CallFunctionParams par, CancellationToken cancellationToken)
    {
        return await HttpClient.PostAsync<ObjectResult>("CallFunctionConfig", par, cancellationToken);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    public void SetValueSetting(SetValueSettingsParams par)
    {
        HttpClient.Post("SetValueSetting", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    public void SetValueUnits(SetValueUnitsParams par)
    {
        HttpClient.Post("SetValueUnits", par);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public bool SetNodeNotes(SetNodeNotesParams par)
    {
        return HttpClient.Post<bool>("SetNodeNotes", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetValueData(GetValueSettingsParams par)
    {
        return HttpClient.PostStr("GetValueData", par);
    }

    #endregion

    #region NodeTree

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream AddSubnode(AddSubnodeParams par)
    {
        return HttpClient.PostStr("AddSubnode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream AddSubnodeCopy(AddSubnodeCopyParams par)
    {
        return HttpClient.PostStr("AddSubnodeCopy", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream ReplaceNode(InsertNodeParam par)
    {
        return HttpClient.PostStr("ReplaceNode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream ImportNode(InsertNodeParam par)
    {
        return HttpClient.PostStr("ImportNode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public bool RemoveNode(RemoveNodeParams par)
    {
        return HttpClient.Post<bool>("RemoveNode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public bool RenameNode(RenameNodeParams par)
    {
        return HttpClient.Post<bool>("RenameNode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public bool MoveNode(MoveNodeParams par)
    {
        return HttpClient.Post<bool>("MoveNode", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetNodeObject(NodePathParams par)
    {
        return HttpClient.PostStr("GetNodeObject", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetNodeCopy(NodePathParams par)
    {
        return HttpClient.PostStr("GetNodeCopy", par);
    }

    #endregion

    #region Files

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetDataFile(GetDataFileParam par)
    {
        return HttpClient.PostStr("GetDataFile", par);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="mems"></param>
    public async Task SetDataFileAsync(Stream mems)
    {
        await HttpClient.Upload("SetDataFile", mems);
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetMediaFile(NodePathParams par)
    {
        return HttpClient.PostStr("GetMediaFile", par);
    }

    #endregion

    #region Import/Export

    public delegate void TransferStatus(string text);

    #endregion

    #region NodeFile

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    public List<NodeFile>? DownloadNodeFiles(NodePathParams par)
    {
        return HttpClient.Post<List<NodeFile>>("DownloadNodeFiles", par);
    }


    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    public void UploadNodeFiles(UploadNodeFilesParams par)
    {
        HttpClient.Post("UploadNodeFiles", par);
    }
    #endregion

    #region Undo/Redo

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    public void Undo()
    {
        HttpClient.Get("Undo");
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    public void Redo()
    {
        HttpClient.Get("Redo");
    }

    #endregion

    #region Configuration

    public async Task NewConfigurationAsync(CancellationToken cancellationToken)
    {
        await HttpClient.GetAsync<object>("NewConfiguration", cancellationToken);
    }

    public async Task RestartConfigurationAsync(CancellationToken cancellationToken)
    {
        await HttpClient.GetAsync<object>("RestartConfiguration", cancellationToken);
    }

    public async Task ImportConfigurationAsync(Stream stream)
    {
        await HttpClient.Upload("ImportConfiguration", stream);
    }

    #endregion

    #region Find external usages

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream FindExternalUsages(NodePathParams par)
    {
        return HttpClient.PostStr("FindExternalUsages", par);
    }

    #endregion

    #region SubnodeListWithValues

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    public Stream GetSubnodeListWithValues(NodePathParams par)
    {
        return HttpClient.PostStr("GetSubnodeListWithValues", par);
    }

    public Stream GetSubnodeValueWithIdList(NodeIdParams par)
    {
        return HttpClient.PostStr("GetSubnodeValueWithIdList", par);
    }

    #endregion

    #region UPAS

    public async Task<List<ReferenceBaseInfo>?> GetErrorsAsync(CancellationToken cancellationToken)
    {
        return await HttpClient.GetAsync<List<ReferenceBaseInfo>>("GetErrors", cancellationToken);

    }
    public void RestartPanelNode(NodePathParams path)
    {
        HttpClient.Post("RestartPanelNode", path);
    }

    #endregion


    #region Plugins

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <returns>The plugin assemblies the server offers, each with its server path and creation time.</returns>
    public List<PluginInfo> GetPluginList()
    {
        return HttpClient.Get<List<PluginInfo>>("GetPluginList", CancellationToken.None) ?? new List<PluginInfo>();
    }

    /// <summary>
    /// Use AspClient for new code!
    /// </summary>
    /// <param name="serverPath">PluginInfo.ServerPath of a plugin from GetPluginList.</param>
    /// <returns></returns>
    public Stream GetPlugin(string serverPath)
    {
        return HttpClient.GetStream("GetPlugin?path=" + Uri.EscapeDataString(serverPath));
    }

    #endregion

    public string? GetServerDir(CancellationToken cancellationToken)
    {
        return HttpClient.Get<string>("GetServerDir", cancellationToken);
    }

    public string? GetAppDataDir(CancellationToken cancellationToken)
    {
        return HttpClient.Get<string>("GetAppDataDir", cancellationToken);
    }
}
