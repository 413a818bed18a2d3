/*
 * Maps AdModule onto public.ad_module. Its Id uses the assigned generator, so code must set Id
 * before saving, and Name, Number and ExpiryDate are all required.
 */
using System;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    public class AdModuleMap : ClassMapping<AdModule>
    {
        public AdModuleMap()
        {
            Table("ad_module");
            Schema("public");
            Lazy(true);

            Id<int>(x => x.Id, map => { map.Generator(Generators.Assigned); });
            Property<string>(x => x.Name, map => { map.NotNullable(true); });
            Property<int>(x => x.Number, map => { map.NotNullable(true); });
            Property<DateTime>(x => x.ExpiryDate, map => { map.Column("expiry_date"); map.NotNullable(true); });
        }
    }
}
