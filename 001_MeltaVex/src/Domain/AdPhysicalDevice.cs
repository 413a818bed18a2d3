/*
 * Persisted physical device with a serial number, model, creation and last-communication times,
 * and sets of related supplies and devices. The constructor leaves both sets null.
 */
using NHibernate;
using System;
using System.Collections.Generic;

namespace MeltaVex.Domain
{
    public class AdPhysicalDevice : Model<AdPhysicalDevice>
    {
        public AdPhysicalDevice()
        {

        }

        public virtual string SN { get; set; }

        public virtual string Model { get; set; }

        public virtual DateTime CreationDate { get; set; }

        public virtual DateTime LastComunnication { get; set; }

        public virtual ISet<AdSupply> AdSupplies { get; set; }

        public virtual ISet<AdDevice> AdDevices { get; set; }
    }
}
