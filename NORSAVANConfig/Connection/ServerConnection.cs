/*
 * The configurator's connection to a controller, driven by ConnectionStatus. Connect runs on a
 * worker task: it resolves the profile's address, logs in with WebClient, brings the plugins up
 * to date, loads the node types and then the controller's configuration into a NodeHost tree,
 * reporting each step through SetConnectionStatus. A refused login reports LoginError (the
 * status panel then asks for the credentials); any other failure reports Error.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Client.Common;
using MelviLix.Client.Data;
using MelviLix.Helpers.Namespace;
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using NuGet.Versioning;
using UICommon.Common;
using UICommon.Helpers;

namespace NORSAVANConfig.Connection
{
    public class ServerConnection : IConnection
    {
        public event ConnectionStatusDelegate SetConnectionStatus;
        public event ConnectedDelegate Connected;

        private readonly ResourceManager mResourceManager = new ResourceManager("NORSAVANTranslations.Properties.Localization", Assembly.Load("NORSAVANTranslations"));
        private CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();
        private Task mConnectionTask;

        public ConnectionProfile Profile { get; private set; }

        /// <summary>
        /// The logged-in client of the controller; set once the configuration is loaded.
        /// </summary>
        public WebClient WebService { get; private set; }

        public LoginResult LoginResult { get; private set; }

        /// <summary>
        /// The install connection's data: Connect stores a controller version newer than this program's in it.
        /// </summary>
        public InstallInfo Update { get; set; }

        /// <summary>
        /// Root of the controller's configuration, loaded by the last successful Connect.
        /// </summary>
        public NodeHost Configuration { get; private set; }

        public void Connect(ConnectionProfile profile)
        {
            Profile = profile;
            mCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = mCancellationTokenSource.Token;
            mConnectionTask = Task.Run(() => ConnectAsync(token));
        }

        public async Task DisconnectAsync()
        {
            mCancellationTokenSource.Cancel();
            if (mConnectionTask != null)
            {
                await mConnectionTask;
            }
        }

        public void WriteConnectionStatus(ConnectionStatusFormState state, string message)
        {
            SetConnectionStatus?.Invoke(state, message);
        }

        private async Task ConnectAsync(CancellationToken token)
        {
            try
            {
                WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("Connecting"));
                await Profile.GetServerAddressAsync(token);
                WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, Profile.CurrentUrl);

                WebClient webClient = new WebClient(Profile);
                LoginParams login = new LoginParams
                {
                    UserName = Profile.UserName,
                    Password = Profile.Password,
                    DeviceName = Environment.MachineName,
                    Language = CultureInfo.CurrentUICulture.Name,
                    OS = Environment.OSVersion.ToString(),
                    RememberMe = Profile.RememberMe
                };
                WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("LoggingIn"));
                LoginResult = await webClient.LoginConfigOldAsync(login, token);
                token.ThrowIfCancellationRequested();
                if (LoginResult == null)
                {
                    WriteConnectionStatus(ConnectionStatusFormState.LoginError, mResourceManager.GetString("LoginError"));
                    return;
                }

                // A controller with a newer version offers this program's update (ConnectionStatus's Install button).
                SemanticVersion serverVersion = await webClient.GetServerSemanticVersionAsync(token);
                Version own = typeof(ServerConnection).Assembly.GetName().Version;
                if (serverVersion != null && Update != null && serverVersion > new SemanticVersion(own.Major, own.Minor, own.Build))
                {
                    Update.ServerVersion = serverVersion;
                    WriteConnectionStatus(ConnectionStatusFormState.DownloadNewVersion, mResourceManager.GetString("Version") + " " + serverVersion);
                    return;
                }

                // Plugins that are new or newer on the controller need a restart of the program.
                if (PluginDownloader.DownloadPlugins(webClient, this))
                {
                    WriteConnectionStatus(ConnectionStatusFormState.UpdatePlugins, mResourceManager.GetString("UpdatingPlugins"));
                    return;
                }
                NamespaceBrowser.LoadNamespacesConfig();

                WriteConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("LoadingConfiguration"));
                NodeHost configuration;
                using (Stream stream = webClient.GetConfigData(new GetConfigDataParams { CurrentPath = "" }))
                {
                    if (stream == null)
                    {
                        throw new IOException("The controller sent no configuration.");
                    }
                    configuration = await NorsavanSerializer.DeserializeStreamAsync<NodeHost>(stream, token);
                }
                token.ThrowIfCancellationRequested();

                WebService = webClient;
                Configuration = configuration;
                Connected?.Invoke(this, Profile);
                WriteConnectionStatus(ConnectionStatusFormState.Connected, "");
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                WriteConnectionStatus(ConnectionStatusFormState.Error, mResourceManager.GetString("ConnectionError") + " " + Profile.CurrentUrl + ". " + ex.Message);
            }
        }
    }
}
