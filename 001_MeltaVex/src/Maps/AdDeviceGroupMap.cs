/*
 * Maps the AdDeviceGroup entity to the public.ad_device_group table with NHibernate
 * mapping-by-code, with two one-to-many collections and a many-to-many link to device
 * notifications, all keyed on id_device_group.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class AdDeviceGroupMap : ClassMapping<AdDeviceGroup>
    {
        public AdDeviceGroupMap()
        {
            Table("ad_device_group");
            Schema("public");
            Lazy(true);

            // With an assigned generator, NHibernate makes no key, so callers must set Id before
            // saving.
            Id(x => x.Id, map => { map.Generator(Generators.Assigned); });

            Property(x => x.Description);
            Property(x => x.Name, map => map.NotNullable(true));
            Property(x => x.Active, map => map.NotNullable(true));

            Bag(x => x.AdDevices,
                bag =>
                {
                    // Inverse leaves the id_device_group foreign key to the child side, so adding
                    // to this bag alone writes nothing; DeleteOrphans deletes children removed
                    // from it.
                    bag.Inverse(true);
                    bag.Cascade(Cascade.DeleteOrphans);
                    bag.Key(k => k.Column(col => col.Name("id_device_group")));
                },
                a => { a.OneToMany(); });

            Bag(x => x.AdUserDeviceGroup,
                bag =>
                {
                    bag.Inverse(true);
                    bag.Cascade(Cascade.DeleteOrphans);
                    bag.Key(k => k.Column(col => col.Name("id_device_group")));
                },
                a => { a.OneToMany(); });

            Bag(x => x.DeviceNotification, collectionMapping =>
            {
                collectionMapping.Table("ad_device_notification_device_group");
                // Cascade.All passes saves and deletes on to linked notifications, while Inverse
                // means join-table rows are not written from this side.
                collectionMapping.Cascade(Cascade.All);
                collectionMapping.Inverse(true);
                // Specialized overload Key for a simple column name
                collectionMapping.Key(k => k.Column("id_device_group"));
            }, map => map.ManyToMany(p => p.Column("id_device_notification")));
        }
    }
}
