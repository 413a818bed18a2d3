/*
 * Holds the deserialized license as lists of devices, modules and options. Each lookup returns the
 * first entry whose key equals the argument with an ordinal, case-sensitive comparison, or null
 * when none matches; duplicate keys are allowed, but only the first one is ever found.
 */
using System.Collections.Generic;
using System.Linq;

namespace MeltaVex.License
{
    /// <summary>
    /// Структура, в которую должен десериализоваться файл лицензии
    /// </summary>
    public class LicenseCaption
    {
        public List<LicenseDevice> Devices = new List<LicenseDevice>();
        public List<LicenseModule> Modules = new List<LicenseModule>();
        public List<LicenseOption> Options = new List<LicenseOption>();

        internal LicenseDevice GetDevice(string serial)
        {
            return Devices.Where(x => x.Serial == serial).FirstOrDefault();
        }

        internal LicenseModule GetModule(string name)
        {
            return Modules.Where(x => x.Name == name).FirstOrDefault();
        }

        internal LicenseOption GetOption(string name)
        {
            return Options.Where(x => x.Name == name).FirstOrDefault();
        }
    }

    public class LicenseDevice
    {
        public string Serial { get; set; }
    }
}
