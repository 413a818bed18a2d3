/*
 * Maps the RpPriceList entity to the rp_price_list table with NHibernate's by-code mapping. Each
 * price property is a decimal column with a lowercase name, and the creation date is a separate
 * column.
 */
using System;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Type;

namespace MeltaVex.Maps
{
    public class RpPriceListMap : ClassMapping<Domain.RpPriceList>
    {
        public RpPriceListMap()
        {
            this.Table("rp_price_list");
            // The table is looked up in the public schema.
            this.Schema("public");
            // Lazy loading lets NHibernate return proxies that load the row on first access.
            this.Lazy(true);
            // New ids come from the rp_price_list_id_seq database sequence and are not assigned by
            // the caller.
            this.Id<int>(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "rp_price_list_id_seq" })); });
            this.Property<decimal>(x => x.A4BW, map => { map.Column("a4bw"); });
            this.Property<decimal>(x => x.A4C, map => { map.Column("a4c"); });
            this.Property<decimal>(x => x.A3BW, map => { map.Column("a3bw"); });
            this.Property<decimal>(x => x.A3C, map => { map.Column("a3c"); });
            this.Property<decimal>(x => x.PA4, map => { map.Column("pa4"); });
            this.Property<decimal>(x => x.PA3, map => { map.Column("pa3"); });
            this.Property<decimal>(x => x.DA3BW, map => { map.Column("da3bw"); });
            this.Property<decimal>(x => x.DA3C, map => { map.Column("da3c"); });
            this.Property<DateTime>(x => x.CreateDate, map => { map.Column("create_date"); });
            this.Property<decimal>(x => x.scan, map => { map.Column("scan"); });
            this.Property<decimal>(x => x.fax, map => { map.Column("fax"); });
        }
    }
}
