/*
 * License query contract: checks a module by name and lists the modules, devices and options.
 */
using System.Collections.Generic;


namespace MeltaVex.License {
	public interface ILicense {
		bool hasModule(string name);
		List<LicenseModule> getModules();
		List<LicenseDevice> getDevices();
		List<LicenseOption> getOptions();
	}
}
