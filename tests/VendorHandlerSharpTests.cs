using System.IO;
using Xunit;

namespace Backend.Tests
{
    public class VendorHandlerSharpTests
    {
        /// <summary>Starts the device stand-in on 127.0.0.2:443 with a self-signed certificate made now.</summary>
        private static DeviceStandIn Device(out string cert)
        {
            string dir = DeviceStandIn.MakeCertificate("127.0.0.2");
            cert = File.ReadAllText(Path.Combine(dir, "cert.pem"));
            return new DeviceStandIn("sharp.py", Path.Combine(dir, "cert.pem"), Path.Combine(dir, "key.pem"), "admin", "secret");
        }

        [Fact]
        public void InstallThenRemove()
        {
            using (var device = Device(out string cert))
            {
                var data = new { v = 9, devaddr = "127.0.0.2", l = "admin", p = "secret", ip = "10.1.2.3", port_s = "8443", vu = "sharp", id = "5", appname = "Skanowanie", ca = cert, Install = true };
                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(data).Output);
                Assert.Contains("\"cas\": 1", device.WaitFor("ca-import"));
                string installed = device.WaitFor("reboot");
                Assert.Contains("{\"bundle\": \"QVVUT0xPR0lO\", \"id\": \"2\", \"image\": \"logo.png\", \"name\": \"Skanowanie\", \"url\": \"https://10.1.2.3:8443/sharp/5\"}", installed);
                Assert.Contains("\"order\": [\"1\", \"2\", \"none\"", installed);

                Assert.StartsWith("{\"Result\":true,", DeviceStandIn.RunVendorHandler(new { v = 9, devaddr = "127.0.0.2", l = "admin", p = "secret", ip = "10.1.2.3", port_s = "8443", vu = "sharp", id = "5", Install = false }).Output);
                string removed = device.WaitFor("delete");
                Assert.DoesNotContain("Skanowanie", removed);
                Assert.Contains("\"order\": [\"1\", \"none\"", removed);
            }
        }

        [Fact]
        public void WrongPasswordFails()
        {
            using (Device(out _))
            {
                var (code, output) = DeviceStandIn.RunVendorHandler(new { v = 9, devaddr = "127.0.0.2", l = "admin", p = "wrong", Install = true });
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"Nie udało się zalogować do panelu urządzenia. Sprawdź poprawność danych logowania i spróbuj ponownie.\"}", output);
            }
        }
    }
}
