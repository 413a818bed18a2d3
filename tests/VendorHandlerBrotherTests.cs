using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Vendor 5: the service runs the setting tool (stubs/settingcmd) against stubs/devices/brother.py.</summary>
    public class VendorHandlerBrotherTests
    {
        private static (int ExitCode, string Output) Run(int port, string password, string ca, bool install)
        {
            var data = new { v = 5, devaddr = "127.0.0.1:" + port, p = password, ip = "10.1.2.3", port_s = "8443", vu = "scan", mu = "brother",
                appname = "Skan", id = "5", uuid = "u-" + port, ca, Install = install };
            return DeviceStandIn.RunVendorHandler(data);
        }

        [Fact]
        public void BrotherInstallThenRemove()
        {
            string cert = Path.Combine(DeviceStandIn.MakeCertificate("ca"), "cert.pem");
            int port = Programs.FreePort();
            using (var device = new DeviceStandIn("brother.py", port, "secret"))
            {
                Assert.StartsWith("{\"Result\":true,", Run(port, "secret", File.ReadAllText(cert), true).Output);
                string installed = device.WaitFor("\"applied\": 1");
                Assert.Contains("{\"application_id\": \"xpressscan_5\", \"display_name\": \"Skan\", \"url\": \"https://10.1.2.3:8443/scan/brother/default/index?uuid=u-" + port + "\"", installed);
                Assert.Contains("\"ca_files\": {\"ca_certificate1.bin\": \"" + new X509Certificate2(cert).Thumbprint + "\"}", installed);

                Assert.StartsWith("{\"Result\":true,", Run(port, "secret", File.ReadAllText(cert), false).Output);
                string removed = device.WaitFor("\"applied\": 2");
                Assert.DoesNotContain("xpressscan_5", removed);
                Assert.Contains("\"ca_files\": {}", removed);
            }
        }

        [Fact]
        public void BrotherErrorsReachTheResult()
        {
            int port = Programs.FreePort();
            using (var device = new DeviceStandIn("brother.py", port, "secret"))
            {
                var (code, output) = Run(port, "secret", null, true);
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Nie znaleziono certyfikatu\"}", output);

                // On Linux the tool's exit code (80005, wrong password) reaches the caller cut to 8 bits.
                (code, output) = Run(port, "wrong", File.ReadAllText(Path.Combine(DeviceStandIn.MakeCertificate("ca"), "cert.pem")), true);
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Błąd komendy retrieve: Niezdefiniowany kod błędu: 133 (133)\"}", output);
            }
        }
    }
}
