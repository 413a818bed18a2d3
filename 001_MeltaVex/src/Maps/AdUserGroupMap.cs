/*
 * Maps the AdUserGroup entity onto the public.ad_user_group table for NHibernate, with
 * sequence-generated ids, lazy proxies, two inverse one-to-many collections keyed by id_user_group
 * and a many-to-many link to share templates through a join table.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class AdUserGroupMap : ClassMapping<AdUserGroup>
    {
        public AdUserGroupMap()
        {
            Table("ad_user_group");
            Schema("public");
            Lazy(true);
            // Ids are drawn from ad_user_group_id_seq before insert.
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_user_group_id_seq" })));
            Property(x => x.Name, map => map.NotNullable(true));
            Property(x => x.Description);
            Property(x => x.Active, map => map.NotNullable(true));

            Bag(x => x.AdUsers, bag =>
                {
                    bag.Inverse(true);
                    // Cascade.All also deletes the group's users when the group itself is deleted.
                    bag.Cascade(Cascade.All);
                    bag.Key(k => k.Column(col => col.Name("id_user_group")));
                },

                a => a.OneToMany());

            Bag(x => x.AdUserDeviceGroup, bag =>
                {
                    bag.Inverse(true);
                    // Only orphans cascade: removing an entry from this bag deletes its row, but
                    // new entries must be saved on their own.
                    bag.Cascade(Cascade.DeleteOrphans);
                    bag.Key(k => k.Column(col => col.Name("id_user_group")));
                },

                a => a.OneToMany());

            Bag(x => x.ShareTemplate, collectionMapping =>
            {
                collectionMapping.Table("ad_share_template_user_group");
                // Templates are never saved through the group; this non-inverse side writes only
                // the join rows.
                collectionMapping.Cascade(Cascade.None);
                collectionMapping.Key(k => k.Column("id_user_group"));
            }, map =>
            {
                map.ManyToMany(p =>
                {
                    p.Column("id_share_template");
                });
            });
        }
    }
}
