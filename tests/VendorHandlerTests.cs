using Xunit;

namespace Backend.Tests
{
    public class VendorHandlerTests
    {
        [Fact]
        public void UnknownVendorFails()
        {
            var (code, output) = DeviceStandIn.RunVendorHandler(new { v = -1, Install = true });
            Assert.Equal(255, code);
            Assert.StartsWith("{\"Result\":false,\"Message\":\"Nieznany rodzaj urządzenia NULL\"}", output);
        }

        [Fact]
        public void CanonInstallThenRemove()
        {
            int port = Programs.FreePort();
            using (var canon = new DeviceStandIn("canon_scanfront.py", port, "secret"))
            {
                var data = new { v = 3, devaddr = "127.0.0.1:" + port, p = "secret", ip = "10.1.2.3", port = "8080", vu = "scan", devid = "7", Install = true };
                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(data).Output);
                string installed = canon.WaitFor("\"reboots\": 1");
                Assert.Contains("\"externalserver\": \"1\"", installed);
                Assert.Contains("\"serverurl\": \"http://10.1.2.3:8080/scan?id=7&\"", installed);

                Assert.Equal(0, DeviceStandIn.RunVendorHandler(new { v = 3, devaddr = "127.0.0.1:" + port, p = "secret", Install = false }).ExitCode);
                Assert.Contains("\"externalserver\": \"0\"", canon.WaitFor("\"reboots\": 2"));
            }
        }

        [Fact]
        public void CanonWrongPasswordFails()
        {
            int port = Programs.FreePort();
            using (new DeviceStandIn("canon_scanfront.py", port, "secret"))
            {
                var (code, output) = DeviceStandIn.RunVendorHandler(new { v = 3, devaddr = "127.0.0.1:" + port, p = "wrong", Install = true });
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Nie udało się zalogować na urządzeniu: ErrorIllegalAccess\"}", output);
            }
        }
    }
}
