/*
 * Runs in one of two modes. With two non-empty arguments it stores them as the abbyyPath and
 * appPath app settings in the executable's config file, then exits with code 0, or 1 on a
 * configuration error. With any other arguments it runs WatcherService as a Windows service, which
 * reads those two settings in its constructor.
 */
using System;
using System.Configuration;
using System.ServiceProcess;

namespace OcrService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Exactly two arguments are needed. One argument, three arguments, or an empty string
            // in either position falls through to service mode.
            if (args.Length == 2
                && !String.IsNullOrEmpty(args[0])
                && !String.IsNullOrEmpty(args[1]))
            {
                AddOrUpdateAppSettings("abbyyPath", args[0]);
                AddOrUpdateAppSettings("appPath", args[1]);
                Environment.Exit(0);
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                {
                    new WatcherService()
                };
                ServiceBase.Run(ServicesToRun);
            }
        }

        #region Configuration helpers

        public static void AddOrUpdateAppSettings(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;
                // Adds the key when it is absent; otherwise it overwrites the existing value, so
                // running setup again just replaces both paths.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }
                // Modified mode writes only the changed settings. RefreshSection drops the cached
                // section so later reads in this process see the new values.
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException) { Environment.Exit(1); }
        }
        #endregion
    }
}
