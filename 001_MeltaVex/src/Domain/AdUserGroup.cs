/*
 * Named user group with an active flag, its users, its device-group links and its shared
 * templates. The constructor creates empty lists for the device-group links and templates, but
 * AdUsers stays null until assigned.
 */
using System.Collections.Generic;
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;

namespace MeltaVex.Domain
{
    public class AdUserGroup : Model<AdUserGroup>
    {
        public AdUserGroup()
        {
            this.AdUserDeviceGroup = new List<AdUserDeviceGroup>();
            this.ShareTemplate = new List<AdShareTemplate>();
        }

        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual bool Active { get; set; }
        public virtual IList<AdUser> AdUsers { get; set; }
        public virtual IList<AdUserDeviceGroup> AdUserDeviceGroup { get; set; }
        public virtual IList<AdShareTemplate> ShareTemplate { get; set; }
    }
}
