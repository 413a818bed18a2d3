/*
 * Joins one user group to one device group, carrying both the raw ids and the related AdUserGroup
 * and AdDeviceGroup objects.
 */
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;

namespace MeltaVex.Domain
{
    public class AdUserDeviceGroup : Model<AdUserDeviceGroup>
    {
        public AdUserDeviceGroup() { }

        public virtual int IdUserGroup { get; set; }
        public virtual int IdDeviceGroup { get; set; }
        public virtual AdDeviceGroup DeviceGroup { get; set; }
        public virtual AdUserGroup UserGroup { get; set; }

    }
}
