using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MelviLix.Helpers.Hardware
{
    /// <summary>
    /// The platform the program runs on and the starting of outside programs.
    /// </summary>
    public static class OS
    {
        /// <summary>
        /// True when the program runs on the Mono runtime (the Linux controllers), false on .NET Framework.
        /// </summary>
        public static readonly bool Mono = Type.GetType("Mono.Runtime") != null;

        private static ProcessStartInfo HiddenStartInfo(string fileName, string arguments, string workingDirectory)
        {
            return new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory ?? "",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
        }

        /// <summary>
        /// Runs a program and returns what it wrote to its standard output once it has ended.
        /// </summary>
        public static string StartProcess(string fileName, string arguments, string workingDirectory)
        {
            using (var process = Process.Start(HiddenStartInfo(fileName, arguments, workingDirectory)))
            {
                // stderr is drained alongside so a chatty program cannot block on a full pipe
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                error.Wait();
                return output;
            }
        }

        /// <summary>
        /// Runs a program and returns the non-empty lines of its standard output.
        /// </summary>
        public static List<string> StartProcessLines(string fileName, string arguments, string workingDirectory)
        {
            return StartProcess(fileName, arguments, workingDirectory)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .ToList();
        }

        /// <summary>
        /// Runs a program with its output going to this program's console, waits for its end and returns its exit code.
        /// </summary>
        public static int StartProcessSync(string fileName, string arguments, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory ?? "",
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Runs a long program (package installs): each line it writes to stdout or stderr is passed on to the
        /// console as it comes; waits for its end and returns everything it wrote.
        /// </summary>
        public static string StartProcessSync2(string fileName, string arguments, string workingDirectory)
        {
            var output = new StringBuilder();
            using (var process = new Process { StartInfo = HiddenStartInfo(fileName, arguments, workingDirectory) })
            {
                DataReceivedEventHandler onLine = (sender, e) =>
                {
                    if (e.Data == null)
                        return;
                    lock (output)
                        output.AppendLine(e.Data);
                    Console.WriteLine(e.Data);
                };
                process.OutputDataReceived += onLine;
                process.ErrorDataReceived += onLine;
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();
            }
            lock (output)
                return output.ToString();
        }

        /// <summary>
        /// Starts a program in its own window and returns at once.
        /// </summary>
        public static Process StartProcessAsyncWindow(string fileName, string arguments, string workingDirectory)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory ?? "",
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Starts a program without a window and completes with its exit code when it has ended.
        /// </summary>
        public static Task<int> StartProcessAndAwaitAsync(string fileName, string arguments, string workingDirectory)
        {
            var tcs = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(fileName, arguments)
                {
                    WorkingDirectory = workingDirectory ?? "",
                    UseShellExecute = false,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };
            process.Exited += (sender, e) =>
            {
                tcs.TrySetResult(process.ExitCode);
                process.Dispose();
            };
            process.Start();
            return tcs.Task;
        }
    }
}
