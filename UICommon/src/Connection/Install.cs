/*
 * Downloads and starts an installer that brings the local application to the server's version,
 * then ends the running process. Connect stores the profile and runs ConnectAsync on a background
 * task with a fresh cancellation source, and DisconnectAsync cancels that source and waits for the
 * task. ConnectAsync picks the MSI path for 4.x versions below 4.12 and the bundle path otherwise,
 * and turns failures into SetConnectionStatus events. Both paths first resolve the server address,
 * build a WebClient from the profile and copy the download into the application data folder before
 * starting it.
 */
using MelviLix.Client.Common;
using MelviLix.Client.Data;
using MelviLix.Helpers.Hardware;
using MelviLix.Helpers.Serialization;
using NuGet.Versioning;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UICommon.Common;

namespace UICommon.Connection
{
    public class Install : IConnection
    {
        public event ConnectionStatusDelegate SetConnectionStatus;
        public event ConnectedDelegate Connected;

        private ConnectionProfile mProfile;
        private Task mConnectionTask = null;
        private IInstall mInstallInfo;
        private CancellationTokenSource mCancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Loaded by assembly name when the object is built. Its strings supply the localized
        /// Connecting, Updating, ConnectionError and InstallerNotAvailable texts.
        /// </summary>
        private readonly System.Resources.ResourceManager mResourceManager = new System.Resources.ResourceManager("NORSAVANTranslations.Properties.Localization", System.Reflection.Assembly.Load("NORSAVANTranslations"));
        /// <summary>
        /// Built anew from the profile on each install path, once the server address has been
        /// resolved.
        /// </summary>
        protected WebClient WebService { get; set; }

        public Install(IInstall installInfo)
        {
            mInstallInfo = installInfo;
        }

        public override string ToString()
        {
            return "Install";
        }

        public void Connect(ConnectionProfile profile)
        {
            mProfile = profile;
            // Each call gets a new source, so an earlier cancellation does not carry over, and
            // DisconnectAsync always cancels the latest source.
            mCancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = mCancellationTokenSource.Token;

            // Runs on the thread pool so Connect returns at once; the task is kept so
            // DisconnectAsync can wait for the run to end.
            mConnectionTask = Task.Run(async () =>
            {
                await this.ConnectAsync(cancellationToken);
            });
        }

        public async Task DisconnectAsync()
        {
            // Cancels first, then waits. If Connect was never called, only the initial source is
            // cancelled and nothing is awaited.
            mCancellationTokenSource.Cancel();

            if (mConnectionTask != null)
            {
                await mConnectionTask;
            }
        }

        public void WriteConnectionStatus(ConnectionStatusFormState state, string message)
        {
        }

        private async Task ConnectAsync(CancellationToken token)
        {
            try
            {
                var serverVersion = mInstallInfo.ServerVersion;

                // Property pattern: 4.11.3 takes the MSI path, while 4.12.0, 5.0.0 or a null
                // version take the bundle path.
                if (serverVersion is { Major: 4, Minor: < 12 })
                {
                    await InstallSetupAsync(token);
                }
                else
                {
                    await InstallBundleAsync(token);
                }
                // Reached only when the chosen path returns without throwing, which ends this
                // process right after the installer has been started.
                Process.GetCurrentProcess().Kill();
            }
            catch (InstallerNotAvailableException ex) when (!token.IsCancellationRequested)
            {
                SetConnectionStatus(ConnectionStatusFormState.InstallerNotAvailable, ex.Message);
            }
            catch (HttpRequestException)
            {
                string error = $"Error getting {mInstallInfo.AppName} version {mInstallInfo.ServerVersion}.";
                SetConnectionStatus(ConnectionStatusFormState.Error, error);
                System.Windows.Forms.MessageBox.Show(error);
            }

            catch (ThreadAbortException)
            {
            }

            catch (Exception)
            {
                if (!token.IsCancellationRequested)
                {
                    SetConnectionStatus.Invoke(ConnectionStatusFormState.Error, mResourceManager.GetString("ConnectionError") + " " + mProfile.CurrentUrl + ".");
                }
            }
        }

        /// <summary>
        /// MSI path: fetches the setup package for the server version, saves it in the application
        /// data folder and starts it without waiting.
        /// </summary>
        private async Task InstallSetupAsync(CancellationToken token)
        {
            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("Connecting"));
            await mProfile.GetServerAddressAsync(token);
            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mProfile.CurrentUrl);

            WebService = new WebClient(mProfile);

