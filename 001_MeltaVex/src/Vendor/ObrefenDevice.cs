/*
 * Decides for one device whether jobs may be deleted, using two application settings.
 * jobdelete.auth selects which delete occasions are allowed, and jobdelete.filter limits the
 * devices by IP address.
 */
using MeltaVex.Config;
using MeltaVex.Domain;
using MeltaVex.Helper;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Linq;

namespace MeltaVex.Vendor
{
    public class ObrefenDevice : VendorDevice
    {
        public ObrefenDevice(AdDevice device)
        {
            this.device = device;
        }

        public bool IsDeleteJobEnable(DeleteType type)
        {
            var optD = AppConfig.GetAppSetting("jobdelete.auth");

            // ALL always passes. LOGOUT needs auth "1" or "3", and LOGIN needs "2" or "3".
            var isStateCompetent =
                (type == DeleteType.ALL)
                ||((type == DeleteType.LOGOUT) && (optD.Equals("1") || optD.Equals("3")))
                ||((type == DeleteType.LOGIN) && (optD.Equals("2") || optD.Equals("3")));

            // The filter is a semicolon list with empty entries dropped. An empty list admits
            // every device; otherwise the device's IP must equal an entry exactly.
            var ipList = AppConfig.GetAppSetting("jobdelete.filter").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var isIpCompetent = 
                ( ipList.Count == 0 )
                || ipList.Contains(this.device.IpAddress);

            return isIpCompetent && isStateCompetent;
        }

    }
}
