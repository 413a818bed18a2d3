/*
 * Shared contract for vendor-specific install and removal. After a call returns false,
 * GetErrorMessage supplies the reason.
 */
using AppReg.models;

namespace AppReg.service.vendor {
    public interface IVendorService {
        bool RegisterApp(Device device, InstallData data);

        bool RemoveApp(Device device, InstallData data);

        string GetErrorMessage();
    }
}
