/*
 * Parses a raw HTTP request head into a method, a route (Url and Name), parameters and lower-cased
 * headers, reads any request body, and writes HTTP responses back. ParseHeaders has to run before
 * ReadContent, because ReadContent relies on the ContentLength that ParseHeaders sets.
 * CurrentContext supplies KeepAlive, ContentType and SetCookie for the response. Each error sender
 * writes a fixed response that closes the connection and clears KeepAlive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace MelviLix.Services.Http
{
    public class HttpRequest : HttpCommandBase
    {
        /// <summary>
        /// OK200 has no blank line at its end, because SendResponse appends more headers and then
        /// the final Eol.
        /// </summary>
        public static string OK200 =>
            "HTTP/1.1 200 OK\r\n"
            + "Connection: keep-alive\r\n";

        public static string Error404NotFound =>
            "HTTP/1.1 404 Not Found\r\n"
            + "Connection: close\r\n\r\n";

        public static string Error401Unauthorized =>
            "HTTP/1.1 401 Unauthorized\r\n"
            + "Connection: close\r\n\r\n";

        public static string Error503ServiceUnavailable =>
            "HTTP/1.1 503 Service Unavailable\r\n"
            + "Connection: close\r\n\r\n";

        public string Url = "";
        public string Name = "";
        public string Type = "";

        public List<string> Parameters = new List<string>();

        public override void ParseHeaders()
        {
            try
            {
                string[] inputs = Encoding.ASCII.GetString(HeaderBuffer, 0, HeaderLength).TrimEnd('\n', '\r').Split(EolSplit, StringSplitOptions.None);
                if (inputs.Length > 0)
                {

                    var ss = inputs[0].Split(' ');
                    Type = ss[0];

                    // A placeholder host is added so that Uri can separate the path from the query
                    // string.
                    var uri = new Uri($"http://localhost{ss[1]}");


                    string[] spl = uri.AbsolutePath.Substring(1).Split('/');

                    int indx = 1;
                    Url = "";
                    Name = spl[0];

                    // For example, "/API/Media/list/5" gives Url "API/Media", Name "list" and
                    // parameters from index 3, which is ["5"]. Any other path uses its first
                    // segment as Name and takes parameters from index 1.
                    if (spl[0] == "API" && spl.Length > 2)
                    {
                        Url += $"{spl[0]}/{spl[1]}";
                        Name = spl[2];
                        indx = 3;
                    }

                    if (spl.Length > indx)
                    {
                        for (int i = indx; i < spl.Length; i++)
                        {
                            Parameters.Add(Uri.UnescapeDataString(spl[i]));
                        }
                    }
                    else
                    {
                        // The query string is used only when the path has no parameter segments.
                        // Values are added in key order, and the "_" key is skipped.
                        var query = HttpUtility.ParseQueryString(uri.Query);
                        foreach (var key in query.AllKeys)
                        {
                            if (key != "_")
                                Parameters.Add(query[key]);
                        }
                    }
                }

                if (inputs.Length > 1)
                {
                    for (int i = 1; i < inputs.Length; i++)
                    {
                        // The line is split only at the first ": ", so a value that contains ": "
                        // stays whole. Lines without ": " are ignored, and a repeated header name
                        // overwrites the earlier value.
                        string[] ss = inputs[i].Split(HeaderSplit, 2, StringSplitOptions.None);
                        if (ss.Length < 2)
                            continue;
                        Headers[ss[0].ToLower()] = ss[1];
                        if (ss[0].ToLower() == "content-length")
                            ContentLength = int.Parse(ss[1]);
                        if (ss[0].ToLower() == "content-type")
                            ContentType = ss[1].ToLower();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Bytes already in Buffer (counted by DataReceived) are written first, then the stream is
        /// read until ContentLength is reached. Null is returned if the stream ends early.
        /// </summary>
        public byte[] ReadContent()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                if (DataReceived > 0)
                    ms.Write(Buffer, 0, DataReceived);
                while (DataReceived < ContentLength)
                {
                    int BytesToRead = Buffer.Length;
                    // The last read is limited so it never goes past the body. For example, with a
                    // 4096-byte Buffer, ContentLength 5000 and DataReceived 4096, it reads 904
                    // bytes.
                    if (DataReceived >= ContentLength - Buffer.Length)
                        BytesToRead = ContentLength - DataReceived;
                    int read = Stream.Read(Buffer, 0, BytesToRead);
                    if (read == 0)
                        return null; //EOF
                    ms.Write(Buffer, 0, read);
                    DataReceived += read;
                }
                return ms.ToArray();
            }
        }
        public void SendResponse(Stream str, Stream data = null, bool cached = false)
        {
            // Only an explicit KeepAlive of false switches the header to "close". A null context
            // keeps "keep-alive".
            string Header = CurrentContext?.KeepAlive == false ? OK200.Replace("keep-alive", "close") : OK200;
            if (data != null && data.Length > 0)
            {
                Header += "Content-Type: " + CurrentContext.ContentType + Eol;
                // The cookie is cleared once it has been written, so it is sent only with one
                // response. It is only sent on responses that have a body.
                if (!string.IsNullOrEmpty(CurrentContext.SetCookie))
                {
                    Header += "Set-Cookie: " + CurrentContext.SetCookie + Eol;
                    CurrentContext.SetCookie = "";
                }
                Header += "Content-Length: " + data.Length.ToString() + Eol;

            }
            else
            {
                Header += "Content-Length: 0" + Eol;
            }
            if (cached)
            {
                // 86400 × 30 = 2,592,000 seconds, which is 30 days.
                int cacheSeconds = 86400 * 30;
                Header += "Cache-Control: " + string.Format("max-age={0}, public", cacheSeconds) + Eol;
            }
            Header += Eol;
            byte[] buffer = Encoding.ASCII.GetBytes(Header);
            str.Write(buffer, 0, buffer.Length);

            if (data != null && data.Length > 0)
            {
                // The body stream is rewound so it is sent in full whatever its current position,
                // and it is disposed once it has been copied.
                using (data)
                {
                    data.Position = 0;
                    data.CopyTo(str);
                }
            }
        }

        public static string Eol = "\r\n";
        public static string[] HeaderSplit = { ": " };
        public static string[] EolSplit = { Eol };

        #region SendCommands

        public void SendOK(Stream stream)
        {
            SendResponse(stream);
        }

        public void SendUnauthorized(Stream stream)
        {
            byte[] buff = Encoding.ASCII.GetBytes(Error401Unauthorized);
            stream.Write(buff, 0, buff.Length);
            // Clearing KeepAlive keeps the context in line with the "Connection: close" header
            // just sent.
            CurrentContext.KeepAlive = false;
        }
        public void SendNotFound(Stream stream)
        {
            byte[] buff = Encoding.ASCII.GetBytes(Error404NotFound);
            stream.Write(buff, 0, buff.Length);
            CurrentContext.KeepAlive = false;
        }

        public void SendUnavailable(Stream stream)
        {
            byte[] buff = Encoding.ASCII.GetBytes(Error503ServiceUnavailable);
            stream.Write(buff, 0, buff.Length);
            CurrentContext.KeepAlive = false;
        }
        #endregion
    }
}
