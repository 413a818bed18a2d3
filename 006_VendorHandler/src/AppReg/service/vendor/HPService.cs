/*
 * Configures an HP device through OXPd. It discovers the device's services over HTTPS on port 443,
 * then uses a UI-configuration proxy to register or unregister a top-level button. When
 * InstallData carries a certificate, a certificate-management proxy imports or removes it. Both
 * public methods first set the process-wide certificate callback and register a WebRequestCreator
 * for the device's https prefix. Registration imports the certificate before adding the button,
 * and removal deletes the button before removing the certificate. Any exception is logged, stored
 * as the error message, and reported as false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AppReg.models;
using log4net;
using Newtonsoft.Json;
using prironex.utils;
using OXPd.Common;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Helpers;
using OXPd.Service.UIConfiguration;
using VendorHandler.HP.Util;
using Encoding = System.Text.Encoding;

namespace AppReg.service.vendor
{
    public class HPService : IVendorService
    {
        private ILog log = LogManager.GetLogger(typeof(HPService));
        /// <summary>
        /// Set only when an exception is caught; a later success does not clear it.
        /// </summary>
        private string errorMessage = string.Empty;

        public string GetErrorMessage()
        {
            return errorMessage;
        }

        public bool RegisterApp(Device device, InstallData data)
        {
            ServicePointManager.ServerCertificateValidationCallback = AppReg.utils.DeviceCertificate.Check(device.Address);

            // WebRequest.RegisterPrefix returns false and changes nothing when the prefix is
            // already registered, so repeated calls for the same device keep the first creator.
            WebRequest.RegisterPrefix($"https://{device.Address}", new WebRequestCreator());

            try
            {
                log.Info($"Discovering features");
                OXPdDiscoveryTree oxpdDiscoveryTree = DiscoveryTreeTranslator.GetOXPdDiscoveryTree(device.Address, 443, true);
                log.Info(JsonConvert.SerializeObject(oxpdDiscoveryTree));
                // The device password from InstallData authenticates every proxy created from the
                // discovery tree.
                var uiConfigProxy = new UIConfigurationProxyFactory().CreateProxy(oxpdDiscoveryTree, device.Address, data.Password);
                
                if (!string.IsNullOrEmpty(data.Certificate))
                {
                    log.Info("Importing certificate");
                    var certificateManagementProxy = new CertificateManagementProxyFactory().CreateProxy(oxpdDiscoveryTree, device.Address, data.Password);
                    // The certificate text is passed as its UTF-8 bytes, with no parsing.
                    certificateManagementProxy.ImportCertificate(Encoding.UTF8.GetBytes(data.Certificate));
                }

                log.Info("Registering button");
                // The UI profile is read first because it supplies the icon width and height used
                // when the button is built.
                uiConfigProxy.RegisterTopLevelButton(GetTopLevelButtonRecord(uiConfigProxy.GetUIProfile(), data));
            }
            catch (Exception e)
            {
                log.Error(e);
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        public bool RemoveApp(Device device, InstallData data)
        {
            ServicePointManager.ServerCertificateValidationCallback = AppReg.utils.DeviceCertificate.Check(device.Address);

            WebRequest.RegisterPrefix($"https://{device.Address}", new WebRequestCreator());

            try
            {
                log.Info($"Discovering features");
                OXPdDiscoveryTree oxpdDiscoveryTree = DiscoveryTreeTranslator.GetOXPdDiscoveryTree(device.Address, 443, true);
                log.Info(JsonConvert.SerializeObject(oxpdDiscoveryTree));
                var uiConfigProxy = new UIConfigurationProxyFactory().CreateProxy(oxpdDiscoveryTree, device.Address, data.Password);

                log.Info("Unregistering button");
                // The button is found by data.Uuid, the same value GetTopLevelButtonRecord assigns
                // as button.id.
                uiConfigProxy.UnregisterTopLevelButton(data.Uuid);

                if (!string.IsNullOrEmpty(data.Certificate))
                {
                    log.Info("Removing certificate");
                    var certificateManagementProxy = new CertificateManagementProxyFactory().CreateProxy(oxpdDiscoveryTree, device.Address, data.Password);
                    certificateManagementProxy.RemoveCertificate(Encoding.UTF8.GetBytes(data.Certificate));
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                errorMessage = e.Message;
                return false;
            }

            return true;
        }

        private string CreateUrl(InstallData data)
        {
            var baseUrl = string.IsNullOrEmpty(data.Certificate)
                ? $"http://{data.ServerAddress}:{data.ServerPort}"
                : $"https://{data.ServerAddress}:{data.ServerSecurePort}";

            return baseUrl + "/" + data.VendorUrl + "/" + data.ModuleUrl + "/default/index?uuid=" + data.Uuid;
        }

        private TopLevelButtonRecord GetTopLevelButtonRecord(UIProfile profile, InstallData data)
        {
            TopLevelButtonRecord button = new TopLevelButtonRecord();
            button.title = new LocalizedString[1]
            {
                new LocalizedString
                {
                    code = "en-US",
                    value = data.AppName
                }
            };
            // Description and title point to the same array instance, so changing one changes the
            // other.
            button.description = button.title;

            button.browserTarget = new BrowserTarget();
            // The query format string is stored literally, with the $AUTHUSER_USERNAME$ token left
            // as is.
            button.browserTarget.initialPostQueryFormatString = "UserName=$AUTHUSER_USERNAME$";

            button.browserTarget.webApplication = new WebResource();
            button.browserTarget.webApplication.binding = Binding.None;
            button.browserTarget.webApplication.uri = CreateUrl(data);

            button.id = data.Uuid;
            button.requestedPosition = 1;

            // logo.png is expected in the same directory as the executing assembly and is resized
            // to the profile's button icon size.
            var imgPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logo.png");
            button.icon = ImageUtil.ResizeImage(imgPath, (int)profile.buttonIconWidth, (int)profile.buttonIconHeight);

            return button;
        }
    }
}
