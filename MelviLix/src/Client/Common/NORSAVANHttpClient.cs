/*
 * Wraps one HttpClient bound to a server base URL and offers JSON GET and POST calls, stream
 * downloads and a streamed PUT upload against paths relative to that URL. The constructor builds
 * the full base URL, then CreateClient sets up a handler with the caller's certificate callback
 * and automatic cookies turned off. Session state is kept by hand: PostAsync<T> copies the first
 * Set-Cookie value into mCookie and into the client's default Cookie header, and Upload carries it
 * onto its own short-lived client. Most blocking methods run an async counterpart on the thread
 * pool and wait for it.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Helpers.Serialization;

namespace MelviLix.Client.Common;

public class NORSAVANHttpClient
{
    public HttpClient HttpClient;

    private readonly string mSite;
    private readonly string mUrl;

    private string mCookie;
    public string Cookie => mCookie;

    private readonly Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> mCertValidator = (_, _, _, _) => true;


    public NORSAVANHttpClient(string site, string url, Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool>? certValidator = null, int timeout = 60, bool keepAlive = false)
    {
        mSite = site;
        mUrl = mSite + url;

        // Must be assigned before CreateClient runs on the next line, because the handler reads
        // mCertValidator when it is built.
        mCertValidator = certValidator;

        HttpClient = CreateClient(mUrl, timeout, keepAlive);
    }



    /// <summary>
    /// Timeout is in seconds, so new TimeSpan(0, 0, 0, 60) is one minute. UseCookies is off, so the
    /// handler neither stores nor sends cookies and the Cookie header is managed manually instead.
    /// </summary>
    private HttpClient CreateClient(string url, int timeout = 60, bool keepalive = false)
    {

        var handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = mCertValidator,
            UseCookies = false
        };
        var wwwClient = new HttpClient(handler)
        {
            BaseAddress = new Uri(url),
            Timeout = new TimeSpan(0, 0, 0, timeout)
        };

        wwwClient.DefaultRequestHeaders.Accept.Clear();
        wwwClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        if (keepalive)
        {
            wwwClient.DefaultRequestHeaders.Connection.Add("keep-alive");
        }

        wwwClient.DefaultRequestHeaders.ConnectionClose = false;
        // Without an Expect: 100-continue header, POST and PUT bodies are sent at once rather than
        // after an interim reply from the server.
        wwwClient.DefaultRequestHeaders.ExpectContinue = false;

        return wwwClient;
    }

    /// <summary>
    /// Wrapper to switch between PostAsync and Post.
    /// Make sure to use the same method in the same thread...
    /// </summary>
    /// <param name="function"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    [Obsolete("Use PostAsync instead")]
    public T Post<T>(string function, object param)
    {
        // Task.Run moves the async call off the caller's synchronization context, so blocking on
        // GetResult does not wait for a context the continuation needs.
        return Task.Run(async () => await PostAsync<T>(function, param, CancellationToken.None)).GetAwaiter()
            .GetResult();
    }

    public async Task<T?> PostAsync<T>(string function, object param, CancellationToken cancellationToken)
    {
        // A TaskCanceledException, which HttpClient throws both when the token is cancelled and
        // when the timeout elapses, is swallowed and yields default; any other failure propagates
        // to the caller.
        try
        {
            // Passing mUrl + function builds an absolute URI, so BaseAddress plays no part in
            // resolving it.
            var response = await HttpClient.PostAsync(mUrl + function, ContentJson(param), cancellationToken);

            if (response.Headers.Contains("Set-Cookie"))
            {
                // Only the first Set-Cookie value is kept; it replaces any earlier default Cookie
                // header, so later requests on this client send it, and Upload reads it from
                // mCookie.
                mCookie = response.Headers.GetValues("Set-Cookie")
                    .First();
                HttpClient.DefaultRequestHeaders.Remove("Cookie");
                HttpClient.DefaultRequestHeaders.Add("Cookie", mCookie);
            }

            if (response.IsSuccessStatusCode)
                return await response.Content.ReadFromJsonAsync<T>(NorsavanSerializer.DefaultOptions, cancellationToken);
        }
        catch (TaskCanceledException)
        {
        }

        return default;
    }


    /// <summary>
    /// Wrapper to switch between PostStrAsync and PostStr.
    /// Make sure to use the same method in the same thread...
    /// </summary>
    /// <param name="function"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    [Obsolete("Use PostStrAsync instead")]
    public Stream PostStr(string function, object param)
    {
        return Task.Run(async () => await PostStrAsync(function, param, CancellationToken.None))
            .GetAwaiter()
            .GetResult();
    }


    /// <summary>
    /// Unlike PostAsync&lt;T&gt;, every exception is swallowed and turned into null, and Set-Cookie
    /// headers are ignored.
    /// </summary>
    public async Task<Stream?> PostStrAsync(string function, object param, CancellationToken cancellationToken = default)
    {
        try
        {
            var response = await HttpClient.PostAsync(mUrl + function, ContentJson(param), cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStreamAsync();
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Use PostAsync for new code!
    /// </summary>
    /// <param name="function"></param>
    /// <param name="par"></param>
    [Obsolete("Use PostAsync instead")]
    public void Post(string function, object par)
    {
        Task.Run(async () => await PostAsync(function, par, CancellationToken.None))
            .GetAwaiter()
            .GetResult();
    }

    public async Task PostAsync(string function, object par, CancellationToken cancellationToken)
    {
        var response = await HttpClient.PostAsync(mUrl + function, ContentJson(par), cancellationToken);
        // Throws HttpRequestException on a non-success status instead of returning a value.
        response.EnsureSuccessStatusCode();
    }


    /// <summary>
    /// Use GetAsync for new code!
    /// </summary>
    /// <param name="function"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    [Obsolete("Use GetAsync instead")]
    public T? Get<T>(string function, CancellationToken cancellationToken, NameValueCollection param = null)
    {
        return Task.Run(async () => await GetAsync<T>(function, cancellationToken, param)).GetAwaiter().GetResult();
    }

    public async Task<T?> GetAsync<T>(string function, CancellationToken cancellationToken, NameValueCollection param = null)
    {
        try
        {
            var s = mUrl + function;

            if (param != null)
            {
                // The collection's ToString output is appended after "?" as the query string.
                s = s + "?" + param;
            }

            var response = await HttpClient.GetAsync(s, cancellationToken);

            if (response.IsSuccessStatusCode)
                return await response.Content.ReadFromJsonAsync<T>(NorsavanSerializer.DefaultOptions,
                    cancellationToken);

            return default;
        }
        catch (TaskCanceledException)
        {
            return default;
        }
    }


    /// <summary>
    /// Use GetAsync for new code!
    /// </summary>
    /// <param name="function"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    [Obsolete("Use GetAsync instead")]
    public void Get(string function, NameValueCollection param = null)
    {
        var url = mUrl + function;
        if (param != null) url = url + "?" + param;

        // The response is discarded and its status is not checked; only exceptions from sending
        // the request reach the caller.
        Task.Run(async () => await HttpClient.GetAsync(url))
            .GetAwaiter()
            .GetResult();
    }


    [Obsolete("Use PostAsJsonAsync instead")]
    public static HttpContent ContentJson(object obj)
    {
        // Serializes with NorsavanSerializer into a UTF-8 body with the application/json media
        // type.
        return new StringContent(NorsavanSerializer.Serialize(obj), Encoding.UTF8, "application/json");
    }

    internal static object ResultToObject(string result, Type type)
    {
        return NorsavanSerializer.Deserialize(result, type);
    }

    /// <summary>
    /// Use GetStreamAsync for new code!
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    [Obsolete("Use GetStreamAsync instead")]
    public Stream GetStream(string path)
    {
        return Task.Run(async () => await GetStreamAsync(path, CancellationToken.None)).GetAwaiter().GetResult();
    }

    public async Task<Stream?> GetStreamAsync(string path, CancellationToken cancellationToken)
    {
        try
        {
            // ResponseHeadersRead completes once the headers arrive, so the returned stream reads
            // the body from the connection rather than from a buffered copy. Unlike the other
            // calls, path is relative and resolved against BaseAddress.
            var response =
                await HttpClient.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (response.IsSuccessStatusCode) return await response.Content.ReadAsStreamAsync();
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Use PutAsync for new code!
    /// </summary>
    /// <param name="function"></param>
    /// <param name="param"></param>
    public async Task Upload(string function, Stream param)
    {
        try
        {
            // A separate client with a 300-second timeout serves the upload. It gets the stored
            // cookie by hand because UseCookies is off, and function resolves relative to mUrl.
            using var webClient = CreateClient(mUrl, 300);
            webClient.DefaultRequestHeaders.Add("Cookie", mCookie);
            var content =
                new UploadStreamContent(param);
            (await webClient.PutAsync(function, content)).EnsureSuccessStatusCode();
            // The caller's stream is closed here only after a success status.
            param.Close();
            webClient.Dispose();
        }
        catch (Exception)
        {
            throw;
        }
    }
}
