using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Backend.Tests
{
    /// <summary>
    /// A device stand-in of stubs/devices/ run with python3: it prints "listening" once it listens and then
    /// lines about its state, which are collected here.
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public DeviceStandIn(string script, params object[] args)
        {
            string path = Path.Combine(Programs.Root, "stubs", "devices", script);
            var info = new ProcessStartInfo("python3", string.Join(" ", new object[] { path }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) => { lock (lines) { lines.Add(e.Data ?? ""); Monitor.PulseAll(lines); } };
            process.BeginOutputReadLine();
            WaitFor("listening");
        }

        /// <summary>Waits until the stand-in has printed a line containing the text, and returns it.</summary>
        public string WaitFor(string text, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            lock (lines)
            {
                while (true)
                {
                    string line = lines.FirstOrDefault(l => l.Contains(text));
                    if (line != null)
                        return line;
                    if (process.HasExited || DateTime.Now > until)
                        throw new TimeoutException(text + " not in: " + string.Join("\n", lines));
                    Monitor.Wait(lines, 100);
                }
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
    }
}
