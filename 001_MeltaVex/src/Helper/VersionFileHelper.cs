/*
 * Downloads a text from the address in the updAddr config key, decrypts it, and pulls the
 * <version> value out of it. A failed download is logged and becomes null, which GetXmlVersionText
 * turns into an exception. GetNewVersion catches every failure and returns an empty string
 * instead, so callers never see an exception from it.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using MeltaVex.Domain;
using log4net;

namespace MeltaVex.Helper
{
    [Obsolete]
    public static class VersionFileHelper
    {
        private static ILog log = LogManager.GetLogger(typeof(VersionFileHelper));
        
        private static string DownloadVerTxt()
        {
            string verTxt = null;
            try
            {
                using (var client = new WebClient())
                    verTxt = client.DownloadString(AdConfig.Get("updAddr"));
            }
            catch(Exception e)
            {
                log.Error(e);
            }
            return verTxt;
        }

        /// <exception cref="System.Exception">Bad decryption results or unable to download file</exception>
        private static string GetXmlVersionText()
        {
            string text = DownloadVerTxt();
            // Null or empty covers both a failed download (null from the catch above) and an empty
            // response.
            if (string.IsNullOrEmpty(text)) throw new Exception("Unable to download ver.txt!");
            return DSCryptography.Decrypt(text);
        }

        /// <summary>
        /// возвращает версию последней сборки из файла version.txt, если случилась ошибка - возвращает пустую строку
        /// </summary>
        /// <returns></returns>
        public static string GetNewVersion()
        {
            try {
                string text = GetXmlVersionText();
                // The greedy .+ does not cross line breaks, so '<version>1.2.3</version>' gives
                // group 1 '1.2.3'. Two tags on one line would be captured together with the text
                // between them.
                var regex = new Regex( @"<version>(.+)<\/version>");
                var m = regex.Match(text);
                if (m.Success) return m.Groups[1].Value;
                return string.Empty;
            }
            catch( Exception e ) {
                log.Error(e);
                return string.Empty;
            }
        }
    }
}
