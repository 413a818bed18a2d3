/*
 * Reads application settings from the executable's appSettings section and falls back to the
 * built-in default table when a key is missing or empty. The int and bool overloads parse that
 * text on request. SetAppSetting writes a key to the config file, saves it and refreshes the
 * cached section so later reads see the change.
 */
using MeltaVex;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;

namespace MeltaVex.Config {
	/// <summary>
	/// Manejo de parametros de configuracion.
	/// </summary>
	public static class AppConfig {

		/// <summary>
		/// A key absent from both this table and the config file makes GetAppSetting throw
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<string, string> DefaultAppSettings = new Dictionary<string, string>() {
			{ "mod4_output_format", "PDF" },
			{ "dal.license", "..\\license" },
			{ "lpd.port", "515" },
			{ "lpd.lockwait", "1000" },
			{ "lpd.queue.secure", "2" },
			{ "lpd.queue.direct", "2" },
			{ "lpd.queue.forceName", "" },
			{ "spooler", "spooler" },
			{ "spooler.clean", "60" },
			{ "report.reload", "1" },
			{ "update.reload", "60" },
			{ "module.reload", "1" },
			{ "jobdelete.reload", "1" },
			{ "jobdelete.type", "1" },
			{ "jobdelete.auth", "0" },
			{ "jobdelete.filter", "" },
			{ "host.http", "58181" },
			{ "host.https", "50444" },
			{ "template.putasync", "true" },
			{ "report.async", "true" },
			{ "report.async.threads", "8" },
			{ "supply.async", "true" },
			{ "supply.async.threads", "4" },
			{ "supply.dornenia.compare", "false" },
			{ "jobdelete.async", "true" },
			{ "jobdelete.async.threads", "8" },
			{ "JobLimitsAPIUrl", "/JobLimitsService" },
			{ "AuthUrl", "/AuthService" },
			{ "SslProtocols", "Tls12" },
			{ "PostgreSQLBinPath", "..\\PostgreSQL\\bin" },
			{ "specialModule", "false" },
			{ "obrefen.auth.addEmail", "true" },
			{ "share.letter", "V:" },
			{ "share.mapLetter", "true" },
			{ "print.delay", "0" },
			{ "email.sender", "1" },
			{ "host.cmd.unsecure", "false" }
		};

		public static string GetAppSetting(string name) {
			string setting = System.Configuration.ConfigurationManager.AppSettings[name];
			if (string.IsNullOrEmpty(setting)) {
				// An empty configured value counts as unset, so it cannot override a default.
				setting = DefaultAppSettings[name];
			}
			return setting;
		}

		/// <summary>
		/// On text like 'abc', TryParse returns false and sets setting to 0.
		/// </summary>
		public static bool GetAppSetting(string name, out int setting) {
			return Int32.TryParse(AppConfig.GetAppSetting(name), out setting);
		}

		/// <summary>
		/// Boolean.TryParse accepts true or false in any letter case, as in the default 'true'.
		/// </summary>
		public static bool GetAppSetting(string name, out bool setting) {
			return Boolean.TryParse(AppConfig.GetAppSetting(name), out setting);
		}

		public static void SetAppSetting(string key, string value) {

			System.Configuration.Configuration configuration =
				System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

			if (configuration.AppSettings.Settings[key] == null) {
				configuration.AppSettings.Settings.Add(key, value);
			} else {
				configuration.AppSettings.Settings[key].Value = value;
			}

			configuration.Save();
			// Without this refresh, ConfigurationManager would keep returning the cached, older
			// values.
			System.Configuration.ConfigurationManager.RefreshSection("appSettings");
		}

	}
}
