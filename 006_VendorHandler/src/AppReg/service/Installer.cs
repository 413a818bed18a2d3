/*
 * Installs or removes an app on a device by choosing a vendor-specific service from the device's
 * vendor and delegating the work to it, logging before and after. Install and Remove each build a
 * fresh service and keep it in Service, so ErrorMessage reports on the most recent call.
 */
using log4net;
using AppReg.models;
using AppReg.service.vendor;

namespace AppReg.service
{
	public class Installer
	{
		private IVendorService Service;

		public Device Target { get; set; }

		public InstallData Data { get; set; }

		private static ILog log = LogManager.GetLogger(typeof(Installer));

		public Installer(Device target, InstallData data)
		{
			Target = target;
			Data = data;
		}

		/// <summary>
		/// Before Install or Remove has run, Service is null and this returns a fixed message
		/// instead of asking a service.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				if (Service != null)
				{
					return Service.GetErrorMessage();
				}
				return "Niezainicjowana obługa urządzenia";
			}
		}

		public bool Install()
		{
			log.Info("Installing app " + Data.VendorUrl + "/" + Data.ModuleUrl + " on " + Target.Address);
			VendorServiceFactory sf = new VendorServiceFactory(Target.Vendor);
			// Replaces any service from an earlier call, so older error messages are lost.
			Service = sf.GetVendorService();
			bool result = Service.RegisterApp(Target, Data);
			log.Info(string.Format("Installing completed with result: {0}", result));
			return result;
		}

		public bool Remove()
		{
			log.Info("Removing app " + Data.VendorUrl + "/" + Data.ModuleUrl + " on " + Target.Address);
			VendorServiceFactory sf = new VendorServiceFactory(Target.Vendor);
			Service = sf.GetVendorService();
			bool result = Service.RemoveApp(Target, Data);
			log.Info(string.Format("Removing completed with result: {0}", result));
			return result;
		}
	}
}
