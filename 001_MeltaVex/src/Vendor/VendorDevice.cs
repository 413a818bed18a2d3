/*
 * Base for vendor-specific device classes: holds the device set by the subclass, exposes it
 * read-only, and keeps one logger shared by all subclasses.
 */
using MeltaVex.Config;
using MeltaVex.Domain;
using MeltaVex.Helper;
using log4net;
using NHibernate;
using NHibernate.Criterion;

namespace MeltaVex.Vendor
{
    public abstract class VendorDevice
    {
        protected AdDevice device;

        public AdDevice Device
        {
            get { return device; }
        }

        protected static ILog log = LogManager.GetLogger(typeof(VendorDevice));

    }
}
