using SIPSorcery.Net;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelviLix.Services.WebRTC
{
    public class PushDataBase
    {
        private readonly ManualResetEvent mResume = new ManualResetEvent(false);
        public string Name;
        public int DataLength;
        public bool Completed
        {
            get
            {
                return mStreamSender?.IsCompleted ?? false;
            }
        }

        private Task mStreamSender;
        private CancellationTokenSource mCancel;
        public void Push(RTCDataChannel channel, object comm, byte[] data)
        {
            if (channel == null || comm == null) 
                return;

            // first signal about the stream
            channel.send(Helpers.Serialization.JSSer.Serialize(comm));
            int incomingOffset = 0;
            byte[] outboundBuffer = new byte[65536];

            mCancel = new CancellationTokenSource();
            
            // then start to stream it
            mStreamSender = Task.Run(() =>
            {
                try
                {
                    while (!mCancel.IsCancellationRequested && incomingOffset < data.Length)
                    {
                        int chunkSize = Math.Min(outboundBuffer.Length, data.Length - incomingOffset);
                        Buffer.BlockCopy(data, incomingOffset, outboundBuffer, 0, chunkSize);
                        incomingOffset += chunkSize;
                        if (chunkSize < outboundBuffer.Length)
                        {
                            byte[] lastChunk = new byte[chunkSize];
                            Buffer.BlockCopy(outboundBuffer, 0, lastChunk, 0, chunkSize);
                            mResume.Reset();
                            channel.send(lastChunk);
                            mResume.WaitOne(5000);
                        }
                        else
                        {
                            mResume.Reset();
                            channel.send(outboundBuffer);
                            mResume.WaitOne(5000);
                        }
                    }
                }
                catch (Exception)
                {
                    // ignored any exception
                }
            });
        }

        public void Resume()
        {
            mResume.Set();
        }
    }
}
