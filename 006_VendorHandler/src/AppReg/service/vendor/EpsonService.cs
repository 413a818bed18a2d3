/*
 * Registers or removes the app on a device by sending one ConfigurationData through a
 * ConnectionService. Installing fills the first server-settings slot and the first
 * access-control-user slot with the app's URLs, an access token and a fixed user. Removing fills
 * the same slots with empty values. RegisterApp and RemoveApp both go through configure, which
 * sets the certificate callback, builds the request, and treats the call as successful only when
 * the device returns the same config tag. A failure stores a message that GetErrorMessage returns.
 */
using AppReg.models;
using log4net;
using System;
using VendorHandler.Epson.EpsonOpenPlatform;
using OpenPlatform = VendorHandler.Epson.EpsonOpenPlatform.OpenPlatform;
using AccessControl = VendorHandler.Epson.EpsonOpenPlatform.AccessControl;
using Service = VendorHandler.Epson.EpsonOpenPlatform.Service;

namespace AppReg.service.vendor
{
    public class EpsonService : IVendorService
    {
        private static ILog log = LogManager.GetLogger(typeof(EpsonService));

        private const string AccessUserName = "xpressScan";
        private const string AccessUserPass = "<access-user-password>";

        /// <summary>
        /// Holds the message from the last failed configure; a later success does not clear it.
        /// </summary>
        private string error = "";

        public string GetErrorMessage()
        {
            return error;
        }

        public bool RegisterApp(Device device, InstallData data)
        {
            return configure(true, device, data);
        }

        public bool RemoveApp(Device device, InstallData data)
        {
            return configure(false, device, data);
        }

        private bool configure(bool install, Device device, InstallData data)
        {
            // Sets the process-wide ServicePointManager callback for this device address before
            // ConnectionService makes any HTTPS call, so it affects every HTTPS request in the
            // process.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = AppReg.utils.DeviceCertificate.Check(device.Address);

            var service = new ConnectionService(device.Address, "", data.Password);

            // The tag is the MD5 of "xpress_scan_" plus DeviceId, so the same device always gets
            // the same tag. It is sent as both AccessToken and DeviceConfigTag and then compared
            // with the reply.
            string tag = MeltaVex.Utils.MD5Ex.ComputeMd5String("xpress_scan_" + data.DeviceId);
            string url = string.Format("https://{0}:{1}/{2}/default", data.ServerAddress, data.ServerSecurePort, data.VendorUrl);

            // Only index 0 of each array is filled below; the other slots stay null.
            var serverSettings = new OpenPlatform.ServerSettings[2];
            var userSettings = new AccessControl.AccessControlUserSetting[10];

            if (install)
            {
                serverSettings[0] = new OpenPlatform.ServerSettings()
                {
                    InitialWebPageURL = url + "/index?id=" + data.DeviceId,
                    RepresentativeWebPageURL = url + "/app-list",
                    AccessToken = tag,
                    NotificationURL = url + "/notify?id=" + data.DeviceId,
                    NotificationTimeout = 10
                };
                userSettings[0] = new AccessControl.AccessControlUserSetting()
                {
                    UserName = AccessUserName,
                    Password = AccessUserPass,
                    FuncControlFlag = new string[] { "copy", "fax", "scan", "mem_print", "com_print", "color_print" }
                };
            }
            else
            {
                // Removal overwrites slot 0 with blank values; it does not leave the settings out.
                serverSettings[0] = new OpenPlatform.ServerSettings()
                {
                    InitialWebPageURL = "",
                    RepresentativeWebPageURL = "",
                    AccessToken = "",
                    NotificationURL = "",
                    NotificationTimeout = 10
                };
                userSettings[0] = new AccessControl.AccessControlUserSetting()
                {
                    UserName = "",
                    Password = "",
                    FuncControlFlag = new string[0]
                };
            }

            ConfigurationData cd = new ConfigurationData();
            cd.OpenPlatformSettings = new OpenPlatform.OpenPlatformSettings()
            {
                ServerConnection = new OpenPlatform.ServerConnection()
                {
                    ServerSettings = serverSettings,

                    VerifyCertForBrowser = 0, //Wła/Wył: 0 | 1
                    EnableQuotaManagement = 0, //Wła/Wył: 0 | 1
                    DeviceConfigTag = tag,
                    LogLimitOperation = 0 //Dalej/Wyłączone: 0 | 1
                },
            };

            cd.AccessControlSettings = new AccessControl.AccessControlSettings()
            {
                AccessControlBasic = 3, //Dostęp:  0 | 1 | 2 | 3
                AccessControlUserSetting = userSettings
            };

            cd.Services = new Service.Services()
            {
                MSNetwork = new Service.MSNetwork()
                {
                    UseMSNWShare = 1 //z uwierzytelnieniem
                }
            };

            var result = service.Configure(cd, false);

            // Removal also sends DeviceConfigTag = tag, so both install and remove succeed only
            // when the device echoes this exact tag back.
            if (result == null || String.IsNullOrEmpty(result.config_tag) || result.config_tag != tag)
            {
                // Because of the null-conditional, a null result still produces a message, just
                // with an empty error suffix.
                error = "Niepowodzenie konfiguracji urządzenia: " + result?.error;
                log.Error($"Install error {result?.error} reason {result?.reason}");
                return false;
            }

            return true;
        }
    }
}
