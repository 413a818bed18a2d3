using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Backend.Tests
{
    public class VendorHandlerHPTests
    {
        private static (int ExitCode, string Output) Run(string password, bool install, string ca = null)
        {
            var data = new { v = 2, devaddr = "127.0.0.3", p = password, ip = "10.1.2.3", port = "8080", port_s = "8443", vu = "hp", mu = "print", appname = "Druk", uuid = "u1", ca, Install = install };
            return DeviceStandIn.RunVendorHandler(data);
        }

        /// <summary>Starts the device on 127.0.0.3:443 with a new self-signed certificate (its cert.pem).</summary>
        private static DeviceStandIn StartDevice(out string cert)
        {
            string dir = DeviceStandIn.MakeCertificate("127.0.0.3");
            cert = Path.Combine(dir, "cert.pem");
            return new DeviceStandIn("hp.py", "secret", Path.Combine(dir, "cert.pem"), Path.Combine(dir, "key.pem"));
        }

        [Fact]
        public void HPInstallThenRemove()
        {
            using (var hp = StartDevice(out string cert))
            {
                Assert.StartsWith("{\"Result\":true,", Run("secret", true, File.ReadAllText(cert)).Output);
                string installed = hp.WaitFor("\"changes\": 2");
                Assert.Contains("\"u1\": {\"icon\": \"72x72\", \"position\": 1, \"postQuery\": \"UserName=$AUTHUSER_USERNAME$\", \"title\": \"Druk\", \"uri\": \"https://10.1.2.3:8443/hp/print/default/index?uuid=u1\"}", installed);
                Assert.Contains("\"certificates\": [\"" + new X509Certificate2(cert).Thumbprint + "\"]", installed);

                Assert.Equal(0, Run("secret", false, File.ReadAllText(cert)).ExitCode);
                Assert.Contains("{\"buttons\": {}, \"certificates\": []", hp.WaitFor("\"changes\": 4"));
            }
        }

        [Fact]
        public void HPWrongPasswordFails()
        {
            using (StartDevice(out _))
            {
                var (code, output) = Run("wrong", true);
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"OXPd GetUIProfile failed: Wrong administrator password\"}", output);
            }
        }
    }
}
