/*
 * Registers or removes an app on a Canon ScanFront device through ConnectionService: log in with
 * the install password, write base info, then reboot. Registering sets externalserver to "1" with
 * a server URL, and removing sets it to "0". Any failure stores a message in error for
 * GetErrorMessage and returns false.
 */
using log4net;
using AppReg.models;
using VendorHandler.Canon.ScanFront;
using VendorHandler.Canon.ScanFront.WebAPI;

namespace AppReg.service.vendor
{
	public class CanonSFService : IVendorService
	{
		private string error = "";

		private static ILog log = LogManager.GetLogger(typeof(CanonSFService));

		public CanonSFService()
		{}

		public string GetErrorMessage()
		{
			return this.error;
		}

		public bool RegisterApp(Device device, InstallData data)
		{
			ConnectionService cs = new ConnectionService(device.Address);
			if (cs.Connect(data.Password))
			{
				var info = new BaseInfo();
				info.externalserver = "1";
				info.serverurl = string.Format("http://{0}:{1}/{2}?id={3}&", data.ServerAddress, data.ServerPort, data.VendorUrl, data.DeviceId);
				if (cs.SetBaseInfo(info))
				{
					// The success path reboots and returns without calling Disconnect. Only a
					// failed SetBaseInfo disconnects.
					cs.RebootDevice();
					return true;
				}
				else
				{
					cs.Disconnect();
					this.error = string.Format("Błąd instalacji aplikacji: {0}", cs.LastError);
				}
			}
			else
			{
				// When login fails, Disconnect is not called.
				this.error = string.Format("Nie udało się zalogować na urządzeniu: {0}", cs.LastError);
			}
			return false;
		}

		public bool RemoveApp(Device device, InstallData data)
		{
			ConnectionService cs = new ConnectionService(device.Address);
			if (cs.Connect(data.Password))
			{
				var info = new BaseInfo();
				// Only externalserver is set here, and serverurl stays unset.
				info.externalserver = "0";
				if (cs.SetBaseInfo(info))
				{
					cs.RebootDevice();
					return true;
				}
				else
				{
					cs.Disconnect();
					this.error = string.Format("Błąd instalacji aplikacji: {0}", cs.LastError);
				}
			}
			else
			{
				this.error = "Nie udało się zalogować na urządzeniu: " + cs.LastError;
			}
			return false;
		}
	}
}
