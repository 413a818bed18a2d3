/*
 * Maps AdUserAlias rows in public.ad_user_alias. Each row holds a required Login and a many-to-one
 * link to AdUser through id_ad_user.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    class AdUserAliasMap : ClassMapping<AdUserAlias>
    {
        public AdUserAliasMap()
        {
            Table("ad_user_alias");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_user_alias_id_seq" })));
            Property(x => x.Login, map =>
            {
                map.Column("login");
                map.NotNullable(true);
            });
            ManyToOne(x => x.User, x =>
            {
                x.Column("id_ad_user");
                // Assigning User writes id_ad_user.
                x.Update(true);
                x.Insert(true);
                // The user is joined into the alias select, so reading an alias also loads its
                // user without a second round trip.
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
