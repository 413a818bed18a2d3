/*
 * Maps supplies onto public.ad_supply: four optional columns, three required status columns with a
 * default of 0, a required date, two device references and an inverse set of supply parameters
 * keyed by id_supply. Loading a supply brings in both devices through joins in the same query.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System.Data.SqlTypes;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    internal class AdSupplyMap : ClassMapping<AdSupply>
    {
        public AdSupplyMap()
        {
            Table("ad_supply");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_supply_id_seq" })));
            Property(x => x.BW, map => { map.Column("bw"); });
            Property(x => x.BWA3, map => { map.Column("bwa3"); });
            Property(x => x.Color, map => { map.Column("color"); });
            Property(x => x.ColorA3, map => { map.Column("colora3"); });
            Property(x => x.StatusError, map => {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.Name("status_error");
                    // The default only shapes generated schema; inserts still send the entity's
                    // own value for this column.
                    col.Default(0);
                });
            });
            Property(x => x.StatusSupply, map => {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.Name("status_supply");
                    col.Default(0);
                });
            });
            Property(x => x.StatusTray, map => {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.Name("status_tray");
                    col.Default(0);
                });
            });
            Property(x => x.Date, map =>
            {
                map.Column("date");
                map.NotNullable(true);
            });
            ManyToOne(x => x.AdPhysicalDevice, x =>
            {
                x.Column("id_device_ph");
                x.Update(true);
                x.Insert(true);
                // Persist cascades a new physical device along with the supply; Device has no
                // cascade, so a new Device must be saved before the supply is flushed.
                x.Cascade(Cascade.Persist);
                // Join fetch loads the device in the same select instead of leaving a lazy proxy.
                x.Fetch(FetchKind.Join);
            });
            ManyToOne(x => x.Device, x =>
            {
                x.Column("id_device");
                x.Update(true);
                x.Insert(true);
                x.Fetch(FetchKind.Join);
            });
            Set(x => x.SupplyParam, bag =>
            {
                // Inverse: the parameter side owns id_supply, so each SupplyParam must reference
                // its supply for the key to be written.
                bag.Inverse(true);
                bag.Cascade(Cascade.Persist);
                bag.Key(k => k.Column(col => col.Name("id_supply")));
            },
              a => a.OneToMany()
            );
        }
    }
}
