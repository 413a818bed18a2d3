/*
 * An immutable pair of a device address and its vendor, set only through the constructor.
 */
namespace AppReg.models {
    public class Device {
        public string Address { get; private set; }

        public DeviceVendor Vendor { get; private set; }

        public Device(string address, DeviceVendor vendor) {
            Vendor = vendor;
            Address = address;
        }
    }
}
