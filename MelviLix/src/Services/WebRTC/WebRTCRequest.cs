/*
 * Carries one request over a data channel and handles its payload in both directions. Name, Post,
 * DataLength and Finished travel as JSON, while the stream and callback fields are JsonIgnore and
 * exist only in process. A waiting caller blocks in WaitFinished on mResponseStreamEndEvent, which
 * the OnResponseStream methods signal. On the receiving side, Init and OnDataMessage collect
 * uploaded chunks until DataLength bytes have arrived. SendResult sends a JSON header and then
 * streams the payload in 64 KB chunks on a background task, pausing after each full chunk until
 * Resume is called or five seconds pass.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Helpers.Serialization;
using Newtonsoft.Json;
using SIPSorcery.Net;

namespace MelviLix.Services.WebRTC
{
    public class WebRTCRequest
    {
        public string Name { get; set; }

        public string Post { get; set; }

        public long DataLength { get; set; }

        [JsonIgnore]
        public Action ResumeStream;

        /// <summary>
        /// Sendign stream from client to server, or reverse
        /// </summary>
        [JsonIgnore]
        public Stream UploadStream;

        /// <summary>
        /// Used only on server side
        /// </summary>
        [JsonIgnore]
        public Stream UploadedStream;

        /// <summary>
        /// Used only on server side
        /// </summary>
        [JsonIgnore]
        public Action UploadedStreamEnd;

        [JsonIgnore]
        public Stream ResponseStream;

        public bool Finished { get; set; }

        #region Sending data to Session

        public void SetPost(string post)
        {
            Post = post;
        }

        /// <summary>
        /// DataLength comes from stream.Length, so the stream must support Length; a null stream
        /// leaves the earlier DataLength unchanged.
        /// </summary>
        public void SetData(Stream stream)
        {
            UploadStream = stream;
            if (stream != null)
                DataLength = stream.Length;
        }

        #endregion

        #region Receiving data from Session

        /// <summary>
        /// Rewinds the received stream to position 0, marks the request finished and wakes the
        /// waiter in WaitFinished.
        /// </summary>
        public void OnResponseStream(WebRTCResponse response)
        {
            ResponseStream = response.Stream;
            if (ResponseStream != null)
                ResponseStream.Position = 0;
            Finished = true;
            mResponseStreamEndEvent.Set();
        }

        /// <summary>
        /// request exist on substrate so it can be received stream right now.
        /// </summary>
        public void OnResponseStreamSet()
        {
            // Signals without setting Finished, so WaitFinished resets the event, calls
            // ResumeStream and waits again.
            mResponseStreamEndEvent.Set();
        }

        /// <summary>
        /// Nocontent, data was stored on substrate, but stream was not delivered i.e. Image request.
        /// </summary>
        public void OnResponseStreamSetNoData()
        {
            Finished = true;
            mResponseStreamEndEvent.Set();
        }

        private readonly ManualResetEvent mResponseStreamEndEvent = new ManualResetEvent(false);

        /// <summary>
        /// Returns true only when a signal arrives and Finished is set. Each signal without
        /// Finished starts another round of reset, ResumeStream and a wait of at most 5000 ms, so
        /// only the first wait uses the caller's timeout. For example, with a timeout of 15000, no
        /// signal within 15 s returns false.
        /// </summary>
        private bool WaitFinished(int timeout)
        {
            var signaled = mResponseStreamEndEvent.WaitOne(timeout);
            while (!Finished && signaled)
            {
                // The reset comes before ResumeStream so that the next WaitOne waits for a fresh
                // signal and does not return at once on the old one.
                mResponseStreamEndEvent.Reset();
                ResumeStream?.Invoke();
                signaled = mResponseStreamEndEvent.WaitOne(5000);
            }
            return signaled;
        }

        public Stream WaitStream(int timeout = 15000)
        {
            if (WaitFinished(timeout))
                return ResponseStream;
            return null;
        }

        /// <summary>
        /// Returns null on timeout or when no stream arrived. Disposing the reader also disposes
        /// ResponseStream, so the text can be read only once.
        /// </summary>
        public string WaitResult(int timeout = 15000)
        {
            if (!WaitFinished(timeout))
                return null;
            if (ResponseStream == null)
                return null;
            using (StreamReader sr = new StreamReader(ResponseStream))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Deserialises the JSON stream into T, and returns default(T) on timeout or when the
        /// response had no stream.
        /// </summary>
        public T WaitResult<T>(int timeout = 15000)
        {
            if (!WaitFinished(timeout))
                return default(T);
            if (ResponseStream != null)
                return (T)JSSer.DeserializeStream(ResponseStream, typeof(T));
            return default(T);
        }

        #endregion

        #region Uploading to server

        /// <summary>
        /// Gate that the sender task waits on after each full chunk; Resume opens it.
        /// </summary>
        private readonly ManualResetEvent mResume = new ManualResetEvent(false);

        private Task mStreamSender;

        private CancellationTokenSource mCancel;

        /// <summary>
        /// Must run before OnDataMessage on the receiving side, because UploadedStream is null
        /// until then and the null-conditional writes are skipped.
        /// </summary>
        public void Init()
        {
            UploadedStream = new MemoryStream();
        }

        /// <summary>
        /// When uploading to Server
        /// </summary>
        /// <param name="bytes"></param>
        public void OnDataMessage(byte[] bytes)
        {
            // Chunks are accepted only when the header declared a positive DataLength, and
            // completion needs the write position to equal DataLength exactly. For example,
            // DataLength 100000 with chunks of 65536 and 34464 bytes fires UploadedStreamEnd after
            // the second chunk, with the stream rewound to 0.
            if (DataLength > 0)
            {
                UploadedStream?.Write(bytes, 0, bytes.Length);
                if (UploadedStream?.Position == DataLength)
                {
                    UploadedStream.Position = 0;
                    UploadedStreamEnd?.Invoke();
                }
            }
        }

        /// <summary>
        /// also used when download to server
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="comm"></param>
        /// <param name="stream"></param>
        public void SendResult(RTCDataChannel channel, object comm, Stream stream)
        {
            if (channel == null || comm == null)
                return;
            // The header goes first so the receiver learns DataLength before any binary chunk.
            channel.send(JSSer.Serialize(comm));
            if (stream == null)
                return;
            stream.Position = 0;

            var buff = new byte[1024 * 64];
            mCancel = new CancellationTokenSource();
            mStreamSender = Task.Run(() =>
            {
                try
                {
                    while (!mCancel.IsCancellationRequested)
                    {
                        var read = stream.Read(buff, 0, buff.Length);
                        if (read == 0)
                            break;
                        // A full buffer may be followed by more data, so the task waits for a
                        // Resume from the peer, or for five seconds, before it reads again. A
                        // stream that is an exact multiple of 64 KB ends on a read of 0, and no
                        // empty chunk is sent.
                        if (read == buff.Length)
                        {
                            mResume.Reset();
                            channel.send(buff);
                            mResume.WaitOne(5000);
                        }
                        else if (read < buff.Length)
                        {
                            // A short read is the final chunk. It is copied into an array of exact
                            // size so that no leftover buffer bytes go out; for example, 100000
                            // bytes are sent as 65536 and then 34464.
                            var sbuff = new byte[read];
                            Array.Copy(buff, 0, sbuff, 0, read);

                            channel.send(sbuff);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The stream is disposed however the loop ends, so callers must not reuse it
                    // after SendResult.
                    stream.Dispose();
                }
            });
        }

        public void Resume()
        {
            mResume.Set();
        }

        #endregion
    }
}
