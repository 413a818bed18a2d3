/*
 * Maps the internal AdSupplyHistory class onto public.ad_supply_history. Each row holds
 * information text, a required type and a required date, and is tied to a device.
 */
using System;
using System.Linq;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    class AdSupplyHistoryMap : ClassMapping<AdSupplyHistory>
    {
        public AdSupplyHistoryMap()
        {
            Table("ad_supply_history");
            Schema("public");
            Lazy(true);
            
            // NHibernate takes the next ad_supply_history_id_seq value when the entity is saved,
            // so new rows need no Id set.
            Id<int>(x => x.Id, map =>
            {
                map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_supply_history_id_seq" }));
            });

            Property<string>(x => x.Information);
            // col.Default only affects schema generated from this map; inserts still write the
            // property's own value, which is 0 for an unset short.
            Property<short>(x => x.Type, map => { map.NotNullable(true); map.Column(col => { col.Name("type"); col.Default(0); }); });
            Property<DateTime>(x => x.Date, map => { map.NotNullable(true); map.Column(col => { col.Name("date"); }); });

            // Every history row must point to a device; nothing cascades through this reference,
            // so deleting a row leaves its device.
            ManyToOne<AdDevice>(x => x.Device, x =>
            {
                x.Column("id_device");
                x.Update(true);
                x.Insert(true);
                x.Cascade(Cascade.None);
                x.NotNullable(true);
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
