/*
 * Maps the AdDevice entity to the public.ad_device table with NHibernate's mapping-by-code API.
 * The constructor declares the sequence-based identifier, the scalar columns, four many-to-one
 * references, three one-to-many sets and a many-to-many bag stored in ad_login. Foreign keys are
 * written only through the scalar Id properties. The matching reference properties reuse the same
 * columns but are excluded from inserts and updates, so they act as read-side views that are
 * loaded in the same query.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    /// <summary>
    /// The class holds no state of its own. All configuration happens in the constructor.
    /// </summary>
    public class AdDeviceMap : ClassMapping<AdDevice>
    {
        public AdDeviceMap()
        {
            Table("ad_device");
            Schema("public");
            // Lazy(true) allows NHibernate to return proxies when an AdDevice is loaded by
            // reference. Proxies need the entity's members to be overridable.
            Lazy(true);

            // The identifier is taken from the sequence ad_device_id_seq when the entity is saved,
            // so Id is set before the row is flushed.
            this.Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {sequence = "ad_device_id_seq"})));
            // Properties given no column name use NHibernate's default naming, which takes the
            // property name as the column name.
            this.Property(x => x.Description);
            // This scalar is the writable side of id_device_group. The DeviceGroup reference below
            // reads the same column but never writes it.
            this.Property(x => x.IdDeviceGroup, map =>
                                                {
                                                    map.Column("id_device_group");
                                                    map.NotNullable(true);
                                                });
            this.Property(x => x.Serial);
            // NotNullable marks the column as not-null in the mapping, and schema generation uses
            // that setting.
            this.Property(x => x.Login, map => map.NotNullable(true));
            this.Property(x => x.IdTemplate, map =>
                                             {
                                                 map.Column("id_template");
                                                 map.NotNullable(true);
                                             });
            this.Property(x => x.Password, map =>
                                           {
                                               map.Column("password");
                                               map.NotNullable(true);
                                           });
            this.Property(x => x.Name);
            this.Property(x => x.Active, map => map.NotNullable(true));
            this.Property(x => x.IpAddress, map =>
                                            {
                                                map.Column("ip_address");
                                                map.NotNullable(true);
                                            });
            this.Property(x => x.IdPriceList, map => map.Column("id_price_list"));
            this.Property(x => x.SslSupport, map =>
                                             {
                                                 map.Column(cl =>
                                                            {
                                                                // This default only affects the generated column
                                                                // definition. The property is still inserted, so
                                                                // rows saved through this mapping store the entity's
                                                                // value, not 1.
                                                                cl.Default(1);
                                                                cl.Name("ssl_support");
                                                            });
                                             });

            this.Property(x => x.LimitType, map => map.Column("limit_type"));

            this.Property(x => x.SnmpGet, map => map.Column(cl =>
                                                            {
                                                                cl.Name("snmp_get");
                                                                // The generated snmp_get column is limited to 30
                                                                // characters.
                                                                cl.Length(30);
                                                            }));
            this.Property(x => x.SnmpSet, map => map.Column(cl => cl.Name("snmp_set")));

            this.Property(x => x.SnmpError, map => map.Column("snmp_error"));

            this.Property(x => x.Function, map => map.Column("function"));
            this.Property(x => x.Services, map => map.Column("services"));
            this.Property(x => x.AuthType, map =>
                                           {
                                               map.Column("auth_type");
                                               map.NotNullable(true);
                                           });
            this.Property(x => x.Token, map => map.Column("token"));
            this.Property(x => x.Sequence, map => map.Column("sequence"));

            this.Property(x => x.Type, map =>
                                        {
                                            // Like SslSupport, the default of 1 only shapes the
                                            // schema, because the entity's Type value is always
                                            // inserted.
                                            map.NotNullable(true);
                                            map.Column(cl =>
                                                       {
                                                           cl.Name("type");
                                                           cl.Default(1);
                                                       });
                                        });
            // Insert(false) and Update(false) keep id_device_group from being mapped twice for
            // writes. Changing DeviceGroup alone is therefore not persisted; IdDeviceGroup must be
            // set instead. The join fetch loads the group in the same SELECT as the device.
            this.ManyToOne(x => x.DeviceGroup, x =>
                                               {
                                                   x.Column("id_device_group");
                                                   x.Update(false);
                                                   x.Insert(false);
                                                   x.Fetch(FetchKind.Join);
                                               });

            this.ManyToOne(x => x.AdTemplate, x =>
                                              {
                                                  // This reads the same column as IdTemplate, so the
                                                  // template link is changed through IdTemplate.
                                                  x.Column("id_template");
                                                  x.Update(false);
                                                  x.Insert(false);
                                                  x.Cascade(Cascade.DeleteOrphans);
                                                  x.Fetch(FetchKind.Join);
                                              });

            this.ManyToOne(x => x.AdPhysicalDevice, x =>
                                                    {
                                                        // No scalar property maps id_device_ph here, and
                                                        // this reference is neither inserted nor updated, so
                                                        // this mapping only ever reads that column.
                                                        x.Column("id_device_ph");

                                                        x.Update(false);
                                                        x.Insert(false);
                                                        x.Cascade(Cascade.DeleteOrphans);
                                                        x.Fetch(FetchKind.Join);
                                                    });

            this.ManyToOne(x => x.PriceList, x =>
                                             {
                                                 // NoLazy together with the join fetch means the
                                                 // price list is loaded with the device and is never
                                                 // handed out as a proxy.
                                                 x.Lazy(LazyRelation.NoLazy);
                                                 x.Column("id_price_list");
                                                 x.Update(false);
                                                 x.Insert(false);
                                                 x.Cascade(Cascade.DeleteOrphans);
                                                 x.Fetch(FetchKind.Join);
                                             });

            // Inverse(true) leaves the id_device foreign key to the child's own mapping. Adding an
            // item to Supply without setting the child's side does not link it. With
            // delete-orphan, removing an item from the set deletes its row on flush.
            this.Set(x => x.Supply,
                     bag =>
                     {
                         bag.Inverse(true);
                         bag.Cascade(Cascade.DeleteOrphans);
                         bag.Key(k => k.Column(col => col.Name("id_device")));
                     },
                     a => a.OneToMany());

            // The same rules as for Supply apply to this set: the child owns the foreign key, and
            // removed children are deleted on flush.
            this.Set(x => x.SupplyHistory,
                     bag =>
                     {
                         bag.Inverse(true);
                         bag.Cascade(Cascade.DeleteOrphans);
                         bag.Key(k => k.Column(col => col.Name("id_device")));
                     },
                     a => a.OneToMany());

            // The same rules apply to the jobs set, which is also keyed by id_device.
            this.Set(x => x.AdJobs,
                     bag =>
                     {
                         bag.Inverse(true);
                         bag.Cascade(Cascade.DeleteOrphans);
                         bag.Key(k => k.Column(col => col.Name("id_device")));
                     },
                     a => a.OneToMany());

            // This bag is not inverse, so the device side writes the id_device/id_user rows of
            // ad_login. Because it is a bag, the same user may appear twice. NHibernate rewrites a
            // changed bag by deleting and re-inserting its join rows.
            this.Bag(x => x.CurrentUser,
                     collectionMapping =>
                     {
                         collectionMapping.Table("ad_login");
                         // Saves, not deletes, carry on to the linked users when the device is saved.
                         collectionMapping.Cascade(Cascade.All.Exclude(Cascade.Remove));
                         collectionMapping.Key(k => k.Column("id_device"));
                         // NoLazy loads the linked users whenever a device is loaded. This costs
                         // an extra query per device.
                         collectionMapping.Lazy(CollectionLazy.NoLazy);
                     },
                     map => map.ManyToMany(p => p.Column("id_user")));
        }
    }
}
