using MelviLix.Common;
using MelviLix.Dtos;
using MelviLix.Helpers.Serialization;
using MelviLix.Node.Common;
using BrideRia.Data;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace MelviLix.Client.Common
{
    public class AspHttpClient
    {
        // All backup/export/restore work runs as a server-side operation (see
        // /api/import-export/operations). The client starts the operation, reports its progress
        // and - when the file is produced on the server - downloads or uploads it. None of these
        // steps has a total client-side timeout, so arbitrarily long jobs complete.
        private const string ImportExportEndpoint = "api/import-export";
        private const string UploadEndpoint = "api/upload";
        private const string OperationsEndpoint = "api/import-export/operations";

        private const string BackupStartRoute = "backup/start";
        private const string BetaBackupStartRoute = "archive/start";
        private const string BetaPreUpdateBackupFileRoute = "preupdate-archive-file";
        private const string BetaPreRevertBackupFileRoute = "prerevert-archive-file";

        private readonly HttpClient _defaultClient;
        private readonly HttpClient _longRunningClient;

        /// <summary>
        /// Default client for all requests.
        /// 100 second timeout
        /// </summary>
        public HttpClient DefaultClient
        {
            get => _defaultClient;
        }

        /// <summary>
        /// Long running client for requests that may take longer than the default client timeout.
        /// No timeout
        /// </summary>
        public HttpClient LongRunningClient
        {
            get => _longRunningClient;
        }

        /// <summary>
        /// How often the client asks the server for the state of a running operation.
        /// </summary>
        public TimeSpan OperationPollInterval { get; init; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Timeout for a single status poll. Short on purpose: a server that no longer answers is
        /// treated as lost after <see cref="OperationUnreachableLimit"/>, which also covers polls
        /// that hang without ever failing.
        /// </summary>
        public TimeSpan OperationPollTimeout { get; init; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// How long the server may be unreachable before the operation counts as lost.
        /// </summary>
        public TimeSpan OperationUnreachableLimit { get; init; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Longest silence tolerated while downloading a produced file. The transfer itself has no
        /// total time limit, and a healthy download keeps the idle timer reset. Only a stalled
        /// stream times out.
        /// </summary>
        public TimeSpan DownloadIdleTimeout { get; init; } = TimeSpan.FromMinutes(2);

        public AspHttpClient(Uri serverUri)
        {
            var cookieContainer = new CookieContainer();
            var defaultClientHandler = new HttpClientHandler
            {
                UseCookies = true,
                CookieContainer = cookieContainer
            };
            _defaultClient = new HttpClient(defaultClientHandler)
            {
                BaseAddress = serverUri
            };
            var longRunningClientHandler = new HttpClientHandler
            {
                UseCookies = true,
                CookieContainer = cookieContainer
            };
            _longRunningClient = new HttpClient(longRunningClientHandler)
            {
                BaseAddress = serverUri,
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        /// <summary>
        /// Sends a login request to the server.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.ConfigurationLoadingException"></exception>
        /// <exception cref="UnauthorizedAccessException"></exception>
        public async Task LoginAsync(LoginDto parameters, CancellationToken ct)
        {
            var response = await DefaultClient.PostAsJsonAsync("api/account/login", parameters, cancellationToken: ct);

            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                var json = await response.Content.ReadAsStringAsync();
                var doc = JsonDocument.Parse(json);
                var error = doc.RootElement.GetProperty("error").GetString();
                throw new Exceptions.ConfigurationLoadingException(error);
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException("Invalid username or password.");

            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Sends a logout request to the server.
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task LogoutAsync(CancellationToken ct)
        {
            var response = await DefaultClient.PostAsync("api/account/logout", null, cancellationToken: ct);

            response.EnsureSuccessStatusCode();
        }

        public async Task<Stream> GetConfigurationAsync(CancellationToken ct)
        {
            var stream = await DefaultClient.GetStreamAsync("api/configuration");
            return stream;
        }

        /// <summary>
        /// Creates a portable backup of the server and downloads it.
        /// </summary>
        /// <param name="pathToSaveFile"></param>
        /// <param name="comment"></param>
        /// <param name="ct"></param>
        /// <param name="progress">Backup work progress, reported before the download starts.</param>
        /// <param name="downloadProgress">Download progress of the finished file.</param>
        public Task DownloadServerBackupAsync(
            string pathToSaveFile,
            string comment,
            CancellationToken ct,
            IProgress<int>? progress = null,
            IProgress<int>? downloadProgress = null)
        {
            return DownloadBackupAsync("Manual", pathToSaveFile, comment, progress, downloadProgress, ct);
        }

        /// <summary>
        /// Creates a pre-restore backup of the current server and downloads it before a restore.
        /// </summary>
        /// <param name="pathToSaveFile"></param>
        /// <param name="comment"></param>
        /// <param name="ct"></param>
        /// <param name="progress">Backup work progress, reported before the download starts.</param>
        /// <param name="downloadProgress">Download progress of the finished file.</param>
        public Task DownloadPreRestoreBackupAsync(
            string pathToSaveFile,
            string comment,
            CancellationToken ct,
            IProgress<int>? progress = null,
            IProgress<int>? downloadProgress = null)
        {
            return DownloadBackupAsync("PreRestore", pathToSaveFile, comment, progress, downloadProgress, ct);
        }

        /// <summary>
        /// Creates a pre-update backup of the current server before an online update.
        /// </summary>
        /// <param name="pathToSaveFile">Null when the file stays on the server for download.</param>
        /// <param name="updateVersion">The update being installed.</param>
        /// <param name="ct"></param>
        /// <param name="progress">Backup work progress.</param>
        /// <param name="downloadProgress">Download progress of the finished file.</param>
        public async Task DownloadPreUpdateBackupAsync(
            string? pathToSaveFile,
            string updateVersion,
            CancellationToken ct,
            IProgress<int>? progress = null,
            IProgress<int>? downloadProgress = null)
        {
            if (await TryRunBackupOperationAsync("PreUpdate", null, updateVersion, pathToSaveFile, progress, downloadProgress, ct))
                return;

            var query = HttpUtility.ParseQueryString(string.Empty);
            query["updateVersion"] = updateVersion;

            var url = $"{ImportExportEndpoint}/{BetaPreUpdateBackupFileRoute}?{query}";
            if (pathToSaveFile == null)
            {
                await SendAsync(client => client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct), LongRunningClient, ct);
            }
            else
            {
                await SendDownloadAsync(client => client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct), pathToSaveFile, LongRunningClient, ct, downloadProgress);
            }
        }

        /// <summary>
        /// Creates a pre-revert backup of the current server before reverting to a previous version.
        /// </summary>
        /// <param name="pathToSaveFile"></param>
        /// <param name="revertVersion"></param>
        /// <param name="ct"></param>
        public async Task DownloadPreRevertBackupAsync(
            string pathToSaveFile,
            string revertVersion,
            CancellationToken ct,
            IProgress<int>? progress = null,
            IProgress<int>? downloadProgress = null)
        {
            if (await TryRunBackupOperationAsync("PreRevert", null, revertVersion, pathToSaveFile, progress, downloadProgress, ct))
                return;

            var query = HttpUtility.ParseQueryString(string.Empty);
            query["revertVersion"] = revertVersion;

            await SendDownloadAsync(
                client => client.GetAsync($"{ImportExportEndpoint}/{BetaPreRevertBackupFileRoute}?{query}", HttpCompletionOption.ResponseHeadersRead, ct),
                pathToSaveFile,
                LongRunningClient,
                ct,
                downloadProgress);
        }

        public async Task<int> GetBackupProgressAsync(CancellationToken ct)
        {
            using var response = await DefaultClient.GetAsync("api/import-export/backup-progress", ct);
            // Anything but OK carries no progress value to parse.
            if (response.StatusCode != HttpStatusCode.OK)
                return 0;
            return await response.Content.ReadFromJsonAsync<int>(ct);
        }

        /// <summary>
        /// Runs the backup as an operation and downloads the finished file.
        /// </summary>
        private async Task DownloadBackupAsync(
            string backupType,
            string pathToSaveFile,
            string? comment,
            IProgress<int>? progress,
            IProgress<int>? downloadProgress,
            CancellationToken ct)
        {
            if (!await TryRunBackupOperationAsync(backupType, comment, null, pathToSaveFile, progress, downloadProgress, ct))
                throw new InvalidOperationException("The server does not support creating backups.");
        }

        private async Task<bool> TryRunBackupOperationAsync(
            string backupType,
            string? comment,
            string? version,
            string? downloadPath,
            IProgress<int>? progress,
            IProgress<int>? downloadProgress,
            CancellationToken ct)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["type"] = backupType;
            if (!string.IsNullOrWhiteSpace(comment))
                query["comment"] = comment;
            if (version != null)
                query["version"] = version;

            // 404 on both routes means an older build is serving the request: it builds the
            // backup inside the request instead. The caller keeps that path as its fallback.
            var handled = await TryRunOperationAsync(
                client => client.PostAsync($"{ImportExportEndpoint}/{BackupStartRoute}?{query}", null, ct),
                downloadPath,
                progress,
                ct,
                downloadProgress);
            if (!handled)
            {
                handled = await TryRunOperationAsync(
                    client => client.PostAsync($"{ImportExportEndpoint}/{BetaBackupStartRoute}?{query}", null, ct),
                    downloadPath,
                    progress,
                    ct,
                    downloadProgress);
            }
            return handled;
        }

        public async Task RestoreServerFromBackupAsync(string uploadFilePath, CancellationToken ct, IProgress<int>? progress = null, bool createBackup = false, IProgress<int>? restoreProgress = null)
        {
            var (uploadId, totalChunks) = await UploadLargeFileAsync(uploadFilePath, ct, progress);

            var data = new
            {
                UploadId = uploadId,
                TotalChunks = totalChunks,
                FileName = Path.GetFileName(uploadFilePath),
            };

            var query = HttpUtility.ParseQueryString(string.Empty);
            query["createBackup"] = createBackup.ToString();

            // The server already holds the assembled archive, so the restore runs as an operation
            // and reports its progress.
            if (await TryRunOperationAsync(
                    client => client.PostAsJsonAsync($"{ImportExportEndpoint}/restore/start?{query}", data, ct),
                    null,
                    restoreProgress,
                    ct))
                return;

            await SendAsync(client => client.PostAsJsonAsync($"{ImportExportEndpoint}/restore-upload?{query}", data, ct), LongRunningClient, ct);
        }

        public async Task DownloadExportFileAsync(long hostId, string comment, bool includeValues, string pathToSaveFile, CancellationToken ct)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["hostId"] = hostId.ToString();
            if (!string.IsNullOrWhiteSpace(comment))
                query["comment"] = comment;
            query["includeValues"] = includeValues.ToString();

            if (await TryRunOperationAsync(
                    client => client.PostAsync($"{ImportExportEndpoint}/export/start?{query}", null, ct),
                    pathToSaveFile,
                    null,
                    ct))
                return;

            await SendDownloadAsync(
                client => client.GetAsync($"{ImportExportEndpoint}/export-file?{query}", HttpCompletionOption.ResponseHeadersRead, ct),
                pathToSaveFile,
                LongRunningClient,
                ct);
        }

        public async Task UploadExportFileAsync(string uploadFilePath, CancellationToken ct, Progress<int>? progress = null)
        {
            var (uploadId, totalChunks) = await UploadLargeFileAsync(uploadFilePath, ct, progress);

            var data = new
            {
                UploadId = uploadId,
                TotalChunks = totalChunks,
                FileName = Path.GetFileName(uploadFilePath),
            };

            await SendAsync(client => client.PostAsJsonAsync("api/import-export/upload-upload", data, ct), LongRunningClient, ct);
        }

        public async Task UploadDataFileAsync(string uploadFilePath, string nodePath, string name, CancellationToken ct = default, Progress<int>? progress = null)
        {
            var (uploadId, totalChunks) = await UploadLargeFileAsync(uploadFilePath, ct, progress);

            var data = new
            {
                UploadId = uploadId,
                TotalChunks = totalChunks,
                FileName = Path.GetFileName(uploadFilePath),
                NodePath = nodePath,
                Name = name
            };

            await SendAsync(client => client.PostAsJsonAsync($"{UploadEndpoint}/upload-datafile", data, ct), LongRunningClient, ct);
        }

        public async Task ImportExportFileAsync(
            string importFilePath,
            ImportActionEnum importAction,
            long? sourceId,
            NodeHost target,
            string? sourceName = null,
            CancellationToken ct = default,
            Progress<int>? progress = null)
        {
            if (!sourceId.HasValue || !target.Id.HasValue)
                throw new ArgumentNullException(nameof(sourceId), "An error occurred with node selection on import.");

            var (uploadId, totalChunks) = await UploadLargeFileAsync(importFilePath, ct, progress);

            var data = new
            {
                UploadId = uploadId,
                TotalChunks = totalChunks,
                FileName = importFilePath,
                Action = importAction,
                SourceId = sourceId,
                TargetId = target.Id,
                SourceName = sourceName
            };

            await SendAsync(client => client.PostAsJsonAsync($"{ImportExportEndpoint}/import-upload", data, ct), LongRunningClient, ct);
        }

        public async Task<(string UploadId, int TotalChunks)> UploadLargeFileAsync(string uploadFilePath, CancellationToken ct, IProgress<int>? progress = null)
        {
            string uploadId = Guid.NewGuid().ToString();

            var fileInfo = new FileInfo(uploadFilePath);

            int chunkSize = 1 * 1024 * 1024 * 50;
            int totalChunks = (int)Math.Ceiling((double)fileInfo.Length / chunkSize);
            var semaphore = new SemaphoreSlim(4); // max 4 parallel uploads

            int completedChunks = 0;
            List<Task> uploadTasks = new();

            for (int chunkIndex = 0; chunkIndex < totalChunks; chunkIndex++)
            {
                int currentIndex = chunkIndex; // capture loop variable
                uploadTasks.Add(Task.Run(async () =>
                {
                    await semaphore.WaitAsync(ct);
                    try
                    {
                        long start = (long)currentIndex * chunkSize;
                        long remaining = fileInfo.Length - start;
                        int bytesToRead = (int)Math.Min(chunkSize, remaining);

                        using var fs = new FileStream(uploadFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        fs.Seek(start, SeekOrigin.Begin);

                        byte[] buffer = new byte[bytesToRead];
                        for (int read = 0, n; read < bytesToRead; read += n) if ((n = await fs.ReadAsync(buffer, read, bytesToRead - read, ct)) == 0) throw new EndOfStreamException();

                        using var content = new MultipartFormDataContent();
                        content.Add(new StringContent(uploadId), "uploadId");
                        content.Add(new StringContent(currentIndex.ToString()), "chunkIndex");
                        content.Add(new ByteArrayContent(buffer), "chunk", "chunk");

                        HttpResponseMessage response =
                            await LongRunningClient.PostAsync($"{UploadEndpoint}/chunk", content, ct);
                        response.EnsureSuccessStatusCode();

                        // Update progress safely
                        int c = Interlocked.Increment(ref completedChunks);
                        progress?.Report((int)((double)c / totalChunks * 100));
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }, ct));
            }

            await Task.WhenAll(uploadTasks);

            return (uploadId, totalChunks);
        }

        /// <summary>
        /// Starts a server-side operation, reports its progress and fetches the produced file.
        /// Returns <c>false</c> when the server does not know the operations endpoint, so the caller
        /// can use the old single-request path instead.
        /// </summary>
        private async Task<bool> TryRunOperationAsync(
            Func<HttpClient, Task<HttpResponseMessage>> start,
            string? downloadPath,
            IProgress<int>? progress,
            CancellationToken ct,
            IProgress<int>? downloadProgress = null)
        {
            Guid id;
            using (var startResponse = await start(DefaultClient))
            {
                if (startResponse.StatusCode == HttpStatusCode.NotFound)
                    return false; //old server: it executes the action in one request

                if (startResponse.StatusCode == HttpStatusCode.Conflict)
                {
                    //another operation owns the single slot; retrying from here cannot help
                    var busyMessage = await startResponse.Content.ReadAsStringAsync();
                    throw new OperationInProgressException(
                        string.IsNullOrWhiteSpace(busyMessage) ? "Another backup, export or restore is in progress." : busyMessage);
                }

                await ThrowIfErrorAsync(startResponse, ct);
                var started = await startResponse.Content.ReadFromJsonAsync<OperationStarted>(ct)
                    ?? throw new InvalidOperationException("The server did not return an operation id.");
                id = started.Id;
            }

            // Once the server no longer knows the operation (a restart dropped it) or the session
            // is gone, cancelling it would answer 404/401 again and only muddy the reported cause.
            bool serverForgot = false;
            try
            {
                await WaitForOperationAsync(id, progress, () => serverForgot = true, ct);

                if (downloadPath != null)
                {
                    await SendDownloadAsync(
                        client => client.GetAsync($"{OperationsEndpoint}/{id}/file", HttpCompletionOption.ResponseHeadersRead, ct),
                        downloadPath,
                        LongRunningClient,
                        ct,
                        downloadProgress);
                    // The produced file lives next to the operation, so the retrieval already removed
                    // both - nothing is left to cancel or clean up.
                    serverForgot = true;
                }
            }
            catch (Exception ex) when (!serverForgot && ex is not OperationConnectionLostException)
            {
                // The operation will not complete for this client: ask the server to stop it and
                // free its single operation slot.
                await TryCancelOperationAsync(id);
                throw;
            }

            if (!serverForgot)
                await TryCancelOperationAsync(id);
            return true;
        }

        /// <summary>
        /// Polls until the operation succeeded, failed or got cancelled. A server that refuses or
        /// drops status answers is normal while it rebuilds itself, so transient failures are
        /// retried; only a missing operation or a vanished session ends the wait early, and a
        /// connection that stays down for the whole grace period raises
        /// <see cref="OperationConnectionLostException"/>.
        /// </summary>
        private async Task WaitForOperationAsync(Guid id, IProgress<int>? progress, Action serverForgot, CancellationToken ct)
        {
            var lastAnswerAt = Environment.TickCount;
            while (true)
            {
                var status = await TryGetOperationStatusAsync(id, serverForgot, ct);
                if (status is not null)
                {
                    lastAnswerAt = Environment.TickCount;
                    progress?.Report(status.Percent);

                    if (status.State == "Succeeded")
                        return;
                    if (status.State == "Failed")
                        throw new InvalidOperationException(status.Error ?? "The operation failed.");
                    if (status.State != "Running")
                        throw new InvalidOperationException("The server reported an unknown operation state.");
                }
                else if (TimeSpan.FromMilliseconds(Environment.TickCount - lastAnswerAt) >= OperationUnreachableLimit)
                {
                    throw new OperationConnectionLostException();
                }

                await Task.Delay(OperationPollInterval, ct);
            }
        }

        /// <summary>
        /// Asks for the operation status, giving up on the connection after
        /// <see cref="OperationPollTimeout"/>. A dropped or stalled connection returns <c>null</c>
        /// so the caller keeps polling until the server answers again; only a clear answer
        /// (operation gone, session gone) ends the wait early via <paramref name="serverForgot"/>.
        /// </summary>
        private async Task<OperationStatus?> TryGetOperationStatusAsync(Guid id, Action serverForgot, CancellationToken ct)
        {
            using var pollCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            pollCts.CancelAfter(OperationPollTimeout);

            try
            {
                HttpResponseMessage response;
                try
                {
                    response = await DefaultClient.GetAsync($"{OperationsEndpoint}/{id}", pollCts.Token);
                }
                catch (HttpRequestException)
                {
                    return null;
                }

                using (response)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                            serverForgot();
                            throw new InvalidOperationException("The server restarted during the operation.");
                        case HttpStatusCode.Unauthorized:
                            serverForgot(); //the session is gone, nothing left to cancel
                            throw new UnauthorizedAccessException("The session ended while waiting for the operation to finish.");
                        case HttpStatusCode.BadGateway:
                        case HttpStatusCode.ServiceUnavailable:
                        case HttpStatusCode.GatewayTimeout:
                            return null;
                    }
                    await ThrowIfErrorAsync(response, pollCts.Token);
                    return await response.Content.ReadFromJsonAsync<OperationStatus>(pollCts.Token);
                }
            }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested)
            {
                return null;
            }
        }

        /// <summary>
        /// Best-effort cancellation of a server operation on a short timeout. Cancelling an already
        /// finished or forgotten operation is harmless, and none of this may hide the error that
        /// triggered it.
        /// </summary>
        private async Task TryCancelOperationAsync(Guid id)
        {
            try
            {
                using var cts = new CancellationTokenSource(CancelOperationTimeout);
                using var response = await DefaultClient.DeleteAsync($"{OperationsEndpoint}/{id}", cts.Token);
            }
            catch (HttpRequestException) { }
            catch (OperationCanceledException) { }
        }

        public async Task<Stream> GetMediaFileAsync(long nodeId)
        {
            using var response = await LongRunningClient.GetAsync($"api/media/get-file/{nodeId}");
            response.EnsureSuccessStatusCode();

            // Open a new MemoryStream, copy the downloaded stream into it,
            // then return the memory stream rather than the downloaded stream.
            MemoryStream ms = new MemoryStream();
            await response.Content.CopyToAsync(ms);
            ms.Position = 0;
            return ms;
        }

        public async Task SetMediaFileAsync(long nodeId, Stream mems)
        {
            if (mems.CanSeek)
            {
                mems.Position = 0;
            }

            var content = new StreamContent(mems);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            if (mems.CanSeek)
            {
                content.Headers.ContentLength = mems.Length;
            }

            var response = await LongRunningClient.PutAsync($"api/media/set-file/{nodeId}", content);
            response.EnsureSuccessStatusCode();
        }

        public async Task<bool> ToggleMessagingAsync()
        {
            return await SendAsync<bool>(client => client.PostAsync($"api/server/toggle-messaging", null), DefaultClient, CancellationToken.None);
        }

        public async Task<List<BlocklistDto>> GetDatabaseBlocklistAsync(CancellationToken ct)
        {
            var response = await DefaultClient.GetAsync("api/blocklist", ct);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<List<BlocklistDto>>(JsonOptions, ct);
        }

        /// <summary>
        /// Fetches blocklist entries not yet marked as seen. An empty list means nothing new.
        /// Throws on transport/HTTP errors.
        /// </summary>
        public async Task<List<BlocklistDto>> GetUnseenBlocklistAsync(CancellationToken ct)
        {
            var response = await DefaultClient.GetAsync("api/blocklist/unseen", ct);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<List<BlocklistDto>>(JsonOptions, ct) ?? new List<BlocklistDto>();
        }

        public async Task MarkBlocklistSeenAsync(long lastSeenId, CancellationToken ct)
        {
            var response = await DefaultClient.PostAsJsonAsync("api/blocklist/seen", lastSeenId, JsonOptions, ct);
            response.EnsureSuccessStatusCode();
        }

        public async Task PostToDatabaseBlocklistAsync(IPAddress ipAddress, CancellationToken ct)
        {
            var response = await DefaultClient.PostAsJsonAsync("api/blocklist", ipAddress, JsonOptions, ct);
            response.EnsureSuccessStatusCode();
        }

        public async Task DeleteDatabaseBlocklistAsync(IEnumerable<long> ids, CancellationToken ct)
        {
            var idList = ids.ToList();
            if (idList.Count == 0)
                return;

            var queryString = "?" + string.Join("&", idList.Select(id => $"ids={id}"));
            var response = await DefaultClient.DeleteAsync($"api/blocklist{queryString}", ct);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Asks the server to match the source KNX status addresses to their target counterparts.
        /// Uses the long running client on purpose: a single matching call can take minutes, and
        /// the token drives cancellation.
        /// </summary>
        public async Task<KnxImportMappingResponse> MatchKnxStatusAddressesAsync(KnxImportMappingRequest request, CancellationToken ct)
        {
            const string route = "/api/ai/match-knx-devices";

            using var response = await LongRunningClient.PostAsJsonAsync(route, request, JsonOptions, ct);

            //non-standard status used when the client cancelled mid-call
            if ((int)response.StatusCode == 499)
                throw new OperationCanceledException(ct);

            await ThrowIfErrorAsync(response, ct);
            return await response.Content.ReadFromJsonAsync<KnxImportMappingResponse>(JsonOptions, ct);
        }

        public async Task<List<UpdateData>> GetPullRequestBuildsAsync(CancellationToken ct)
        {
            var response = await DefaultClient.GetAsync("api/updates/get-pull-request-builds", ct);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<List<UpdateData>>(ct);
        }

        public async Task<string?> GetRevertVersionAsync(CancellationToken ct)
        {
            var response = await DefaultClient.GetAsync("api/updates/revert-version", ct);
            if (!response.IsSuccessStatusCode)
                return null;

            return await response.Content.ReadFromJsonAsync<string>(ct);
        }

        public async Task RevertToPreviousVersionAsync(string version, CancellationToken ct)
        {
            var response = await DefaultClient.PostAsync($"api/updates/revert?version={Uri.EscapeDataString(version)}", null, ct);
            response.EnsureSuccessStatusCode();
        }

        // Shared helpers

        /// <summary>
        /// Executes an HTTP request and ensures success. This is used for simple requests that do not return content.
        /// </summary>
        /// <param name="request">The request to execute on the given client</param>
        /// <param name="client">Default represents DefaultClient, while LongRunningClient is used for requests that may take longer than the timeout of the default client.</param>
        /// <param name="ct"></param>
        /// <returns></returns>
        protected async Task SendAsync(Func<HttpClient, Task<HttpResponseMessage>> request, HttpClient client, CancellationToken ct)
        {
            using var response = await request(client);

            await ThrowIfErrorAsync(response, ct);
        }

        /// <summary>
        /// Executes an HTTP request and deserializes the response based on the Content-Type header.
        /// Supports both JSON and binary responses.
        /// </summary>
        /// <param name="request">The request to execute on the given client</param>
        /// <param name="client">Default represents DefaultClient, while LongRunningClient is used for requests that may take longer than the timeout of the default client.</param>
        /// <param name="ct"></param>
        /// <typeparam name="TResponse">The type to deserialize the response to</typeparam>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Handles unsupported Content-Types.</exception>
        protected async Task<TResponse?> SendAsync<TResponse>(Func<HttpClient, Task<HttpResponseMessage>> request, HttpClient client, CancellationToken ct)
        {
            using var response = await request(client);

            await ThrowIfErrorAsync(response, ct);

            var contentType = response.Content.Headers.ContentType?.MediaType;
            // Handle binary responses (byte[])
            if (contentType == "application/octet-stream")
            {
                Stream responseStream = await response.Content.ReadAsStreamAsync();
                Exception deserializationError = null;
                TResponse deserializedObject = default;

                try
                {
                    deserializedObject = await NorsavanSerializer.DeserializeStreamAsync<TResponse>(responseStream, ct);
                }
                catch (Exception ex)
                {
                    deserializationError = ex;
                }

                if (responseStream != null)
                    responseStream.Dispose();

                if (deserializationError != null)
                {
                    throw deserializationError;
                }

                return deserializedObject;

            }
            else if (contentType?.Contains("application/json") == true)
            {
                var json = await response.Content.ReadAsStringAsync();

                return NorsavanSerializer.Deserialize<TResponse>(json);
            }


            throw new InvalidOperationException($"Unsupported content type '{contentType}' for {typeof(TResponse).Name}");
        }

        protected async Task SendDownloadAsync(
            Func<HttpClient, Task<HttpResponseMessage>> request,
            string destinationPath,
            HttpClient client,
            CancellationToken ct,
            IProgress<int>? progress = null)
        {
            // Download into a temporary file and only move it over the target once the stream
            // completed. A connection that drops mid-download must not leave a truncated file
            // behind that looks like a finished one.
            string tempPath = destinationPath + ".tmp";
            try
            {
                using (var response = await request(client))
                {
                    await ThrowIfErrorAsync(response, ct);

                    var responseStream = await response.Content.ReadAsStreamAsync();
                    try
                    {
                        using var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true);
                        await CopyWithIdleTimeoutAsync(responseStream, fileStream, response.Content.Headers.ContentLength, progress, ct);
                    }
                    finally
                    {
                        if (responseStream != null)
                            responseStream.Dispose();
                    }

                    var directory = Path.GetDirectoryName(destinationPath);
                    if (directory != null && !Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    if (File.Exists(destinationPath))
                        File.Delete(destinationPath);
                    File.Move(tempPath, destinationPath);
                }
            }
            finally
            {
                CleanupFile(tempPath);
            }
        }

        /// <summary>
        /// Copies the download and gives up on a stalled connection instead of letting it hang.
        /// The transfer has no total time limit on purpose: a healthy download keeps sending data
        /// and resets the idle timer each time. Only a stream that goes silent times out.
        /// </summary>
        private async Task CopyWithIdleTimeoutAsync(Stream source, Stream destination, long? totalBytes, IProgress<int>? progress, CancellationToken ct)
        {
            var buffer = new byte[81920];
            long receivedBytes = 0;
            var lastPercent = -1;

            using var idle = CancellationTokenSource.CreateLinkedTokenSource(ct);
            while (true)
            {
                idle.CancelAfter(DownloadIdleTimeout);

                int read;
                try
                {
                    read = await source.ReadAsync(buffer, 0, buffer.Length, idle.Token);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    throw new TimeoutException($"The server sent no data for {DownloadIdleTimeout.TotalSeconds:0} seconds, so the download was stopped.");
                }

                if (read == 0)
                    break;

                await destination.WriteAsync(buffer, 0, read, ct);
                receivedBytes += read;

                if (progress != null && totalBytes is > 0)
                {
                    var percent = (int)Math.Min(100, receivedBytes * 100 / totalBytes.Value);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        progress.Report(percent);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the given response has a success status code. If not, it reads the response content
        /// and throws a custom exception with the error message.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="ct"></param>
        /// <exception cref="HttpException"></exception>
        private async Task ThrowIfErrorAsync(HttpResponseMessage response, CancellationToken ct)
        {
            if (response.IsSuccessStatusCode)
                return;

            var content = await response.Content.ReadAsStringAsync();
            string? incomingMediaType = response.Content.Headers.ContentType?.MediaType;

            if (incomingMediaType == "application/json" || incomingMediaType == "application/problem+json")
            {
                string message = "An error occurred while sending request.";
                try
                {
                    var problemDetails = System.Text.Json.JsonSerializer.Deserialize<ProblemDetails>(content);
                    if (problemDetails?.Title != null)
                        message += " " + problemDetails.Title;
                }
                catch (JsonException) { }

                throw new System.Web.HttpException((int)response.StatusCode, message);
            }
            else
            {
                throw new System.Web.HttpException((int)response.StatusCode, content);
            }
        }

        private static void CleanupFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch
            {
                // Best effort only; never let cleanup hide the original transfer error.
            }
        }

        private static readonly TimeSpan CancelOperationTimeout = TimeSpan.FromSeconds(5);

        private static readonly JsonSerializerOptions JsonOptions = NorsavanSerializer.GetOptions(NORSAVANSerializerContextEnum.Default);
        private sealed record OperationStarted(Guid Id);
        private sealed record OperationStatus(string State, int Percent, string? Error);
    }
}
