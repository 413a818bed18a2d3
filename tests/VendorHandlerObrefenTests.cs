using Xunit;

namespace Backend.Tests
{
    /// <summary>Vendor 0: EIP registration over SOAP (WCF and ASMX clients) against stubs/devices/obrefen.py.</summary>
    public class VendorHandlerObrefenTests
    {
        private static (int ExitCode, string Output) Run(int port, string password, bool install)
        {
            var data = new { v = 0, devaddr = "127.0.0.1:" + port, l = "admin", p = password, uuid = "u1", ip = "10.1.2.3", port_s = "8443",
                vu = "obrefen", mu = "scan", Install = install };
            return DeviceStandIn.RunVendorHandler(data);
        }

        [Fact]
        public void ObrefenInstallThenRemove()
        {
            int port = Programs.FreePort();
            using (var device = new DeviceStandIn("obrefen.py", port, "admin", "secret", "firstGenEIPBrowser", "thirdGenEIPBrowser"))
            {
                Assert.StartsWith("{\"Result\":true,", Run(port, "secret", true).Output);
                string installed = device.WaitFor("elvelix_scan_u1");
                Assert.Contains("\"BrowserType\": \"thirdGenEIPBrowser\"", installed);
                Assert.Contains("\"Url\": \"https://10.1.2.3:8443/obrefen/scan?uuid=u1\"", installed);

                Assert.StartsWith("{\"Result\":true,", Run(port, "secret", false).Output);
                device.WaitFor("{\"registrations\": {}}");
                var (code, output) = Run(port, "secret", false);
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Na urządzeniu nie istnieje wskazana aplikacji\"}", output);
            }
        }

        [Fact]
        public void ObrefenWrongPasswordFails()
        {
            int port = Programs.FreePort();
            using (var device = new DeviceStandIn("obrefen.py", port, "admin", "secret"))
            {
                Assert.StartsWith("{\"Result\":true,", Run(port, "secret", true).Output);
                device.WaitFor("elvelix_scan_u1");

                // Remove: the device's fault to DeleteRegistration (WCF); install: to GetDeviceInformation (ASMX).
                foreach (bool install in new[] { false, true })
                {
                    var (code, output) = Run(port, "wrong", install);
                    Assert.Equal(255, code);
                    Assert.StartsWith("{\"Result\":false,\"Message\":\"Authentication failed\"}", output);
                }
            }
        }
    }
}
