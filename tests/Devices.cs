using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AppReg.utils;
using Newtonsoft.Json;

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

        /// <summary>Runs VendorHandler.exe with the InstallData encrypted as its caller does.</summary>
        public static (int ExitCode, string Output) RunVendorHandler(object data)
        {
            string exe = Path.Combine(Programs.OutputDir("006_VendorHandler"), "VendorHandler.exe");
            return Programs.Run(exe, DSCryptography.Encrypt(JsonConvert.SerializeObject(data)), null, ("MONO_IOMAP", "all"));
        }

        /// <summary>Makes a self-signed certificate for the name (cert.pem, key.pem) in a new folder, and returns the folder.</summary>
        public static string MakeCertificate(string name)
        {
            string dir = Programs.TempDir();
            var info = new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN={name} -days 1 -keyout key.pem -out cert.pem")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (var openssl = Process.Start(info))
            {
                openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
            }
            return dir;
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
