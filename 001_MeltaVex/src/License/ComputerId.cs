/*
 * Builds a machine fingerprint from WMI and the registry and returns it as an uppercase hex MD5
 * digest. GetComputerId reads the first non-null baseboard serial, the first non-null processor
 * id, and the volume serial of the drive holding the system directory. When no processor id is
 * found, the Windows ProductID from the registry takes its place. The pieces are joined into one
 * tagged string, which CalculateMD5Hash hashes. Any exception is logged and yields an empty
 * string, and an empty input hashes to an empty string, so GetComputerID returns "" instead of
 * throwing.
 */
using log4net;
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace MeltaVex.License
{
    public class ComputerId
    {
        /* **********************************************
            Unique information using WMI and registry:
            - Motherboard Serial
            - CPU Id
            - Logical Drive Serial
        ********************************************** */

        private static ILog log = LogManager.GetLogger(typeof(ComputerId));

        /// <summary>
        /// LicenseValidator compares this value with the license's ComputerID option, so changing
        /// the pieces, their order or the tagged format changes the id of every machine.
        /// </summary>
        public static string GetComputerID()
        {
            return CalculateMD5Hash(GetComputerId());
        }


        private static string GetComputerId()
        {
            string cpuId = string.Empty;
            string mbSerial = string.Empty;
            try
            {
                //---MOTHERBOARD---
                ManagementClass mbs = new ManagementClass("Win32_BaseBoard");
                if (mbs != null)
                {
                    var moc = mbs.GetInstances();
                    if (moc != null && moc.Count > 0)
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            if (mo.Properties["SerialNumber"] != null && mo.Properties["SerialNumber"].Value != null)
                            {
                                mbSerial = mo.Properties["SerialNumber"].Value.ToString();
                                break; //only one needed
                            }
                        }
                    }
                }
                //---CPU ID---
                mbs = new ManagementClass("Win32_Processor");
                if (mbs != null)
                {
                    var moc = mbs.GetInstances();
                    if (moc != null && moc.Count > 0)
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            // only return cpuInfo from first CPU
                            if (mo.Properties["ProcessorID"] != null && mo.Properties["ProcessorID"].Value != null)
                            {
                                cpuId = mo.Properties["ProcessorID"].Value.ToString();
                                break; //only one needed
                            }
                        }
                    }
                }

                //---HDD ID---
                string hddId = string.Empty;
                // Path.GetPathRoot of C:\Windows\system32 is C:\ and Substring(0, 2) keeps "C:",
                // giving the WMI object path Win32_logicaldisk.deviceid="C:".
                hddId = "Win32_logicaldisk.deviceid=\"" + Path.GetPathRoot(Environment.SystemDirectory).Substring(0, 2) + "\"";
                ManagementObject disk = new ManagementObject(hddId);
                // When the volume reports no serial, hddId keeps the WMI path text built above,
                // and that text then becomes the D= part.
                if (disk["VolumeSerialNumber"] != null)
                {
                    hddId = disk["VolumeSerialNumber"].ToString();
                }

                //---WINDOWS SERIAL---
                if (string.IsNullOrEmpty(cpuId))
                {
                    // Registry.GetValue returns the given default when the value is missing, but
                    // null when the key is missing. ToString on null then throws, and the catch
                    // turns that into an empty id.
                    cpuId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductID", string.Empty).ToString();
                }
                if (string.IsNullOrEmpty(cpuId) && string.IsNullOrEmpty(mbSerial) && string.IsNullOrEmpty(hddId))
                {
                    throw new Exception("Unable to generate Computer ID: ID and Serial is empty!");
                }

                //---RETURN---
                return $"Xpress-P={cpuId}-M={mbSerial}-D={hddId}";
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Error(e.StackTrace);
                return string.Empty;
            }
        }

        private static string CalculateMD5Hash(string input)
        {
            // An empty id passes through as empty rather than being hashed, so callers can detect
            // failure with IsNullOrEmpty.
            if (string.IsNullOrEmpty(input)) return "";
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding replaces any non-ASCII character with '?', so serials differing only
            // in such characters hash alike.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" gives two uppercase hex digits per byte (byte 10 becomes "0A"), so the
                // 16-byte digest becomes a 32-character string.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
