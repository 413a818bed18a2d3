/*
 * Maps the link entity that pairs a user group with a share template onto a table in the public
 * schema, with ids taken from a database sequence. Both id columns are plain required properties,
 * and each bag finds its rows by matching the other table's id column against one of those
 * properties rather than against this row's primary key.
 */
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Mapping.ByCode;
using System;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    public class AdShareTemplateUserGroupMap : ClassMapping<AdShareTemplateUserGroup>
    {
        public AdShareTemplateUserGroupMap()
        {
            Table("ad_share_template_user_group");
            Schema("public");
            Lazy(true);
            // With a sequence generator, NHibernate reads the next sequence value before each
            // insert to assign the id.
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_share_template_user_group_id_seq" })));

            Property(x => x.IdUserGroup, map =>
            {
                map.Column("id_user_group");
                map.NotNullable(true);
            });

            Property(x => x.IdShareTemplate, map =>
            {
                map.Column("id_share_template");
                map.NotNullable(true);
            });

            // Each bag holds the one row whose id is the link's own column.
            Bag(x => x.AdShareTemplate, colmap =>
            {
                colmap.Key(x => { x.Column("id"); x.PropertyRef(y => y.IdShareTemplate); });
                // Inverse means saving this link never writes the target table's id column, so
                // changes to the bag are not persisted from this side.
                colmap.Inverse(true);
            },
             map => map.OneToMany()
            );

            Bag(x => x.AdUserGroup, colmap =>
            {
                colmap.Key(x => { x.Column("id"); x.PropertyRef(y => y.IdUserGroup); });
                colmap.Inverse(true);
            },
             map => map.OneToMany()
            );
        }
    }
}
