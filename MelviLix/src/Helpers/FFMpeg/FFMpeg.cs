/*
 * Launches an ffmpeg child process with redirected streams and passes its output bytes and stderr
 * lines to subscribers through events. A static counter, guarded by a lock shared by every
 * instance, caps how many of these processes run at once. A start method reserves a slot, builds
 * an argument string that ends in the output target, and starts RunProcess as the worker task.
 * Output is read from a named pipe server once ffmpeg connects to it, or from stdout when no pipe
 * was created. RunProcess frees the slot when ffmpeg ends, and Stop cancels the reads, kills the
 * process and waits for that cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Helpers.Hardware;

namespace MelviLix.Helpers.FFMpeg
{
    public class FFMpeg
    {
        /// <summary>
        /// 100 KiB (102400 bytes), used for both pipe buffers and for each read buffer.
        /// </summary>
        public const int PipeBufferSize = 1024 * 100;
        /// <summary>
        /// Static, so all instances take the same lock when they check or change
        /// FFMpegLimit.Streamers.
        /// </summary>
        private static readonly object StreamerLock = new object();

        public delegate void DataReceivedDelegate(byte[] data, int length);
        public delegate void StatusReceivedDelegate(string line);
        public delegate void ConnectedDelegate(bool connected);
        /// <summary>
        /// Subscribers get the same read buffer every time, with the count of valid bytes, and the
        /// next read overwrites it, so a handler that keeps data must copy it.
        /// </summary>
        public event DataReceivedDelegate ProcessFrame;
        public event StatusReceivedDelegate ProcessStatus;
        public event ConnectedDelegate Connected;

        /// <summary>
        /// Under Mono the bare name "ffmpeg" is run; otherwise ffmpeg.exe next to the executing
        /// assembly is used. The Process comes back unstarted, with all three standard streams
        /// redirected.
        /// </summary>
        public static Process FFMpegProcess(string arguments, string workingDir = "")
        {
            string executable = "ffmpeg";
            if (!OS.Mono)
            {
                executable = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "ffmpeg.exe";
            }
            return new Process
            {
                StartInfo = new ProcessStartInfo(executable, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = workingDir
                }
            };
        }

        private string mArguments;
        private bool mRunning;
        private NamedPipeServerStream mOutputPipe;
        private NamedPipeServerStream mInputPipe;
        private CancellationTokenSource mToken;
        private string mFolder;
        private bool mInputConnected;
        private Task mWorker;
        private Process mProc;
        /// <summary>
        /// A call while already running does nothing. If the limit is reached it returns silently
        /// and leaves mRunning false. For example, processName "cam" with Streamers going from 2 to
        /// 3 makes pipe "cam3", so ffmpeg gets "-y &lt;arguments&gt; \\.\pipe\cam3", where -y lets
        /// it overwrite without prompting.
        /// </summary>
        public void StartOutputStream(string arguments, string folder, string processName)
        {
            if (!mRunning)
            {
                int streamerNumber;
                lock (StreamerLock)
                {
                    if (FFMpegLimit.Streamers >= FFMpegLimit.Limit)
                    {
                        return;
                    }
                    FFMpegLimit.Streamers += 1;
                    streamerNumber = FFMpegLimit.Streamers;
                }
                mRunning = true;
                var pipeName = processName + streamerNumber.ToString();
                var pipePath = "\\\\.\\pipe\\" + pipeName;
                mArguments = "-y " + arguments + " " + pipePath;
                mFolder = folder;
                // The pipe server is created and waiting before ffmpeg starts, so the process has
                // an endpoint to open. It allows one instance and is asynchronous so the wait does
                // not block.
                mOutputPipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, PipeBufferSize, PipeBufferSize);
                mOutputPipe.BeginWaitForConnection(OnOutputPipeConnected, null);
                mToken = new CancellationTokenSource();
                mWorker = RunProcess();
            }
        }

        /// <summary>
        /// ffmpeg writes to stdout ("pipe:1") here, and no pipe server is made. mOutputPipe
        /// therefore stays null, which is how RunProcess knows to read stdout.
        /// </summary>
        public void StartOutputStreamMono(string arguments, string folder, string processName)
        {
            if (!mRunning)
            {
                lock (StreamerLock)
                {
                    if (FFMpegLimit.Streamers >= FFMpegLimit.Limit)
                    {
                        return;
                    }
                    FFMpegLimit.Streamers += 1;
                }
                mRunning = true;
                var pipePath = "pipe:1";
                mArguments = "-y " + arguments + " " + pipePath;
                mFolder = folder;
                mToken = new CancellationTokenSource();
                mWorker = RunProcess();
            }
        }


        public void StartRecorderStream(string inputstreamarguments, string outputstreamarguments, string folder, string processName)
        {
        }

        /// <summary>
        /// Writes only while mInputConnected is set. The first write that throws clears the flag,
        /// so every later call is dropped.
        /// </summary>
        public void FeedInputStream(byte[] data, int length)
        {
            try
            {
                if (mInputConnected)
                {
                    mInputPipe.Write(data, 0, length);
                }
            }
            catch (Exception)
            {
                mInputConnected = false;
            }
        }

        /// <summary>
        /// Runs when ffmpeg opens the pipe and then starts the read loop. Exceptions are swallowed,
        /// including those from a pipe already closed by RunProcess.
        /// </summary>
        private void OnOutputPipeConnected(IAsyncResult ar)
        {
            try
            {
                mOutputPipe.EndWaitForConnection(ar);
                ProcessPipeStream();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing unless running. Cancel ends the read loops, and Kill ends stderr so
        /// RunProcess leaves its loop. Wait blocks until RunProcess has closed the pipes and
        /// released the slot.
        /// </summary>
        public void Stop()
        {
            Console.WriteLine("Stop ffmpeg");
            if (mRunning)
            {
                mRunning = false;
                mToken?.Cancel();
                try
                {
                    if (!mProc.HasExited)
                    {
                        mProc.Kill();
                    }
                }
                catch (Exception)
                {
                }
                mWorker.Wait();
            }
        }

        /// <summary>
        /// The stdout read starts without being awaited and runs beside the stderr loop.
        /// Cancellation is only checked between lines, so a pending ReadLineAsync ends only when
        /// ffmpeg closes stderr. A failed Start, such as a missing executable, goes to the catch,
        /// and finally still releases the slot.
        /// </summary>
        public async Task RunProcess()
        {
            Console.WriteLine("New ffmpeg: " + FFMpegLimit.Streamers + "/" + FFMpegLimit.Limit + " " + mArguments);
            using (mProc = FFMpegProcess(mArguments, mFolder))
            {
                try
                {
                    mProc.Start();
                    Connected?.Invoke(true);
                    if (mOutputPipe == null)
                    {
                        ProcessStdStream(mProc.StandardOutput.BaseStream);
                    }
                    while (!mToken.IsCancellationRequested)
                    {
                        string line = await mProc.StandardError.ReadLineAsync();
                        if (line == null)
                        {
                            break;
                        }
                        ProcessStatus?.Invoke(line);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ffmpeg error: " + ex.Message);
                    ProcessStatus?.Invoke(ex.Message);
                }
                finally
                {
                    try
                    {
                        if (!mProc.HasExited)
                        {
                            mProc.Kill();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    Console.WriteLine("Close ffmpeg: " + FFMpegLimit.Streamers + " " + mArguments);
                    Connected?.Invoke(false);
                    mOutputPipe?.Close();
                    mOutputPipe?.Dispose();
                    mInputPipe?.Close();
                    mInputPipe?.Dispose();
                    // This decrement takes the same lock as the increment in the start methods, so
                    // the count stays consistent across instances.
                    lock (StreamerLock)
                    {
                        FFMpegLimit.Streamers--;
                    }
                    Console.WriteLine("Streamers: " + FFMpegLimit.Streamers);
                }
            }
        }

        /// <summary>
        /// Because this is async void, any fault, including cancellation through mToken, is caught
        /// here and the loop simply ends. A zero-byte read means ffmpeg closed its end of the pipe.
        /// </summary>
        public async void ProcessPipeStream()
        {
            try
            {
                byte[] bufferPipe = new byte[PipeBufferSize];
                while (!mToken.IsCancellationRequested)
                {
                    int numRead = await mOutputPipe.ReadAsync(bufferPipe, 0, bufferPipe.Length, mToken.Token);
                    if (numRead == 0)
                        break; // ffmpeg closed its output
                    if (numRead > 0)
                    {
                        ProcessFrame?.Invoke(bufferPipe, numRead);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same loop as ProcessPipeStream, but it reads the given stream, which RunProcess passes
        /// as ffmpeg's stdout.
        /// </summary>
        public async void ProcessStdStream(Stream stream)
        {
            try
            {
                byte[] bufferPipe = new byte[PipeBufferSize];
                while (!mToken.IsCancellationRequested)
                {
                    int numRead = await stream.ReadAsync(bufferPipe, 0, bufferPipe.Length, mToken.Token);
                    if (numRead == 0)
                        break; // ffmpeg closed its output
                    if (numRead > 0)
                    {
                        ProcessFrame?.Invoke(bufferPipe, numRead);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
