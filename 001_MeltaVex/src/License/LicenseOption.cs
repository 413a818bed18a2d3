/*
 * Holds one name/value pair of the license, such as the ComputerID and Number options that
 * LicenseValidator reads.
 */
namespace MeltaVex.License
{
    public class LicenseOption
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
