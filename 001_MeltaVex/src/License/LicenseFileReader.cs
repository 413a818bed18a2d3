/*
 * Locates the license XML file and reads it as raw text, as an XmlDocument, or as the inner text
 * of its first podpis element. The path comes from the constructor argument if one is given.
 * Otherwise the dal.license setting is joined under the assembly directory together with
 * license.xml. Existence is checked when the path is chosen and again before each read, so a file
 * removed later causes FileNotFoundException.
 */
using System;
using System.IO;
using System.Xml;
using MeltaVex.Config;
using MeltaVex.Utils;
using log4net;

namespace MeltaVex.License
{
    public class LicenseFileReader
    {
        public const string LicenseFileName = "license.xml";
        public const string SignatureTagName = "podpis";

        /// <summary>
        /// An unset setting becomes empty here, which the path-less constructor rejects with an
        /// exception.
        /// </summary>
        public static readonly string LicenseDirectory = AppConfig.GetAppSetting("dal.license") ?? string.Empty;

        private string _path;
        private static ILog log = LogManager.GetLogger(typeof(LicenseFileReader));

        public LicenseFileReader()
        {
        }

        /// <param name="path">path to license file</param>
        public LicenseFileReader(string path)
        {
            if(!string.IsNullOrEmpty(path))
            {
                Init(path);
                return;
            }
            if (string.IsNullOrEmpty(LicenseDirectory))
                throw new Exception("Unable to read license directory! " + LicenseDirectory);
            // For example, assembly directory C:\App and setting "lic" give
            // C:\App\lic\license.xml. A rooted setting replaces the assembly directory, as
            // Path.Combine does with rooted parts.
            path = Path.Combine(IO.AssemblyDirectory, LicenseDirectory, LicenseFileName);
            Init(path);
            log.Debug($"License found in {Path.GetFullPath(path)}");
        }

        private void Init(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException($"License not found in {Path.GetFullPath(path)}!");
            _path = path;
        }

        public string GetTextLicense()
        {
            if (!File.Exists(_path)) throw new FileNotFoundException($"License not found in {Path.GetFullPath(_path)}!");
            return File.ReadAllText(_path);
        }

        public XmlDocument GetXmlLicense()
        {
            if (!File.Exists(_path)) throw new FileNotFoundException($"License not found in {Path.GetFullPath(_path)}!");
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(_path);
            return xmlDoc;
        }
        public string GetSignature()
        {
            var nodes = GetXmlLicense().GetElementsByTagName(SignatureTagName);
            // A document without a podpis element gives null at index 0 and a
            // NullReferenceException here. LicenseValidator decrypts this text into the license
            // JSON.
            return nodes[0].InnerText;
        }
    }
}
