/*
 * Holds one module entry of the license: its name, its expiry date text as read by
 * LicenseValidator.DateCompare, and an integer type.
 */
using System;

namespace MeltaVex.License
{
    public class LicenseModule
    {
        public string Name { get; set; }
        public string Date { get; set; }
        public int Type { get; set; }
    }
}
