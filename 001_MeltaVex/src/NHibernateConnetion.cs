/*
 * Turns the encrypted entry in connection.ini, found beside the assembly, into a connection
 * string. GetConnectionParams reads the value for a section and key, decrypts it and splits it
 * into key=value pairs, throwing on any step that fails. Get then either formats those pairs into
 * an Npgsql string or joins them back as they are. It logs any exception and returns an empty
 * string.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MeltaVex
{
    /// <summary>
    /// Класс для чтения параметров из базы данных.
    /// </summary>
    public static class NHibernateConnetion
    {
        /// <summary>
        /// With parse set, the pairs must include server, port, database, login and password. For
        /// example, "server=h;port=5432;database=d;login=u;password=p" becomes
        /// "server=h;Port=5432;Database=d;User Id=u;Password=p;ConvertInfinityDateTime=true;". A
        /// missing key throws inside the try and so yields the empty string.
        /// </summary>
        public static string Get(string section, string key = "database", bool parse = true)
        {
            var log = LogManager.GetLogger(typeof(NHibernateConnetion));
            try
            {
                Dictionary<string, string> connData = GetConnectionParams(section, key);
                if (parse)
                {
                    var conn = string.Format("server={0};Port={1};Database={2};User Id={3};Password={4};",
                        connData["server"],
                        connData["port"],
                        connData["database"],
                        connData["login"],
                        connData["password"]);
                    conn += "ConvertInfinityDateTime=true;";
                    return conn;
                }
                else
                {
                    // Each pair comes back as key=value followed by a semicolon, in the
                    // dictionary's enumeration order.
                    var conn = "";
                    foreach (var item in connData)
                    {
                        conn += item.Key + "=" + item.Value + ";";
                    }
                    return conn;
                }
            }
            catch (Exception ex)
            {
                // Failures are not passed on; the caller only sees an empty string.
                log.Error(ex.Message);
                log.Error(ex.InnerException);
                return string.Empty;
            }
        }

        public static Dictionary<string, string> GetConnectionParams(string section, string key)
        {
            var log = LogManager.GetLogger(typeof(NHibernateConnetion));
            var connectionFile = Path.Combine(MeltaVex.Utils.IO.AssemblyDirectory, "connection.ini");
            if (File.Exists(connectionFile))
            {
                log.Debug(string.Format("Reading connection string from {0}", connectionFile));
                IniFile iniFile = new IniFile(connectionFile);
                var value = iniFile.IniReadValue(section, key);
                if (string.IsNullOrEmpty(value))
                    throw new Exception("Error 1 while parsing connection.ini");
                var decrypted = DSCryptography.Decrypt(value);
                if (string.IsNullOrEmpty(decrypted))
                    throw new Exception("Error 2 while parsing connection.ini");

                // The decrypted text needs at least one semicolon to pass the length check. Every
                // segment must be exactly one key=value pair, so a trailing semicolon or an '='
                // inside a value raises Error 3. A repeated key makes Dictionary.Add throw.
                var strPairArr = decrypted.Split(';');
                if (strPairArr.Length > 1)
                {
                    var output = new Dictionary<string, string>();
                    foreach (var item in strPairArr)
                    {
                        var pair = item.Split('=');
                        if (pair.Length == 2)
                        {
                            output.Add(pair[0], pair[1]);
                        }
                        else
                        {
                            throw new Exception("Error 3 while parsing connection.ini");
                        }
                    }
                    return output;
                }
                else
                {
                    throw new Exception("Error 3 while parsing connection.ini");
                }
            }
            else
            {
                // A missing file is reported with its full path.
                throw new FileNotFoundException(string.Format("Unable to read connection string from {0}, file not exists!", connectionFile));
            }
        }
    }
}
