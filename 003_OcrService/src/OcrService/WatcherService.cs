/*
 * Runs as a Windows service that watches the jobs/ocr folder under appPath for files named
 * output.pdf in job subfolders. For each one it runs OCR and writes a searchable PDF next to it,
 * then starts a PHP command to record the job result. The constructor reads both paths from
 * config, points the log file into appPath, and test-loads the engine once. The engine is loaded
 * per job and unloaded right after, and jobLock serializes jobs against each other and against
 * OnStop.
 */
using log4net;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using FREngine;


namespace OcrService
{
    partial class WatcherService : ServiceBase
    {
        /// <summary>
        /// After SetAbbyyPath this holds the full path to FREngine.dll, not the folder given in
        /// config.
        /// </summary>
        private string _abbyyPath; // Path to driver
        private string _appPath; // Path to app dir

        private FileSystemWatcher fsw; // For directory watching

        /// <summary>
        /// Null whenever no engine is loaded. Only LoadEngine and UnloadEngine change it.
        /// </summary>
        private EngineLoader engineLoader = null; // Abbyy uses old 32-bit COM so we need to work around memory limits

        private EventLog eventLog;

        private readonly object jobLock = new object(); // Held while a job runs, so OnStop waits for it

        private readonly static ILog log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public WatcherService()
        {
            // Must run before the appender lookup below, which reads the repository this call
            // configures.
            log4net.Config.XmlConfigurator.Configure();
            InitializeComponent();
            try
            {
                // We need to pass two pats in config file
                var abbyyPath = ConfigurationManager.AppSettings["abbyyPath"];
                var appPath = ConfigurationManager.AppSettings["appPath"];

                if (String.IsNullOrEmpty(abbyyPath) || String.IsNullOrEmpty(appPath))
                {
                    throw new Exception("Empty path arguments");
                }

                // Takes the first configured appender and casts it. If it is not a
                // RollingFileAppender the cast throws, and the catch turns that into exit code 1.
                var logAppender = (log4net.Appender.RollingFileAppender)log4net.LogManager.GetRepository().GetAppenders()[0];
                string logFilename = Path.Combine(appPath, "logs", "ocr.log");
                logAppender.File = logFilename;
                // Needed for the new File value to take effect; setting the property alone does
                // not reopen the file.
                logAppender.ActivateOptions();

                log.Debug("Service started with parameters: " + abbyyPath + " " + appPath);

                // SetAbbyyPath loads and unloads the engine once, so a bad engine path stops the
                // service here instead of at the first job.
                SetAbbyyPath(abbyyPath);
                SetListenFolder(appPath);
            }
            catch (Exception ex)
            {
                eventLog.WriteEntry("Service cannot be started: " + ex.Message, EventLogEntryType.Error);
                log.Error("Service cannot be started: " + ex.Message);
                // Ends the whole process from the constructor, so ServiceBase.Run in Main is never
                // reached.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Runs OnStart, blocks until Enter is pressed on the console, then runs OnStop.
        /// </summary>
        internal void TestStartupAndStop(string[] args)
        {
            this.OnStart(args);
            Console.ReadLine();
            this.OnStop();
        }

        protected override void OnStart(string[] args)
        {
            // Requires _appPath from the constructor. The designer already set the output.pdf
            // filter and subdirectory watching, so each job lives in its own subfolder here.
            fsw.Path = Path.Combine(_appPath, "jobs", "ocr");
            // Only Created is handled. Watcher events arrive on thread-pool threads, which is why
            // OnChanged takes jobLock.
            fsw.Created += OnChanged;
            fsw.Error += OnError;
            fsw.EnableRaisingEvents = true;
        }

        protected override void OnStop()
        {
            // Disposing the watcher stops new events; a running job is waited for before the engine
            // is unloaded.
            fsw?.Dispose();
            lock (jobLock)
            {
                UnloadEngine();
            }
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            log.Error("Watcher error: " + e.GetException());
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Watcher gives the subdir too (17\output.pdf on Windows, 17/output.pdf on Linux), we need to trim it off:
                string jobId = e.Name.Split('\\', '/')[0];


                // For jobs/ocr/17/output.pdf this yields output_ocr.pdf in folder 17, with jobId
                // "17". That name does not match the output.pdf filter, so writing it raises no
                // new event.
                string newFilename = Path.GetFileNameWithoutExtension(e.FullPath) + "_ocr.pdf";
                string outputFile = Path.Combine(Path.GetDirectoryName(e.FullPath), newFilename);

                lock (jobLock)
                {
                    // On success the PHP command gets the output path; on failure it gets only the
                    // job id.
                    if (Process(e.FullPath, outputFile, jobId))
                    {
                        SaveDocument(jobId, outputFile);
                    }
                    else
                    {
                        SaveDocument(jobId);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Listener error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false for a missing input, a file error, an engine load failure or an OCR/export
        /// error. It returns true when export finishes or the output already exists. The engine is
        /// loaded only after the input file has stopped growing.
        /// </summary>
        private bool Process(string inputFile, string outputFile, string jobId)
        {
            DateTime startTime = DateTime.Now;

            try
            {
                log.Info("Starting processing job #" + jobId + ": " + inputFile);

                if (!File.Exists(inputFile))
                {
                    log.Info("Input file not exists, skipping");
                    return false;
                }
                if (File.Exists(outputFile))
                {
                    log.Info("Output file already exists, skipping");
                    return true; // No use of continuing
                }
                // The file is created before it is copied in whole, so wait until its size holds
                // still for a second before handing it to the engine.
                for (long size = -1; size != new FileInfo(inputFile).Length; Thread.Sleep(1000))
                {
                    // Example: sizes read 10 KB, then 20 KB, then 20 KB. The loop checks after
                    // each one-second sleep and exits once two readings match, about two seconds
                    // after the first.
                    size = new FileInfo(inputFile).Length;
                }
            }
            catch (Exception ex)
            {
                log.Error("File error: " + ex.Message);
                return false;
            }

            try
            {
                LoadEngine();
            }
            catch (Exception ex)
            {
                log.Error("Cannot load ABBYY engine: " + ex.Message);
                return false;
            }

            // Sits outside the try below, so an exception here goes to OnChanged's catch, not to
            // the export error log.
            FRDocument document = engineLoader.Engine.CreateFRDocument();
            try
            {
                // The profile is loaded on every job because each job works with a freshly loaded
                // engine.
                engineLoader.Engine.LoadPredefinedProfile("DocumentConversion_Accuracy");

                document.AddImageFile(inputFile, null, null);

                DocumentProcessingParams docParams = engineLoader.Engine.CreateDocumentProcessingParams();
                docParams.PageProcessingParams.RecognizerParams.SetPredefinedTextLanguage("Polish,English");
                docParams.PageProcessingParams.RecognizerParams.LanguageDetectionMode = ThreeStatePropertyValueEnum.TSPV_No;

                document.Process(docParams);

                PDFExportParams exportParams = engineLoader.Engine.CreatePDFExportParams();
                exportParams.PDFFeatures.PDFVersion = PDFVersionEnum.PVN_Version14; //1.4
                exportParams.MRCMode = PDFMRCModeEnum.MRC_Disable;

                document.Export(outputFile, FileExportFormatEnum.FEF_PDF, exportParams);
            }
            catch (Exception ex)
            {
                log.Error("Cannot export file: " + ex.Message);
                return false;
            }
            finally
            {
                // Runs on success and on failure. The document is closed before the engine that
                // created it is unloaded.
                document?.Close();
                UnloadEngine();
            }


            // The time includes the size-wait loop and the engine load. For example, 12.6 s is
            // logged as 13.
            TimeSpan workTime = DateTime.Now - startTime;
            log.Info($"Finished processing job #{jobId} in {Math.Round(workTime.TotalSeconds, 0)} seconds");
            return true;
        }

        /// <summary>
        /// For job 17 with an output file, the arguments are yii command/save-ocr "17"
        /// "&lt;path&gt;"; with no output the quoted path is left off. The process is started but
        /// not waited for, and disposing it releases only the handle.
        /// </summary>
        private bool SaveDocument(string jobId, string outputFile = "")
        {
            try
            {
                string parameters = $"yii command/save-ocr \"{jobId}\"";
                if (!String.IsNullOrEmpty(outputFile))
                {
                    parameters = parameters + $" \"{outputFile}\"";
                }

                using (var process = new Process
                {
                    StartInfo =
                            {
                                FileName = Path.Combine(_appPath, "Server", "php", "php.exe"),
                                WorkingDirectory = Path.Combine(_appPath, "Application"),
                                Arguments = parameters,
                                CreateNoWindow = true
                            }
                })
                {
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error($"Cannot save job #{jobId} status: " + ex.Message);
                return false;
            }
            return true;
        }
        private void SetAbbyyPath(string path)
        {
            // Config holds the engine folder, and the DLL name is appended here.
            path = Path.Combine(path, "FREngine.dll");
            if (!File.Exists(path))
            {
                throw new Exception("FREngine.dll not exists");
            }
            else
            {
                _abbyyPath = path;
            }

            try
            {
                LoadEngine();
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot load ABBYY engine: " + ex.Message);
            }
            finally
            {
                // Unloads even after a successful trial load, so no engine is held between startup
                // and the first job.
                UnloadEngine();
            }
        }
        private void SetListenFolder(string path)
        {
            // Creates jobs/ocr, including any missing parent folders, so OnStart can set it as the
            // watcher path.
            string jobPath = Path.Combine(path, "jobs", "ocr");
            if (!Directory.Exists(jobPath))
            {
                Directory.CreateDirectory(jobPath);
            }
            _appPath = path;
        }

        private void LoadEngine()
        {
            // Load engine when needed; when there is no files to process we can unload it:
            if (engineLoader == null)
            {
                // If the EngineLoader constructor throws, engineLoader stays null and the next job
                // tries again.
                engineLoader = new EngineLoader(_abbyyPath);
            }
        }
        private void UnloadEngine()
        {
            // Unloaded after each processed file, so the engine does not stay loaded while idle.
            if (engineLoader != null)
            {
                // Dispose deinitializes the engine and frees the DLL only when the module reports
                // that it can unload.
                engineLoader.Dispose();
                engineLoader = null;
            }
        }
    }
}