            string localApplicationPath = MelviLix.Helpers.Instance.GlobalVariables.ApplicationDataPath;

            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("Updating") + " " + MelviLix.Helpers.Instance.GlobalVariables.AssemblyTitle + ".");

            string name = mInstallInfo.AppName + "Setup.msi";
            using (var client = new HttpClient() { BaseAddress = new Uri("https://storage.example/") })
            {
                Stream inputStream;
                // With AppName A and version 4.11.2 the request path is
                // bosbuild/4.11.2/ASetup.msi. Only the headers are read before returning, so the
                // body is streamed below, and the token is not passed here.
                HttpResponseMessage test = await client.GetAsync($"bosbuild/{mInstallInfo.ServerVersion}/{name}", HttpCompletionOption.ResponseHeadersRead);
                if (test.IsSuccessStatusCode)
                {
                    inputStream = await test.Content.ReadAsStreamAsync();
                }
                else
                {
                    // Fallback when the storage request fails: the web service is asked for the
                    // same file name.
                    inputStream = WebService.Install(name);
                }

                // A null stream is raised as HttpRequestException so that ConnectAsync shows the
                // download error.
                if (inputStream == null)
                {
                    throw new HttpRequestException($"Error getting {mInstallInfo.AppName} version {mInstallInfo.ServerVersion}.");
                }

                // Overwrites any earlier copy. The copy loop is synchronous and does not check the
                // token.
                using (Stream outputStream = File.Create(localApplicationPath + "\\" + name))
                {
                    var buffer = new byte[4096];
                    int bytesRead;
                    while ((bytesRead = inputStream.Read(buffer, 0, 4096)) > 0)
                    {
                        outputStream.Write(buffer, 0, bytesRead);
                    }
                }

                inputStream.Close();


                var pi = new ProcessStartInfo();
                pi.FileName = name;
                // /qb is the Windows Installer basic-UI switch, and UPDATING_AUTOMATICALLY=1 is
                // passed to the package as a property.
                pi.Arguments = @$"/qb UPDATING_AUTOMATICALLY=1";
                pi.WorkingDirectory = localApplicationPath;
                // Shell execute lets Windows open the .msi through its file association, since the
                // package is not itself an executable.
                pi.UseShellExecute = true;
                pi.CreateNoWindow = false;
                // The process handle is disposed at once. The installer keeps running, and
                // ConnectAsync then kills this process.
                using (Process.Start(pi))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Bundle path: asks the web service for the installer URL and downloads it, then hands a
        /// cmd chain the work of installing silently, starting the new app with the current profile
        /// and deleting the installer.
        /// </summary>
        private async Task InstallBundleAsync(CancellationToken token)
        {
            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("Connecting"));
            await mProfile.GetServerAddressAsync(token);
            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mProfile.CurrentUrl);

            WebService = new WebClient(mProfile);

            string localApplicationPath = MelviLix.Helpers.Instance.GlobalVariables.ApplicationDataPath;

            SetConnectionStatus(ConnectionStatusFormState.CancelEnabled, mResourceManager.GetString("Updating") + " " + MelviLix.Helpers.Instance.GlobalVariables.AssemblyTitle + ".");

            // Maps the two known app names to their Program Files folder. Any other name throws
            // and is reported as a connection error.
            string productName = mInstallInfo.AppName switch
            {
                "NORSAVANConfig" => "norsaVan Config",
                "NORSAVANClient" => "norsaVan Client",
                _ => throw new InvalidOperationException("Error getting folder name for " + mInstallInfo.AppName)
            };

            // Built before the URL lookup so that a missing URL and a failed download give the
            // same message; a null version leaves the version part empty.
            var notAvailableMessage = mResourceManager.GetString("InstallerNotAvailable") + ": " + productName + " " + mInstallInfo.ServerVersion?.ToString() + ".";
            var bundleUri = mInstallInfo.AppName switch
            {
                "NORSAVANConfig" => await WebService.GetConfigInstallerUrlAsync(token),
                "NORSAVANClient" => await WebService.GetClientInstallerUrlAsync(token),
                _ => throw new InvalidOperationException("Error getting " + mInstallInfo.AppName + " download URL"),
            };

            if (bundleUri == null)
            {
                throw new InstallerNotAvailableException(notAvailableMessage);
            }

            string bundleFileName;
            using (var client = new HttpClient())
            {
                // Unlike the MSI path, this request and the copy loop below pass the token.
                HttpResponseMessage bundleResponse = await client.GetAsync(bundleUri, HttpCompletionOption.ResponseHeadersRead, token);

                if (!bundleResponse.IsSuccessStatusCode)
                {
                    throw new InstallerNotAvailableException(notAvailableMessage);
                }

                using var inputStream = await bundleResponse.Content.ReadAsStreamAsync();
                // The saved file takes the last URL segment, so a URL ending in /setup/Bundle.exe
                // saves as Bundle.exe.
                bundleFileName = bundleUri.Segments.Last();
                using (Stream outputStream = File.Create(localApplicationPath + "\\" + bundleFileName))
                {
                    var buffer = new byte[4096];
                    int bytesRead;
                    while ((bytesRead = await inputStream.ReadAsync(buffer, 0, 4096, token)) > 0)
                    {
                        await outputStream.WriteAsync(buffer, 0, bytesRead, token);
                    }
                }

                inputStream.Close();

                var installer = Path.Combine(localApplicationPath, bundleFileName);
                var workDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "RenriLia", productName);
                var newAppPath = Path.Combine(workDir, mInstallInfo.AppName + ".exe");
                var argFile = "-profile:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(mProfile)));

                // The steps are joined with &, so cmd runs each one even if the one before fails.
                // /wait holds the chain until the installer exits, and the empty quoted title
                // stops start from taking the first quoted path as a window title.
                var command =
                    $"start \"\" /wait \"{installer}\" -silent" +  // run installer and wait
                    $" & start \"\" /D \"{workDir}\" \"{newAppPath}\" {argFile}" +  // start new client
                    $" & del \"{installer}\"";  // cleanup

                // With /s, cmd strips only the outermost quotes around the command, so the quoted
                // paths inside stay intact.
                await OS.StartProcessAndAwaitAsync(
                    Path.Combine(Environment.SystemDirectory, "cmd.exe"),
                    @$"/s /c ""{command}""",
                    localApplicationPath
                );

                // Asks the message loops to close, and ConnectAsync still kills the process
                // afterwards.
                System.Windows.Forms.Application.Exit();
            }
        }
    }

    /// <summary>
    /// Signals that no installer is published for the version, so ConnectAsync shows the
    /// InstallerNotAvailable state with this message instead of a general error.
    /// </summary>
    internal sealed class InstallerNotAvailableException : Exception
    {
        public InstallerNotAvailableException(string message) : base(message)
        {
        }
    }
}
