/*
 * Maps the AdError entity to the lazily loaded ad_error table, with ids taken from a sequence.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    internal class AdErrorMap : ClassMapping<AdError>
    {
        public AdErrorMap()
        {
            Table("ad_error");
            Schema("public");

            Lazy(true);

            Id(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_error_id_seq" })); });

            // Each property is bound to a lowercase column of the same meaning, with no length or
            // nullability constraints, so the database column definitions decide those.
            Property(x => x.Type, map => map.Column("type"));
            Property(x => x.Subtype, map => map.Column("subtype"));
            Property(x => x.Link, map => map.Column("link"));
            Property(x => x.Status, map => map.Column("status"));
            Property(x => x.Details, map => map.Column("details"));
            Property(x => x.Date, map => map.Column("date"));
            Property(x => x.UpdateDate, map => map.Column("update_date"));
        }
    }
}
