/*
 * Maps AdProject to public.ad_project with ids from ad_project_id_seq. Name and Value get explicit
 * lower-case columns, while Active takes NHibernate's default column name, which is the property
 * name.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    class AdProjectMap : ClassMapping<AdProject>
    {
        public AdProjectMap()
        {
            Table("ad_project");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_project_id_seq" })));
            Property(x => x.Name, map => map.Column("name"));
            Property(x => x.Value, map => map.Column("value"));
            Property(x => x.Active);
        }
    }
}
