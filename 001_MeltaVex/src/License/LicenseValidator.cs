/*
 * Loads, checks and periodically reloads the application license, and answers module, device and
 * option queries from it. Load decrypts the license file's signature into a LicenseCaption,
 * matches its ComputerID option against this machine's id, and checks the license number against
 * an embedded blacklist. Load also enforces a stored-time check and a version check. Init retries
 * Load with a one-minute sleep between failures and starts a one-minute timer whose handler
 * replaces the shared instance with a fresh load, or clears it on failure. Shared state is guarded
 * by licLock, and initWatch keeps Init and the timer from loading at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Timers;
using System.Web.Script.Serialization;
using MeltaVex.Config;
using log4net;
using MeltaVex.Domain;
using MeltaVex.Utils;

namespace MeltaVex.License
{
    public class LicenseValidator : ILicense
    {
        /// <summary>
        /// Shared lock for _instance, _init and the license reads in the query methods below.
        /// </summary>
        static object licLock = new object();

        private static LicenseValidator _instance;
        /// <summary>
        /// 60,000 ms serves as both the timer period and the sleep between failed Init attempts.
        /// </summary>
        private const int LicRefreshInterval = 60*1000; // minute
        /// <summary>
        /// Holds the last non-empty path given to Init or the constructor. The timer reloads from
        /// it, and an empty value means the configured default location.
        /// </summary>
        private static string customPath;
        private static Timer timer;
        /// <summary>
        /// Computed once when the class is first used; an empty value makes the id check in the
        /// constructor fail.
        /// </summary>
        public static readonly string ComputerID = ComputerId.GetComputerID();
        public static readonly string Version = AdConfig.Get("version");
        private const string UPDATE_MOD_NAME = "SWSupport";
        private bool _licenseValid;
        private static bool _init=false;
        /// <summary>
        /// TryEnter is checked before a load and Reset is called after it; when TryEnter is false
        /// the caller returns at once without loading.
        /// </summary>
        private static readonly SingleWatch initWatch = new SingleWatch();
        private static ILog log = LogManager.GetLogger(typeof(LicenseValidator));
        /// <summary>
        /// Setting this skips both the stored-time check and the write-back of the current time in
        /// Load.
        /// </summary>
        public static bool SkipDatabaseCheck = false;
        /// <summary>
        /// Skips the version check that Load performs.
        /// </summary>
        public static bool SkipVersionCheck = false;

        private LicenseFileReader LicenseFile;
        private LicenseCaption License;
        //September 8, 2000 <=> "2000-09-08"
        private const string pattern = "yyyy-MM-dd";

        private static readonly int[] blackList = new[] {
            297
        };

        /// <summary>
        /// Lazily runs Init with a single try, so Init can throw here. If another load holds
        /// initWatch, Init returns early and this getter can return null.
        /// </summary>
        public static LicenseValidator Instance
        {
            get
            {
                if (!Initialized) Init(1);
                return _instance;
            }
        }

        /// <summary>
        /// False until a load succeeds, and also when the loaded license failed the id or blacklist
        /// check.
        /// </summary>
        public static bool IsLicenseValid
        {
            get
            {
                lock (licLock)
                {
                    return Initialized && _instance._licenseValid;
                }
            }
        }

        public static bool Initialized
        {
            get
            {
                lock (licLock)
                {
                    return _init;
                }
            }
        }

        /// <summary>
        /// license_time holds the FileTime of the last successful load. A clock earlier than that
        /// value throws, and a load that passes the checks writes the current time back, so the
        /// stored value only moves forward. A validator whose id or blacklist check failed is still
        /// returned, with _licenseValid false.
        /// </summary>
        public static LicenseValidator Load(string path="")
        {
            // ToFileTimeUtc counts 100-ns ticks since 1601 UTC, so a clock set back before the
            // last recorded load fails here.
            if (!SkipDatabaseCheck && DateTime.Now.ToFileTimeUtc() < long.Parse(AdConfig.Get("license_time")))
            {
                throw new Exception("Date not match!");
            }
            var validator = new LicenseValidator(path);
            if(!SkipVersionCheck && !ValidateVersion(Version, validator)) throw new Exception("License does not support this version!");
            if (!SkipDatabaseCheck)
            {
                AdConfig.Set("license_time", DateTime.Now.ToFileTimeUtc().ToString());
            }
            return validator;
        }

        /// <summary>
        /// Returns at once when initWatch says a load is already running. Otherwise it loops until
        /// a Load succeeds, and each failure clears the instance and counts a try. Once maxTries is
        /// reached the failure is rethrown; before that the method sleeps a minute while still
        /// holding licLock, so other lock users wait too. With maxTries 3, two failures cost two
        /// minutes of sleep before the third attempt decides.
        /// </summary>
        public static void Init(int maxTries=3, string path="")
        {
            var tryCount = 0;
            lock (licLock)
            {
                if (!initWatch.TryEnter) return;
                if (!string.IsNullOrEmpty(path)) customPath = path;
                while (!_init)
                {
                    try
                    {
                        _instance = Load(path);
                        // Load either returns a validator or throws, so reaching this line marks
                        // initialization done.
                        _init = _instance != null;
                        // start license reload every minute
                        if (timer == null)
                        {
                            timer = new Timer(LicRefreshInterval);
                            timer.Elapsed += Timer_Elapsed;
                            timer.AutoReset = true;
                            timer.Enabled = true;
                        }
                    }
                    catch (Exception e)
                    {
                        _init = false;
                        _instance = null;
                        tryCount++;
                        log.Error($"{e.Message} Attempt {tryCount} of {maxTries}");
                        if (tryCount >= maxTries) throw;
                    }
                    // wait for reload
                    if(!_init) System.Threading.Thread.Sleep(LicRefreshInterval);
                }
                GC.Collect();
                initWatch.Reset();
            }
        }

        private LicenseValidator(string path)
        {
            // Overwrites customPath, so later timer reloads read from this path.
            if (!string.IsNullOrEmpty(path)) customPath = path;
            LicenseFile = new LicenseFileReader(path);
            // The podpis element holds the encrypted license, and its decrypted text is the JSON
            // for LicenseCaption.
            var licText = DSCryptography.Decrypt(LicenseFile.GetSignature());
            License = DeserializeLicense(licText);
            var id = License.GetOption("ComputerID");
            var valid = true;
            // Valid only when this machine's id is non-empty and exactly equals the license's
            // ComputerID option.
            _licenseValid = valid = !string.IsNullOrEmpty(ComputerID) && id != null && ComputerID == id.Value;
            if (!valid) log.Fatal("License Id mismatch");
            // The &= keeps an earlier id failure. A license without a Number option throws here,
            // which makes the whole load fail.
            _licenseValid &= valid = !IsInBlackList(License.GetOption("Number").Value);
            if (!valid) log.Fatal("License is banned");
        }

        /// <summary>
        /// Reads the embedded blacklist resource line by line and matches whole lines exactly. A
        /// missing resource or a read error counts as blacklisted.
        /// </summary>
        private bool IsInBlackList(string value)
        {
            try
            {
                using (var idStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MeltaVex.License.blacklist.txt"))
                using (var idReader = new StreamReader(idStream))
                    while (!idReader.EndOfStream)
                    {
                        if (idReader.ReadLine().Equals(value)) return true;
                    }
            } catch (Exception)
            {
                log.Error("Error accessing resources!");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs every minute and reloads from customPath. A failed load is logged and leaves
        /// _instance null and _init false, so IsLicenseValid turns false and the next Instance
        /// access runs Init again. The handler is skipped while another load holds initWatch.
        /// </summary>
        private static void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (licLock)
            {
                if (!initWatch.TryEnter) return;
                LicenseValidator temp = null;
                try
                {
                    temp = Load(customPath);
                }
                catch (Exception licEx)
                {
                    log.Error(licEx);
                }
                _init = temp != null;
                _instance = temp;
                initWatch.Reset();
            }
        }


        /// <summary>
        /// Errors are logged and rethrown, so a malformed license fails the whole load.
        /// </summary>
        private LicenseCaption DeserializeLicense(string licenseText)
        {
            log.Debug("Deserializing license!");
            try
            {
                var temp = (LicenseCaption)(new JavaScriptSerializer()).Deserialize(licenseText, typeof(LicenseCaption));
                return temp;
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }
        }

        protected static bool DateCompare(string modDate)
        {
            return DateCompare(modDate, DateTime.Now);
        }

        /// <summary>
        /// Returns true for "Infinity" or for a yyyy-MM-dd date strictly after compare. Text that
        /// fails to parse leaves date at DateTime.MinValue and so compares as expired. For example,
        /// "2030-01-01" stays true until compare reaches midnight starting that day.
        /// </summary>
        public static bool DateCompare(string modDate, DateTime compare)
        {
            if (modDate == "Infinity") return true;
            DateTime date;
            var res = DateTime.TryParseExact(modDate, pattern, null, System.Globalization.DateTimeStyles.None, out date);
            return date > compare;
        }

        /// <summary>
        /// Validates if specific module exists
        /// </summary>
        /// <param name="name">Module name</param>
        public static bool TryHasModule(string name)
        {
            try {
                return HasModule(name);
            } catch (Exception e)
            {
                log.Error(e);
            }
            return false;
        }

        /// <summary>
        /// Validates if specific module exists
        /// </summary>
        /// <param name="name">Module name</param>
        public static bool HasModule(string name)
        {
            return Instance.hasModule(name);
        }

        public bool hasModule(string name)
        {
            lock (licLock)
            {
                // ValidateVersion called without a validator checks the shared _instance, which
                // after a timer reload may be a different object than this one.
                if (!_licenseValid || !SkipVersionCheck || !ValidateVersion(Version)) return false;
                var mod = License.GetModule(name);
                if (mod == null)
                {
                    log.Warn($"License module with name {name} NOT found!");
                    return false;
                }
                // A module past its date is treated the same as a missing one, apart from the log
                // message.
                if (!DateCompare(mod.Date))
                {
                    log.Warn($"License module with name {name} out of date!");
                    return false;
                }
                return true;
            }
        }

        public static LicenseModule GetModule(string name)
        {
            return Instance.getModule(name);
        }

        /// <summary>
        /// Takes no lock and makes no validity check; returns null when the name is absent.
        /// </summary>
        public LicenseModule getModule(string name)
        {
            return License.GetModule(name);
        }

        public static List<LicenseModule> GetModules()
        {
            return Instance.getModules();
        }

        public List<LicenseModule> getModules()
        {
            lock (licLock)
            {
                if (!_licenseValid || !SkipVersionCheck || !ValidateVersion(Version)) return new List<LicenseModule>();
                // Only unexpired modules are returned, in license order.
                return License.Modules.Where(x => DateCompare(x.Date)).ToList();
            }
        }

        /// <summary>
        /// Returns list of devices in license
        /// </summary>
        public static List<LicenseDevice> GetDevices()
        {
            return Instance.getDevices();
        }

        public List<LicenseDevice> getDevices()
        {
            lock (licLock)
            {
                // Unlike getOptions, an invalid license gives null here instead of an empty list.
                if (!_licenseValid) return null;
                return License.Devices;
            }
        }

        /// <summary>
        /// Returns list of options in license
        /// </summary>
        public static List<LicenseOption> GetOptions()
        {
            return Instance.getOptions();
        }

        public List<LicenseOption> getOptions()
        {
            lock (licLock)
            {
                if (!_licenseValid) return new List<LicenseOption>();
                // Returns the license's own list rather than a copy, so callers see, and can
                // change, the shared data.
                return License.Options;
            }
        }

        /// <summary>
        /// Accepts four dot-separated numbers whose third part is two year digits followed by a 1
        /// to 3 digit day of year. It turns that part into a build date and checks that the
        /// SWSupport module's date is after it. Any failure, including a missing validator or a
        /// missing SWSupport module, is logged as fatal and yields false.
        /// </summary>
        public static bool ValidateVersion(string version, LicenseValidator validator=null)
        {
            if (validator == null)
                validator = _instance;
            try
            {
                if (validator == null) throw new Exception("License is not initialized!");
                if (!Regex.IsMatch(version, @"^[0-9]+\.[0-9]+\.[0-9]{2}[0-9]{1,3}\.[0-9]+$")) {
                    throw new Exception("Bad Argument: " + version);
                }
                var parts = version.Split('.');
                if (parts.Length != 4) throw new Exception("Split Version length mismatch: " + parts.Length);
                var dateVer = parts[2];
                if (string.IsNullOrEmpty(dateVer)) throw new Exception("Date Version is null or empty!");
                int year, dayOfYear;
                if (int.TryParse("20" + dateVer.Substring(0, 2), out year) &&
                    int.TryParse(dateVer.Substring(2), out dayOfYear))
                {
                    // For example, the third part 23145 gives year 2023 and day 145; starting from
                    // 0001-01-01, adding 2022 years and then 144 days gives 2023-05-25.
                    var actualDate = new DateTime();
                    actualDate = actualDate.AddYears(year - 1);
                    var dt = actualDate.AddDays(dayOfYear - 1);
                    // Support must run past the build date: for that build, a SWSupport date of
                    // 2023-05-26 passes and 2023-05-25 does not.
                    return DateCompare(validator.getModule(UPDATE_MOD_NAME).Date, dt);
                }
                throw new Exception("Bad date version: " + dateVer);
            }
            catch (Exception e)
            {
                log.Fatal(e.Message);
                return false;
            }

        }

    }
}
