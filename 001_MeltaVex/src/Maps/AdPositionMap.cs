/*
 * Maps AdPosition to public.ad_position with ids from a sequence. Name, Position and Type keep
 * their default column names, and every position must reference a share template through
 * id_share_template.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    class AdPositionMap : ClassMapping<AdPosition>
    {
        public AdPositionMap()
        {
            Table("ad_position");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_position_id_seq" })));
            Property(x => x.Name);
            Property(x => x.Position);
            Property(x => x.Type);
            ManyToOne(x => x.ShareTemplate, x =>
            {
                x.Column("id_share_template");
                x.Update(true);
                x.Insert(true);
                // Nothing cascades to the template, so deleting a position leaves it to the other
                // positions that share it.
                x.Cascade(Cascade.None);
                x.NotNullable(true);
                // The template is loaded with an outer join in the position's own select, not in a
                // second query.
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
