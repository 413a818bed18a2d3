/*
 * Installs the scan app on a device through its SOAP registration service. RegisterApp first
 * removes any entry with the same name, builds the app's URLs from InstallData, asks the device
 * which browsers it supports, and sends a PutRegistration. Both public methods add the
 * device-certificate check to ServicePointManager before connecting, catch and log every
 * exception, and record the failure text in error for GetErrorMessage. The entry name made from
 * Uuid links registration and removal.
 */
using AppReg.models;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Obrefen.EIP.DeviceConfiguration;
using Obrefen.EIP.Registration;

namespace AppReg.service.vendor {
    public class ObrefenService : IVendorService {
        /// <summary>
        /// Overwritten on each failure and never cleared on success, so it can still hold an
        /// earlier message.
        /// </summary>
        private string error = "";

        private static readonly ILog log = log4net.LogManager.GetLogger(typeof(ObrefenService));

        public string GetErrorMessage() {
            return error;
        }

        public bool RegisterApp(Device device, InstallData data) {
            // The result is ignored, so a device with no earlier entry still gets registered, even
            // though RemoveApp leaves its message in error.
            RemoveApp(device, data);
            // All three URLs share the prefix BaseUrl/VendorUrl/ModuleUrl and end with the uuid
            // query. For VendorUrl "v", ModuleUrl "m" and uuid "u", Url is .../v/m?uuid=u and
            // DescriptionUrl is .../v/m/default/description?uuid=u.
            var regEntry = new Registration {
                Name = "elvelix_scan_" + data.Uuid,
                Url = data.BaseUrl + "/" + data.VendorUrl + "/" + data.ModuleUrl + "?uuid=" + data.Uuid,
                DescriptionUrl = data.BaseUrl + "/" + data.VendorUrl + "/" + data.ModuleUrl + "/default/description?uuid=" + data.Uuid,
                SmallIconUrl = data.BaseUrl + "/" + data.VendorUrl + "/" + data.ModuleUrl + "/default/logo?uuid=" + data.Uuid,
                VendorName = "Elvelix Sp. z o.o.",
                Description = "elvelix_scan_app"
            };
            try {
                // ServerCertificateValidationCallback is process-wide, so the delegate added here
                // also applies to every later HTTPS connection in the process.
                ServicePointManager.ServerCertificateValidationCallback += AppReg.utils.DeviceCertificate.Check(data.DeviceAddress);
                var client = CreateRegClient(data);
                // Takes the last browser the device reports; an empty list falls back to
                // "secondGenEIPBrowser". For example, ["a","b"] gives "b". Exceptions from the
                // device-information query are caught by the catch below.
                var put = new PutRegistrationRequest {
                    entry = regEntry,
                    BrowserType = GetSupportedBrowsers(device, data)
                            .DefaultIfEmpty("secondGenEIPBrowser")
                            .LastOrDefault()
                };
                client.Connect();
                // A null response is the only failure signal that does not come from an exception.
                if (client.PutRegistration(put) != null) {
                    return true;
                }
                error = "Błąd rejestracji aplikacji";
            } catch (Exception e) {
                log.Error(e);
                error = e.Message;
            }
            return false;
        }

        public bool RemoveApp(Device device, InstallData data) {
            var name = "elvelix_scan_" + data.Uuid;
            try {
                ServicePointManager.ServerCertificateValidationCallback += AppReg.utils.DeviceCertificate.Check(data.DeviceAddress);
                var client = CreateRegClient(data);
                client.Connect();
                // Matches the exact name; only the first match is deleted, using its checksum.
                var existing = client.ListRegistrations()
                            .Where(x => x.name == name)
                            .FirstOrDefault();
                if (existing != null) {
                    client.DeleteRegistration(name, existing.checksum);
                    return true;
                }
                // A missing entry counts as a failure, so RemoveApp returns false.
                error = "Na urządzeniu nie istnieje wskazana aplikacji";
            } catch (Exception e) {
                log.Error(e);
                error = e.Message;
            }
            return false;
        }

        private RegistrationServiceHelper CreateRegClient(InstallData data) {
            return new RegistrationServiceHelper {
                User = data.Login,
                Password = data.Password,
                Device = data.DeviceAddress
            };
        }

        /// <summary>
        /// Reads the supported browser list from the device-information XML, which arrives as a
        /// string and is deserialized into DeviceInformation. Parse errors and missing EIP nodes
        /// are logged and give an empty list. Errors from SetupService or GetDeviceInformation are
        /// not caught here and reach RegisterApp's catch.
        /// </summary>
        private IEnumerable<string> GetSupportedBrowsers(Device device, InstallData data) {
            var client = new DeviceConfigurationServiceHelper {
                User = data.Login,
                Password = data.Password,
                Device = data.DeviceAddress
            };
            client.SetupService();
            var response = client.GetDeviceInformation();
            if (response != null && response.Information != null) {
                try {
                    DeviceInformation info = null;
                    using (StringReader reader = new StringReader(response.Information)) {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DeviceInformation));
                        info = (DeviceInformation)serializer.Deserialize(reader);
                    }
                    return info.EIP.EIPBrowsers.EIPBrowsersSupported;
                } catch (Exception e) {
                    log.Error(e);
                }
            }
            return new List<string>();
        }
    }
}
