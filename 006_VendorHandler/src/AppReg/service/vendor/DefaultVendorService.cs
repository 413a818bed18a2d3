/*
 * Acts as the fallback for unknown vendors. Both operations log an error and return false, and
 * they record the device so that GetErrorMessage can name its vendor.
 */
using log4net;
using AppReg.models;

namespace AppReg.service.vendor
{
	class DefaultVendorService : IVendorService
	{
		private Device Target;
		private static ILog log = LogManager.GetLogger(typeof(DefaultVendorService));

		public bool RegisterApp(Device device, InstallData data)
		{
			Target = device;
			log.Error(string.Format("Unknown vendor {0}", device.Vendor));
			return false;
		}

		public string GetErrorMessage()
		{
			// Target is set only by RegisterApp or RemoveApp, so one of them must run first.
			return "Nieznany rodzaj urządzenia " + Target.Vendor.ToString();
		}

		public bool RemoveApp(Device device, InstallData data)
		{
			Target = device;
			log.Error(string.Format("Unknown vendor {0}", device.Vendor));
			return false;
		}
	}
}
