/*
 * Tests the OCR service program from its build output. Each test copies that output and a php
 * executable into fresh temp folders, then runs the program once with two paths so it writes its
 * settings, and may then run it as a mono service. The service test drops job folders under
 * app/jobs/ocr and checks the engine's output files, the yii commands recorded in calls.txt and
 * the lines in logs/ocr.log. The last test checks that a missing engine stops the service with
 * exit code 1 before any jobs folder exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    public class OcrServiceTests
    {
        /// <summary>A copy of the service's build output (with the stand-in engine) and an app folder holding the php stand-in.</summary>
        private static (string Bin, string App) Install()
        {
            // Each call gets fresh folders, so the tests share no files and no config written by
            // another run.
            string bin = Programs.TempDir(), app = Programs.TempDir();
            foreach (string file in Directory.GetFiles(Programs.OutputDir("003_OcrService")))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(app, "Application"));
            Directory.CreateDirectory(Path.Combine(app, "Server", "php"));
            File.Copy(Path.Combine(Programs.Root, "stubs", "php", "php.exe"), Path.Combine(app, "Server", "php", "php.exe"));
            return (bin, app);
        }

        /// <summary>
        /// Two arguments put the program in configuration mode, where it stores them as abbyyPath
        /// and appPath in OcrService.exe.config; the exit code is returned for the tests to check.
        /// </summary>
        private static int Configure(string bin, string abbyyPath, string app) =>
            Programs.Run(Path.Combine(bin, "OcrService.exe"), $"\"{abbyyPath}\" \"{app}\"").ExitCode;

        /// <summary>
        /// setsid makes mono-service the leader of a new process group, so the service test can
        /// stop it and its children through the group id.
        /// </summary>
        private static ProcessStartInfo Service(string bin) =>
            new ProcessStartInfo("setsid", $"mono-service --no-daemon -l:{bin}/ocr.lock {bin}/OcrService.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = bin,
                EnvironmentVariables = { ["LD_PRELOAD"] = Path.Combine(bin, "libkernel32.so") },
            };

        /// <summary>
        /// Polls every 100 ms and fails the test once 20 seconds pass without the condition
        /// holding.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(100))
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
        }

        [Fact]
        public void ConfigurationModeWritesBothSettings()
        {
            var (bin, app) = Install();
            string[] Settings() => XDocument.Load(Path.Combine(bin, "OcrService.exe.config")).Descendants("add")
                .Select(a => (string)a.Attribute("key") + "=" + (string)a.Attribute("value")).ToArray();

            Assert.Equal(0, Configure(bin, "/opt/engine", app));
            Assert.Equal(new[] { "abbyyPath=/opt/engine", "appPath=" + app }, Settings());
            // The second run must replace both values rather than add entries, so the list stays
            // two long.
            Assert.Equal(0, Configure(bin, bin, "/srv/app"));
            Assert.Equal(new[] { "abbyyPath=" + bin, "appPath=/srv/app" }, Settings());
        }

        [Fact]
        public void ServiceRunsDroppedJobsThroughTheEngineAndReportsThem()
        {
            var (bin, app) = Install();
            string jobs = Path.Combine(app, "jobs", "ocr"), calls = Path.Combine(app, "Server", "php", "calls.txt");
            // Passing bin as the engine path lets the service find its engine in the copied build
            // output; the last test shows that an empty folder makes it exit.
            Assert.Equal(0, Configure(bin, bin, app));
            var service = Process.Start(Service(bin));
            try
            {
                WaitFor(() => Directory.Exists(jobs));
                foreach (string job in new[] { "17", "18", "19" })
                    Directory.CreateDirectory(Path.Combine(jobs, job));
                // Job 19 already has its output, so the service must skip the engine for it and
                // leave this content unchanged.
                File.WriteAllText(Path.Combine(jobs, "19", "output_ocr.pdf"), "done before");
                // The watcher has a job folder in view once it holds an inotify watch on it (jobs/ocr and the three jobs).
                // A descriptor listed may be closed before it is read; it then holds no watch.
                WaitFor(() => Directory.GetFiles($"/proc/{service.Id}/fdinfo").Sum(f =>
                {
                    try { return File.ReadLines(f).Count(l => l.StartsWith("inotify wd:")); }
                    catch (IOException) { return 0; }
                }) >= 4);
                // One job at a time, so the reports come in the jobs' order.
                for (int i = 0; i < 3; i++)
                {
                    // Written into the job folder in pieces, as a copy of a large file arrives.
                    using (var written = new StreamWriter(Path.Combine(jobs, (17 + i).ToString(), "output.pdf")) { AutoFlush = true })
                        foreach (string piece in new[] { "%PDF-1.4", " job", " " + (17 + i) })
                        {
                            written.Write(piece);
                            Thread.Sleep(300);
                        }
                    // Each job must add exactly one line to calls.txt before the next is written;
                    // after job 18, for example, the file holds two lines.
                    WaitFor(() => File.Exists(calls) && File.ReadAllLines(calls).Length == i + 1);
                }
            }
            finally
            {
                // The minus before the id sends SIGTERM to the whole process group, not just the
                // service process.
                Process.Start("kill", "-- -" + service.Id).WaitForExit();
                service.WaitForExit(10000);
            }

            // Every job, the skipped 19 included, gives one save-ocr call with its number and
            // output path, in job order.
            Assert.Equal(new[] { "17", "18", "19" }.Select(job => $"yii command/save-ocr {job} {jobs}/{job}/output_ocr.pdf"), File.ReadAllLines(calls));
            Assert.Equal("%PDF-1.4 job 17", File.ReadAllText(Path.Combine(jobs, "17", "output_ocr.pdf")));
            Assert.Equal("%PDF-1.4 job 18", File.ReadAllText(Path.Combine(jobs, "18", "output_ocr.pdf")));
            Assert.Equal("done before", File.ReadAllText(Path.Combine(jobs, "19", "output_ocr.pdf")));
            string log = File.ReadAllText(Path.Combine(app, "logs", "ocr.log"));
            Assert.Contains("Finished processing job #17", log);
            Assert.Contains("Finished processing job #18", log);
            Assert.Contains("Output file already exists, skipping", log);
            Assert.DoesNotContain("Finished processing job #19", log);
        }

        [Fact]
        public void ServiceWithoutTheEngineExits1()
        {
            var (bin, app) = Install();
            // Configuration still succeeds with an empty folder as the engine path; only the
            // service's start fails.
            Assert.Equal(0, Configure(bin, Programs.TempDir(), app));

            var service = Process.Start(Service(bin));
            Assert.True(service.WaitForExit(20000));

            Assert.Equal(1, service.ExitCode);
            Assert.Contains("Service cannot be started: FREngine.dll not exists", File.ReadAllText(Path.Combine(app, "logs", "ocr.log")));
            Assert.False(Directory.Exists(Path.Combine(app, "jobs")));
        }
    }
}
