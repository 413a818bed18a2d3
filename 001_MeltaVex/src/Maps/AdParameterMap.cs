/*
 * Maps AdParameter, a lazily loaded name, value and type record, to the ad_parameter table.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    internal class AdParameterMap : ClassMapping<AdParameter>
    {
        public AdParameterMap()
        {
            Table("ad_parameter");
            Schema("public");

            Lazy(true);

            Id(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_parameter_id_seq" })); });
            // With no column given, NHibernate's default naming derives the column name from the
            // property.
            Property(x => x.Name);
            Property(x => x.Value);
            Property(x => x.Type, map => map.NotNullable(true));
        }
    }
}
