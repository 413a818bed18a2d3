using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using AppReg.utils;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests
{
    public class VendorHandlerHPTests
    {
        private static (int ExitCode, string Output) Run(string password, bool install, string ca = null)
        {
            var data = new { v = 2, devaddr = "127.0.0.3", p = password, ip = "10.1.2.3", port = "8080", port_s = "8443", vu = "hp", mu = "print", appname = "Druk", uuid = "u1", ca, Install = install };
            string exe = Path.Combine(Programs.OutputDir("006_VendorHandler"), "VendorHandler.exe");
            return Programs.Run(exe, DSCryptography.Encrypt(JsonConvert.SerializeObject(data)));
        }

        /// <summary>Starts the device on 127.0.0.3:443 with a new self-signed certificate (cert.pem in dir).</summary>
        private static DeviceStandIn StartDevice(string dir)
        {
            var info = new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.3 -days 1 -keyout key.pem -out cert.pem")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true,
            };
            using (var openssl = Process.Start(info))
            {
                openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
            }
            return new DeviceStandIn("hp.py", "secret", Path.Combine(dir, "cert.pem"), Path.Combine(dir, "key.pem"));
        }

        [Fact]
        public void HPInstallThenRemove()
        {
            string dir = Programs.TempDir(), cert = Path.Combine(dir, "cert.pem");
            using (var hp = StartDevice(dir))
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
            using (StartDevice(Programs.TempDir()))
            {
                var (code, output) = Run("wrong", true);
                Assert.Equal(255, code);
                Assert.StartsWith("{\"Result\":false,\"Message\":\"OXPd GetUIProfile failed: Wrong administrator password\"}", output);
            }
        }
    }
}
