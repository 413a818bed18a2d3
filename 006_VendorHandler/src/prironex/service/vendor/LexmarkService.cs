/*
 * Installs or removes the xpressscan application on a device through a ConnectionService session,
 * as one implementation of the vendor service interface. Both operations replace the process-wide
 * certificate validation callback for the device's address. They authorize only when both login
 * and password are given, then do their device work inside a try whose finally closes the session.
 * Failures are logged, return false and leave a user-facing message that GetErrorMessage hands
 * back.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Reflection;
using prironex.lib.Lexmark;
using prironex.lib.Lexmark.Exceptions;
using AppReg.models;

namespace prironex.service.vendor
{
    public class LexmarkService : AppReg.service.vendor.IVendorService
    {
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LexmarkService));
        /// <summary>
        /// Written only on failure paths, so it holds the message of the most recent failure on
        /// this instance.
        /// </summary>
        private string errorMessage = string.Empty;

        public const string AppId = "xpressscan";
        public const string AppFile = "xpressscan.fls";
        public const string CACert = "rootCA.crt";

        public string GetErrorMessage()
        {
            return errorMessage;
        }

        public bool RegisterApp(Device device,InstallData data)
        {
            // The package is looked up in an Applications folder beside the running assembly. With
            // the assembly in C:\app, that is C:\app\Applications\xpressscan.fls.
            string applicationPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Applications", AppFile);
            if (!File.Exists(applicationPath))
            {
                log.Error("Application file not found \"" + applicationPath + "\"");
                errorMessage = "Brak pliku aplikacji!";
                return false;
            }

            // The device's own certificate, mostly self-signed, is accepted for its address only.
            ServicePointManager.ServerCertificateValidationCallback = AppReg.utils.DeviceCertificate.Check(device.Address);

            // If authorization fails, the method returns before the try block, so CloseSession is
            // not reached on that path.
            ConnectionService connection = new ConnectionService(device.Address);
            if (!String.IsNullOrEmpty(data.Login) && !String.IsNullOrEmpty(data.Password))
            {
                //Authorize user
                if (!connection.Authorize(data.Login, data.Password))
                {
                    log.Error("Unable to authorize user " + data.Login + " to webservice!");
                    errorMessage = "Nie udało się zautoryzować użytkownika!";
                    return false;
                }
            }

            try
            {

                // Any installed copy is deleted first, so the install replaces it rather than
                // meeting an existing app.
                if (connection.HasApp(AppId))
                {
                    connection.DeleteApp(AppId);
                }

                connection.InstallApp(applicationPath);

                //Configuration
                AppSettings appSettings = new AppSettings();
                // The settings are read back after the install. The presence of the version key
                // below is the only check that the app is in place and configurable.
                appSettings.Parse(connection.ReadAppSettings(AppId));
                if(appSettings.HasKey("esf.version.xpressscan"))
                {
                    // Built by plain concatenation with no escaping. BaseUrl "B", VendorUrl "v"
                    // and DeviceId "7" give B/v?id=7, stored wrapped in literal double quotes.
                    string url = data.BaseUrl + "/" + data.VendorUrl + "?id=" + data.DeviceId;
                    appSettings.Add("esf.xpressscan.settings.url", "\"" + url + "\"");

                    if (!String.IsNullOrEmpty(data.Certificate))
                    {
                        // The certificate text is UTF-8 encoded and then base64 encoded, so
                        // multi-line certificate text becomes one quoted single-line value.
                        String b64Cert = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(data.Certificate));
                        appSettings.Add("esf.xpressscan.settings.CACert", "\"" + b64Cert + "\"");
                    }
                    else
                    {
                        // A missing certificate is only a warning. The URL setting is still
                        // written and the call can succeed.
                        log.Warn("Certificate value is empty!");
                    }

                    // All edits above stay local until this call sends the rebuilt settings to the
                    // device.
                    connection.UpdateAppSettings(AppId, appSettings.Build());
                }
                else
                {
                    log.Error("Unable to read application xpressscan version");
                    errorMessage = "Nie udało się odczytać wersji aplikacji!";
                    return false;
                }
            }
            catch (LexmarkException e)
            {
                errorMessage = e.Message;
                log.Error(e);
                return false;
            }
            finally
            {
                connection.CloseSession();
            }
            

            return true;
        }

        /// <summary>
        /// Mirrors the setup of RegisterApp. An app that is not installed counts as a successful
        /// removal.
        /// </summary>
        public bool RemoveApp(Device device,InstallData data)
        {
            ServicePointManager.ServerCertificateValidationCallback = AppReg.utils.DeviceCertificate.Check(device.Address);

            ConnectionService connection = new ConnectionService(device.Address);
            if (!String.IsNullOrEmpty(data.Login) && !String.IsNullOrEmpty(data.Password))
            {
                //Authorize user
                if (!connection.Authorize(data.Login, data.Password))
                {
                    log.Error("Unable to authorize user " + data.Login + " to webservice!");
                    errorMessage = "Nie udało się zautoryzować użytkownika!";
                    return false;
                }
            }

            try
            {

                if (connection.HasApp(AppId))
                {
                    connection.DeleteApp(AppId);
                }
            }
            catch (LexmarkException e)
            {
                errorMessage = e.Message;
                log.Error(e);
                return false;
            }
            finally
            {
                connection.CloseSession();
            }

            return true;
        }
    }
}
