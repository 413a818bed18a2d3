/*
 * Maps AdPhysicalDevice to the public.ad_device_ph table for NHibernate. Ids come from a database
 * sequence, and the device has two one-to-many child sets, both joined on id_device_ph. Because
 * both sets are inverse, the child rows write that foreign key, not the device.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    public class AdPhysicalDeviceMap : ClassMapping<AdPhysicalDevice>
    {
        public AdPhysicalDeviceMap()
        {
            Table("ad_device_ph");
            Schema("public");
            Lazy(true);
            // NHibernate reads the next value of ad_device_ph_id_seq when a device is saved, so
            // the id is known before the insert runs.
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_device_ph_id_seq" })));
            Property(x => x.SN, map =>
            {
                map.Column("sn");
                map.NotNullable(true);
                map.Unique(true);
            });
            Property(x => x.Model, map =>
            {
                map.Column("model");
                map.NotNullable(true);
            });
            Property(x => x.CreationDate, map =>
            {
                map.Column("creation_date");
                map.NotNullable(true);
            });
            Property(x => x.LastComunnication, map =>
            {
                map.Column("last_communication_date");
                map.NotNullable(true);
            });
            Set(x => x.AdSupplies, bag =>
            {
                bag.Inverse(true);
                // With DeleteOrphans, a supply removed from AdSupplies is deleted when the session
                // flushes. A supply added to the set still needs its own device reference set,
                // because Inverse leaves id_device_ph to the child.
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col =>
                {
                    col.Name("id_device_ph");
                }));
            },
            a =>
            {
                a.OneToMany();
            });
            Set(x => x.AdDevices, bag =>
            {
                bag.Inverse(true);
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col =>
                {
                    col.Name("id_device_ph");
                }));
            },
            a =>
            {
                a.OneToMany();
            });
        }
    }
}
