using MelviLix.Drivers.Common;
using MelviLix.Helpers.Serialization;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace MelviLix.Drivers
{
    /// <summary>
    /// Base class for NORSAVAN NodeDevices that need a HttpClient for the device communication
    /// </summary>
    public abstract class NORSAVANHttpClient : IDriver
    {
        public NodeBaseDevice Device;
        public HttpClientHandler Handler;
        public HttpClient HttpClient;

        public abstract string BaseUri { get; }
        public virtual string DefaultAcceptHeader { get { return ""; } }
        public virtual TimeSpan Timeout { get { return new TimeSpan(0, 0, 0, 10); } }
        public virtual NetworkCredential Credentials { get { return new NetworkCredential(); } }
        public virtual string UserAgent { get { return ""; } }

        protected NORSAVANHttpClient(NodeBaseDevice device)
        {
            this.Device = device;
        }

        /// <summary>
        /// Create a temporary HttpClient and get the bytes with the specified params
        /// </summary>
        /// <param name="url">Url to call</param>
        /// <param name="param">NameValueCollection with keys/values</param>
        /// <param name="cred">NetworkCredentials if needed</param>
        /// <returns>byte[] if successful</returns>
        public static async Task<byte[]> GetBytesAsync(string url, NameValueCollection param = null, NetworkCredential cred = null)
        {
            try
            {
                HttpClientHandler httpClientHandler = new HttpClientHandler() { };
                httpClientHandler.Credentials = cred;

                using (var httpClient = new HttpClient(httpClientHandler))
                {
                    httpClient.Timeout = new TimeSpan(0, 0, 0, 5);
                    if (param != null)
                    {
                        url = url + "?" + ToQuery(param);
                    }

                    HttpResponseMessage resp = await httpClient.GetAsync(url);
                    if (resp.IsSuccessStatusCode)
                    {
                        var data = await resp.Content.ReadAsByteArrayAsync();
                        return data;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Initialize driver, starts background jobs
        /// </summary>
        public async Task ConnectAsync()
        {
            Handler = new HttpClientHandler() { Credentials = Credentials, PreAuthenticate = true };
            HttpClient = new HttpClient(Handler);
            if (!String.IsNullOrEmpty(DefaultAcceptHeader))
            {
                HttpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(DefaultAcceptHeader));
            }

            HttpClient.BaseAddress = new Uri(BaseUri);
            HttpClient.Timeout = Timeout;
            if (!String.IsNullOrEmpty(UserAgent))
            {
                HttpClient.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
            }
            if (!String.IsNullOrEmpty(Credentials.UserName)) //BasicAuth if needed
            {
                var authenticationString = "Basic " + Convert.ToBase64String(UTF8Encoding.Default.GetBytes($"{Credentials.UserName}:{Credentials.Password}"));
                HttpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authenticationString);
            }
            await StartAsync();
        }

        /// <summary>
        /// Stops all backgroundJobs and disposes HttpClient
        /// </summary>
        public async Task DisconnectAsync()
        {
            await StopAsync();
            if (HttpClient != null)
            {
                HttpClient.Dispose();
                HttpClient = null;
            }
        }

        /// <summary>
        /// Called to start all backgroundjobs to read data from device
        /// </summary>
        public virtual Task StartAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called to stop all backgroundjobs that reads data from device
        /// </summary>
        public virtual Task StopAsync()
        {
            ConnectionDropped();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when connection was lost or a non correct call was made. Stops backgroundjobs
        /// </summary>
        protected virtual void ConnectionDropped()
        {
            this.Device.ConnectionDropped();
        }
        /// <summary>
        /// Can be called as soon as a successful request was made to terminate connection lost alarm if needed
        /// </summary>
        protected virtual void ConnectionEstablished()
        {
            this.Device.ConnectionEstablished();
        }
        /// <summary>
        /// Called when a http call fails
        /// </summary>
        /// <param name="message"></param>
        protected void ConnectionError(string message)
        {
            Device.DeviceException(message, null);
            Device.LogDeviceExceptions(false);
            ConnectionDropped();
        }

        /// <summary>
        /// Does a GET request with the specified URL and URL Path.
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">NameValueCollection with keys/values for the request</param>
        /// <returns></returns>
        public async Task<byte[]?> GetAsync(string url, NameValueCollection param = null)
        {
            try
            {
                if (param != null)
                {
                    url = url + "?" + ToQuery(param);
                }

                HttpResponseMessage resp = await HttpClient.GetAsync(url);
                if (resp.IsSuccessStatusCode)
                {
                    var data = await resp.Content.ReadAsByteArrayAsync();
                    ConnectionEstablished();
                    return data;
                }
                else
                {
                    ConnectionError(GetStatusString(resp.StatusCode, "GET", url));
                }
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }

        /// <summary>
        /// Does a GET request with the specified URL and URL Path and returns the content as UTF8 string
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">NameValueCollection with keys/values for the request</param>
        /// <returns></returns>
        public async Task<string> GetStringUTF8Async(string url, NameValueCollection param = null)
        {
            try
            {
                var resp = await GetAsync(url, param);
                if (resp != null)
                {
                    string data = System.Text.Encoding.UTF8.GetString(resp);
                    return data;
                }
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }
        public async Task<HttpResponseMessage?> PostAsync(string url, HttpContent content)
        {
            try
            {
                HttpResponseMessage resp = await HttpClient.PostAsync(url, content);
                if (resp.IsSuccessStatusCode)
                {
                    ConnectionEstablished();
                }
                else
                {
                    ConnectionError(GetStatusString(resp.StatusCode, "POST", url));
                }
                return resp;
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }

        public async Task<HttpResponseMessage?> PutAsync(string url, HttpContent content)
        {
            try
            {
                HttpResponseMessage resp = await HttpClient.PutAsync(url, content);
                if (resp.IsSuccessStatusCode)
                {
                    ConnectionEstablished();
                }
                else
                {
                    ConnectionError(GetStatusString(resp.StatusCode, "PUT", url));
                }
                return resp;
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }

        private static string ToQuery(NameValueCollection param)
        {
            return string.Join("&", param.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(param[k] ?? "")));
        }

        public string GetStatusString(System.Net.HttpStatusCode code, string type, string url)
        {
            return $"{code} ({(int)code}) {type}: {url}";
        }
    }

    /// <summary>
    /// Base class for NORSAVAN NodeDevices that need a HttpClient for the device communication and uses default application/Json Accept Header
    /// </summary>
    public abstract class NORSAVANHttpClientJson : NORSAVANHttpClient
    {
        public override string DefaultAcceptHeader { get { return "application/json"; } }

        protected NORSAVANHttpClientJson(NodeBaseDevice device)
            : base(device)
        {

        }

        /// <summary>
        /// Create temporary HttpClient and post a simple Json Object
        /// </summary>
        /// <param name="url">URL to call</param>
        /// <param name="param">.NET object that will be serialized to Json via Json Serializer</param>
        /// <returns>Return JSON as string, can be null</returns>
        public static async Task<string> Post(string url, object param)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = new TimeSpan(0, 0, 0, 5);
                    HttpResponseMessage resp = await httpClient.PostAsync(url, JsonObjectContent(param));
                    if (resp.IsSuccessStatusCode)
                    {
                        var data = await resp.Content.ReadAsStringAsync();
                        return data;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Serializes a .NET object to Json HttpContent
        /// </summary>
        /// <param name="obj">Object to be serialized</param>
        /// <returns></returns>
        internal static HttpContent JsonObjectContent(object obj)
        {
            return new StringContent(NorsavanSerializer.Serialize(obj, NORSAVANSerializerContextEnum.Default), System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Does a GET request and returns the Json Content as string
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="param">NameValueCollection with keys/values for the request</param>
        /// <returns>Returns JSON as string, can be null</returns>
        public async Task<string> GetJsonAsync(string url, NameValueCollection param = null)
        {
            try
            {
                Device.WriteDebug(DebugLogSourceType.Write, "GET " + url);
                var resp = await GetStringUTF8Async(url, param);
                if (resp != null)
                {
                    Device.WriteDebug(DebugLogSourceType.Read, resp);
                    return resp;
                }
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }

        /// <summary>
        /// Does a POST request and posts the JSON provided as string
        /// Returns the Json Content as string (or null)
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="jsonString">JSON data</param>
        /// <returns>Returns JSON as string, can be null</returns>
        public async Task<string> PostJsonAsync(string url, string jsonString)
        {
            try
            {
                Device.WriteDebug(DebugLogSourceType.Write, "POST " + url + " " + jsonString);
                HttpContent content = null;
                if (!String.IsNullOrEmpty(jsonString))
                {
                    content = new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json");
                }
                var resp = await (await PostAsync(url, content))?.Content?.ReadAsByteArrayAsync();
                string respString = System.Text.Encoding.UTF8.GetString(resp);
                Device.WriteDebug(DebugLogSourceType.Read, respString);
                return respString;
            }
            catch (Exception ex)
            {
                ConnectionError("[ErrorConnecting]");
            }
            return null;
        }

        public async Task PutJsonStringAsync(string url, string jsonString)
        {
            Device.WriteDebug(DebugLogSourceType.Write, "PUT " + url + " " + jsonString);
            await PutAsync(url, new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json"));
        }

        public async Task PostObjectAsync(string url, object param)
        {

            await PostAsync(url, JsonObjectContent(param));
        }
        public async Task PutObjectAsync(string url, object param)
        {

            await PutAsync(url, JsonObjectContent(param));
        }
    }
}
