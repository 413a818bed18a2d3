/*
 * A named group of devices that can be switched on or off, linked to its devices, to user
 * assignments through AdUserDeviceGroup and to device notifications; its constructor leaves these
 * lists unset.
 */
using System.Collections.Generic;

namespace MeltaVex.Domain
{
    public class AdDeviceGroup : Model<AdDeviceGroup>
    {
        public AdDeviceGroup()
        {
        }

        public virtual string Description { get; set; }

        public virtual string Name { get; set; }

        public virtual short Active { get; set; }

        public virtual IList<AdDevice> AdDevices { get; set; }
        public virtual IList<AdUserDeviceGroup> AdUserDeviceGroup { get; set; }
        public virtual IList<AdDeviceNotification> DeviceNotification { get; set; }
    }
}
