using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class VendorHandlerEpsonLexmarkTests
    {
        /// <summary>Self-signed certificate and key for the HTTPS stand-ins, made once per run.</summary>
        private static readonly string Cert, Key;

        static VendorHandlerEpsonLexmarkTests()
        {
            string dir = DeviceStandIn.MakeCertificate("127.0.0.1");
            Cert = Path.Combine(dir, "cert.pem");
            Key = Path.Combine(dir, "key.pem");
        }

        [Fact]
        public void EpsonInstallThenRemove()
        {
            int port = Programs.FreePort();
            using (var epson = new DeviceStandIn("epson.py", port, "secret", Cert, Key))
            {
                var data = new { v = 1, devaddr = "127.0.0.1:" + port, p = "secret", ip = "10.1.2.3", port_s = "8443", vu = "scan", devid = "7", Install = true };
                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(data).Output);
                string installed = epson.WaitFor("\"reboots\": 1");
                Assert.Contains("\"InitialWebPageURL\": \"https://10.1.2.3:8443/scan/default/index?id=7\"", installed);
                Assert.Contains("\"DeviceConfigTag\": \"384314B9FDBC1A487729BD26665A1596\"", installed); // md5("xpress_scan_7")
                Assert.Contains("\"UserName\": \"xpressScan\"", installed);

                Assert.Equal(0, DeviceStandIn.RunVendorHandler(new { v = 1, devaddr = "127.0.0.1:" + port, p = "secret", devid = "7", Install = false }).ExitCode);
                string removed = epson.WaitFor("\"reboots\": 2");
                Assert.Contains("\"InitialWebPageURL\": \"\"", removed);
                Assert.Contains("\"UserName\": \"\"", removed);
            }
        }

        [Fact]
        public void EpsonWrongPasswordFails()
        {
            int port = Programs.FreePort();
            using (new DeviceStandIn("epson.py", port, "secret", Cert, Key))
            {
                var (code, output) = DeviceStandIn.RunVendorHandler(new { v = 1, devaddr = "127.0.0.1:" + port, p = "wrong", devid = "7", Install = true });
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Niepowodzenie konfiguracji urządzenia: invalid_admin_password\"}", output);
            }
        }

        /// <summary>Lexmark install, Sharp-with-Lexmark install over it (the old app is deleted first), remove. The device
        /// answers the settings update with an empty text body, and its setting with spaces in the value stays.</summary>
        [Fact]
        public void LexmarkInstallReinstallRemove()
        {
            int port = Programs.FreePort();
            using (var lexmark = new DeviceStandIn("lexmark.py", port, "admin", "secret", Cert, Key))
            {
                string devaddr = "127.0.0.1:" + port;
                var data = new { v = 7, devaddr, l = "admin", p = "secret", ip = "10.1.2.3", port_s = "8443", vu = "scan", devid = "7", ca = "CERT", Install = true };
                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(data).Output);
                string installed = lexmark.WaitFor("scan?id=7");
                Assert.Contains("\"esf.xpressscan.settings.url\": \"\\\"https://10.1.2.3:8443/scan?id=7\\\"\"", installed);
                Assert.Contains("\"esf.xpressscan.settings.CACert\": \"\\\"Q0VSVA==\\\"\"", installed);
                Assert.Contains("\"esf.xpressscan.settings.title\": \"\\\"Scan to server\\\"\"", installed);
                lexmark.WaitFor("\"sessions\": 0}");

                var sharp = new { v = 8, devaddr, l = "admin", p = "secret", ip = "10.1.2.3", port_s = "8443", vu = "scan", devid = "8", Install = true };
                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(sharp).Output);
                Assert.DoesNotContain("CACert", lexmark.WaitFor("scan?id=8"));

                Assert.Equal(0, DeviceStandIn.RunVendorHandler(new { v = 7, devaddr, l = "admin", p = "secret", Install = false }).ExitCode);
                lexmark.WaitFor("{\"apps\": {}, \"sessions\": 0}");
            }
        }

        [Fact]
        public void LexmarkWrongPasswordFails()
        {
            int port = Programs.FreePort();
            using (new DeviceStandIn("lexmark.py", port, "admin", "secret", Cert, Key))
            {
                var (code, output) = DeviceStandIn.RunVendorHandler(new { v = 7, devaddr = "127.0.0.1:" + port, l = "admin", p = "wrong", Install = true });
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Nie udało się zautoryzować użytkownika!\"}", output);
            }
        }
    }
}
