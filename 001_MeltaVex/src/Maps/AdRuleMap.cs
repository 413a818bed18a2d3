/*
 * Maps the AdRule entity onto the public.ad_rule table with NHibernate's by-code mapping. Its
 * scalar properties become columns of that table. Its four collections (users, user groups,
 * devices and device groups) each become a many-to-many link through their own join table keyed by
 * id_rule. The class holds no state, and its constructor only registers these settings.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    public class AdRuleMap : ClassMapping<AdRule>
    {
        public AdRuleMap()
        {
            this.Table("ad_rule");
            this.Schema("public");
            // Lazy loading lets NHibernate return a proxy for an AdRule, so the entity's mapped
            // members must be virtual for the proxy to work.
            this.Lazy(true);
            Id(x => x.Id, map =>
            {
                // Each new id is drawn from the ad_rule_id_seq sequence before the insert, so the
                // Id is already set once the session saves the object.
                map.Generator(NHibernate.Mapping.ByCode.Generators.Sequence, g => g.Params(new { sequence = "ad_rule_id_seq" }));
            });
            Property(x => x.Name, map =>
            {
                map.Column(col => col.Name("name"));
                // The name and length settings are split across separate Column calls, and both
                // apply to the same single column.
                map.Column(col => col.Length(200));
                map.NotNullable(true);
            });
            Property(x => x.Type, map =>
            {
                map.Column(col => col.Name("type"));
                // A column default only reaches the generated schema. On insert NHibernate writes
                // the property's own value, so the default never replaces it.
                map.Column(col => col.Default(0));
                map.NotNullable(true);
            });
            Property(x => x.SubType, map =>
            {
                // Without NotNullable this column may hold null.
                map.Column(col => col.Name("subtype"));
            });
            Property(x => x.Position, map =>
            {
                map.Column(col => col.Name("position"));
                map.Column(col => col.Default(0));
                map.NotNullable(true);
            });
            Property(x => x.Object, map =>
            {
                map.Column(col => col.Name("object"));
                map.Column(col => col.Length(20));
            });
            Property(x => x.Active, map =>
            {
                map.Column(col => col.Name("active"));
                // Active has a default of 1 but no NotNullable, so the column may still hold null.
                map.Column(col => col.Default(1));
            });
            Property(x => x.Period, map =>
            {
                map.Column(col => col.Name("period"));
                map.Column(col => col.Length(16));
            });
            Property(x => x.Filename, map =>
            {
                map.Column(col => col.Name("filename"));
                map.Column(col => col.Length(255));
            });
            Property(x => x.SelectAll, map =>
            {
                map.Column(col => col.Name("select_all"));
                map.Column(col => col.Default(0));
                map.NotNullable(true);
            });
            // A bag is unordered and allows duplicates. When it changes, NHibernate may delete
            // this rule's rows in the join table and write them again.
            Bag<AdUser>(x => x.Users, collectionMapping =>
            {
                collectionMapping.Table("ad_rule_user");
                // With no cascade, saving or deleting a rule only touches the ad_rule_user link
                // rows. AdUser rows must be persisted on their own.
                collectionMapping.Cascade(global::NHibernate.Mapping.ByCode.Cascade.None);
                collectionMapping.Key(k =>
                {
                    k.Column("id_rule");
                });
            }, map =>
            {
                map.ManyToMany(p =>
                {
                    p.Column("id_user");
                });

            });
            Bag<AdUserGroup>(x => x.UserGroups, collectionMapping =>
            {
                collectionMapping.Table("ad_rule_user_group");
                collectionMapping.Cascade(global::NHibernate.Mapping.ByCode.Cascade.None);
                collectionMapping.Key(k =>
                {
                    k.Column("id_rule");
                });
            }, map =>
            {
                map.ManyToMany(p =>
                {
                    p.Column("id_user_group");
                });

            });
            Bag<AdDevice>(x => x.Devices, collectionMapping =>
            {
                collectionMapping.Table("ad_rule_device");
                collectionMapping.Cascade(global::NHibernate.Mapping.ByCode.Cascade.None);
                collectionMapping.Key(k =>
                {
                    k.Column("id_rule");
                });
            }, map =>
            {
                map.ManyToMany(p =>
                {
                    p.Column("id_device");
                });

            });
            // The property name is singular, but it holds a collection like the other three.
            Bag<AdDeviceGroup>(x => x.DeviceGroup, collectionMapping =>
            {
                collectionMapping.Table("ad_rule_device_group");
                collectionMapping.Cascade(global::NHibernate.Mapping.ByCode.Cascade.None);
                collectionMapping.Key(k =>
                {
                    k.Column("id_rule");
                });
            }, map =>
            {
                map.ManyToMany(p =>
                {
                    p.Column("id_device_group");
                });

            });
        }
    }
}
