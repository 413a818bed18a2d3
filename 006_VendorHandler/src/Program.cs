/*
 * Entry point of the vendor handler. It decrypts its one argument and parses it into InstallData,
 * builds an Installer for the addressed device, and runs either an install or a removal as
 * data.Install asks. Every path, including an exception, ends by printing one InstallResult as
 * JSON.
 */
using System;
using AppReg.models;
using AppReg.service;
using AppReg.utils;
using Newtonsoft.Json;

namespace VendorHandler
{
    class Program
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Expects one argument, the InstallData JSON encrypted with DSCryptography. Prints the
        /// InstallResult as JSON; exit code 0 on success, 255 on failure.
        /// </summary>
        static int Main(string[] args)
        {
            // Configure loads the log4net settings from the application configuration before the
            // try, so the logger is ready when the catch writes to it.
            log4net.Config.XmlConfigurator.Configure();
            InstallResult result;
            try
            {
                if (args.Length == 1)
                {
                    InstallData data = JsonConvert.DeserializeObject<InstallData>(DSCryptography.Decrypt(args[0]));
                    Installer installer = new Installer(new Device(data.DeviceAddress, data.Vendor), data);
                    bool done = data.Install ? installer.Install() : installer.Remove();
                    // The message is empty on success; on failure it is whatever the installer
                    // left in ErrorMessage.
                    result = new InstallResult(done, done ? "" : installer.ErrorMessage);
                }
                else
                {
                    // Any argument count other than exactly one, including none, ends here without
                    // contacting a device.
                    result = new InstallResult(false, "Błędny argument");
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
                // Decryption, JSON and device errors all land here. Only exc.Message reaches the
                // printed result, while the full exception goes to the log.
                result = new InstallResult(false, exc.Message);
            }

            Console.WriteLine(JsonConvert.SerializeObject(result));
            return result.Result ? 0 : 255;
        }
    }
}
