/*
 * Maps the language codes "pl" and "en" to culture names and builds CultureInfo objects for the
 * configured default language or for a given code.
 */
using MeltaVex.Domain;
using System.Collections.Generic;
using System.Globalization;

namespace MeltaVex.Text
{
    public class Languages
    {

        public static Dictionary<string, string> CultureMap = new Dictionary<string, string>()
        {
            {"pl", "pl-PL" },
            {"en", "en-US" }
        };

        public static string GetDefualtLanguage()
        {
            return AdConfig.Get("default_lang");
        }

        public static string GetMappedDefaultLanguage()
        {
            // The dictionary lookup is case-sensitive and throws KeyNotFoundException for any code
            // other than "pl" or "en". GetCulture behaves the same way.
            return CultureMap[GetDefualtLanguage()];
        }

        public static CultureInfo GetDefaultCulture()
        {
            return new CultureInfo(GetMappedDefaultLanguage());
        }

        public static CultureInfo GetCulture(string yiiLang)
        {
            return new CultureInfo(CultureMap[yiiLang]);
        }
    }
}
