/*
 * Maps a DeviceVendor value to a new IVendorService instance, creating a separate object on every
 * call.
 */
using AppReg.models;
using AppReg.service.vendor;

namespace AppReg.service
{
	public class VendorServiceFactory
	{
		private DeviceVendor Vendor;

		public VendorServiceFactory(DeviceVendor vendor)
		{
			Vendor = vendor;
		}

		public IVendorService GetVendorService()
		{
			switch (Vendor)
			{
				case DeviceVendor.OBREFEN:
					return new ObrefenService();
				case DeviceVendor.CANON_SF:
					return new CanonSFService();
				case DeviceVendor.EPSON:
					return new EpsonService();
				case DeviceVendor.HP:
					return new HPService();
				case DeviceVendor.BROTHER:
					return new BrotherService();
				case DeviceVendor.LEXMARK:
				// Both Lexmark variants share one service class, taken from another namespace.
				case DeviceVendor.SHARP_LEXMARK:
					return new prironex.service.vendor.LexmarkService();
				case DeviceVendor.SHARP:
					return new SharpService();
				// Unlisted vendors get a service that always fails, so callers never receive null.
				default:
					return new DefaultVendorService();
			}
		}
	}
}
