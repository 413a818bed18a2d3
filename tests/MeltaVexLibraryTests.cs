/*
 * Tests the library's shared services: localised texts and MIME types, application settings with
 * defaults that are written to the program's configuration file, job-delete permission read from
 * configuration, and the update version fetched from an encrypted file over HTTP. Settings written
 * to a config file are read in a new AppDomain started with that file, as a newly started program
 * would read them. A separate class checks that licence loading refuses missing, malformed and
 * clock-mismatched licences and that nothing counts as licensed.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using System.Linq;
using System.IO;
using MeltaVex;
using MeltaVex.Config;
using MeltaVex.Domain;
using MeltaVex.Helper;
using MeltaVex.License;
using MeltaVex.Text;
using MeltaVex.Utils;
using MeltaVex.Vendor;
using Xunit;

namespace Backend.Tests
{
    [Collection("Database")]
    public class MeltaVexLibraryTests
    {
        [Fact]
        public void TextsFollowTheCultureAndMimeTypesTheExtension()
        {
            AdConfig.Set("default_lang", "pl");
            // The culture comes from default_lang; the last two keys return English text even
            // under pl-PL.
            Messages.Culture = Languages.GetDefaultCulture();
            Assert.Equal("pl-PL", Messages.Culture.Name);
            Assert.Equal("Kopi", Messages.BTCopy);
            Assert.Equal("Project is not active", Messages.AuthProjectIsNotActive);
            Assert.Equal("for black&white only", Messages.JLABackAndWhiteOnly);
            Assert.Equal("en-US", Languages.GetCulture("en").Name);

            // Extensions match with or without a dot and in any case; unknown ones give null, and
            // TranslateTypes drops them from its list.
            Assert.Equal(new[] { "application/pdf", "application/x-pdf" }, FileTypes.GetMimeType(".PDF"));
            Assert.Null(FileTypes.GetMimeType("exe"));
            Assert.Equal(new[] { "text/plain", "image/tiff" }, FileTypes.TranslateTypes(new[] { "txt", "xyz", "tiff" }));
        }

        /// <summary>
        /// Runs a read in a new AppDomain with the given configuration file, as a program started with it.
        /// (Mono's RefreshSection does not reload appSettings, so a running program sees a written value at its next start.)
        /// </summary>
        private static string InProgram(string configFile, CrossAppDomainDelegate read)
        {
            // The new domain shares the test's base directory, so it loads the same assemblies,
            // but reads the given configuration file.
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            try
            {
                // The delegate leaves its answer under "result" in the new domain's data, which is
                // read back before the domain is unloaded.
                domain.DoCallBack(read);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void AppSettingsFallBackToDefaultsAndAreWrittenToTheProgramsConfig()
        {
            // Unset keys fall back to built-in defaults; share.letter has none, so the typed read
            // returns false.
            Assert.Equal("1000", AppConfig.GetAppSetting("lpd.lockwait"));
            Assert.True(AppConfig.GetAppSetting("report.async.threads", out int threads));
            Assert.Equal(8, threads);
            Assert.True(AppConfig.GetAppSetting("report.async", out bool async));
            Assert.True(async);
            Assert.False(AppConfig.GetAppSetting("share.letter", out int letter));

            string config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            try
            {
                // The value goes into the test host's own config and only a newly started domain
                // sees it; the finally block empties it, and the default 515 returns.
                AppConfig.SetAppSetting("lpd.port", "5515");
                Assert.Equal("5515", InProgram(config, () => AppDomain.CurrentDomain.SetData("result", AppConfig.GetAppSetting("lpd.port"))));
            }
            finally
            {
                AppConfig.SetAppSetting("lpd.port", "");
            }
            Assert.Equal("515", InProgram(config, () => AppDomain.CurrentDomain.SetData("result", AppConfig.GetAppSetting("lpd.port"))));
        }

        /// <summary>
        /// Expected letters are for LOGOUT, LOGIN and ALL in that order: auth 1 with the device in
        /// the filter allows LOGOUT and ALL, auth 3 with no filter allows all, auth 2 with the
        /// device outside the filter allows none.
        /// </summary>
        [Theory]
        [InlineData("1", "127.0.0.4;127.0.0.5", "TFT")]
        [InlineData("3", "", "TTT")]
        [InlineData("2", "127.0.0.4", "FFF")]
        public void JobDeletePermissionFollowsEventAndDeviceFilter(string auth, string filter, string expected)
        {
            string config = Path.Combine(Programs.TempDir(), "program.exe.config");
            File.WriteAllText(config, $"<configuration><appSettings><add key=\"jobdelete.auth\" value=\"{auth}\"/><add key=\"jobdelete.filter\" value=\"{filter}\"/></appSettings></configuration>");
            Assert.Equal(expected, InProgram(config, () =>
            {
                var device = new ObrefenDevice(new AdDevice { IpAddress = "127.0.0.5" });
                AppDomain.CurrentDomain.SetData("result", string.Concat(new[] { DeleteType.LOGOUT, DeleteType.LOGIN, DeleteType.ALL }
                    .Select(t => device.IsDeleteJobEnable(t) ? "T" : "F")));
            }));
        }

        [Fact]
        public void NewVersionIsReadFromTheEncryptedFileAtUpdAddr()
        {
            string dir = Programs.TempDir();
            // The non-public Encrypt is called through reflection so the served file is in the
            // form the helper reads.
            var encrypt = typeof(NHelper).Assembly.GetType("MeltaVex.DSCryptography").GetMethod("Encrypt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            File.WriteAllText(Path.Combine(dir, "ver.txt"), (string)encrypt.Invoke(null, new object[] { "<update><version>1.29.24100.3</version></update>" }));
            int port = Programs.FreePort();

            AdConfig.Set("updAddr", $"http://127.0.0.1:{port}/ver.txt");
            // With nothing listening yet, the lookup yields "".
            Assert.Equal("", VersionFileHelper.GetNewVersion());
            using (var server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory {dir}") { UseShellExecute = false, RedirectStandardError = true }))
            {
                try
                {
                    // Polls for up to 100 × 100 ms while the Python server starts.
                    for (int i = 0; i < 100 && VersionFileHelper.GetNewVersion() == ""; i++)
                        System.Threading.Thread.Sleep(100);
                    Assert.Equal("1.29.24100.3", VersionFileHelper.GetNewVersion());
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }

    /// <summary>
    /// The licence check refuses; what lies around it is run here. No licence is ever made valid.
    /// </summary>
    [Collection("Database")]
    public class LicenceRefusalTests
    {
        private static string LicenceFile(string content)
        {
            // A null content returns the path without writing, so the file is missing.
            string path = Path.Combine(Programs.TempDir(), LicenseFileReader.LicenseFileName);
            if (content != null)
                File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void LoadRefusesMissingUnsignedAndUndecryptableLicences()
        {
            // Zero as the last load time lets Load go on past the clock check to reading the file.
            AdConfig.Set("license_time", "0");
            Assert.Throws<FileNotFoundException>(() => LicenseValidator.Load(LicenceFile(null)));
            Assert.Throws<NullReferenceException>(() => LicenseValidator.Load(LicenceFile("<licencja></licencja>")));
            Assert.ThrowsAny<Exception>(() => LicenseValidator.Load(LicenceFile("<licencja><podpis>bm90IGEgbGljZW5jZQ==</podpis></licencja>")));
            Assert.Throws<FormatException>(() => LicenseValidator.Load(LicenceFile("<licencja><podpis>%%%</podpis></licencja>")));
        }

        [Fact]
        public void LoadRefusesAClockEarlierThanTheLastLoad()
        {
            // A last load time one day ahead makes Load refuse with "Date not match!"; it is set
            // back to zero afterwards.
            AdConfig.Set("license_time", DateTime.Now.AddDays(1).ToFileTimeUtc().ToString());
            var e = Assert.Throws<Exception>(() => LicenseValidator.Load(LicenceFile("<licencja/>")));
            Assert.Equal("Date not match!", e.Message);
            AdConfig.Set("license_time", "0");
        }

        [Fact]
        public void WithoutALicenceNothingIsValid()
        {
            Assert.False(LicenseValidator.IsLicenseValid);
            Assert.False(LicenseValidator.TryHasModule("SWSupport"));
            Assert.False(LicenseValidator.ValidateVersion("1.28.24100.1"));
        }

        [Fact]
        public void DateCompareRules()
        {
            var today = new DateTime(2026, 12, 14);
            // "Infinity" always passes, a later yyyy-MM-dd date passes, an earlier one fails, and
            // dd.MM.yyyy is not accepted.
            Assert.True(LicenseValidator.DateCompare("Infinity", today));
            Assert.True(LicenseValidator.DateCompare("2026-12-15", today));
            Assert.False(LicenseValidator.DateCompare("2026-12-13", today));
            Assert.False(LicenseValidator.DateCompare("15.12.2026", today));
        }
    }
}
