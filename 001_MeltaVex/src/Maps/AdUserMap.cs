/*
 * Maps the AdUser entity to the public.ad_user table with NHibernate's by-code mapping. It covers
 * scalar columns, a many-to-one link to the user's group and four one-to-many collections. All
 * configuration happens in the constructor, which NHibernate reads when it compiles its mappings.
 * Id values come from the ad_user_id_seq sequence.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Util;
using System;
using System.Linq;

namespace MeltaVex.Maps
{
    public class AdUserMap : ClassMapping<AdUser>
    {
        public AdUserMap()
        {
           Table("ad_user");

           Schema("public");
           // Lazy(true) lets NHibernate return proxies for AdUser, so loading a reference reads
           // nothing from the table until a member is used.
           Lazy(true);

            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_user_id_seq" })));

            // id_user_group is written through this scalar property. The UserGroup association
            // below maps the same column but neither inserts nor updates it, so moving a user to
            // another group means setting IdUserGroup.
            Property(x => x.IdUserGroup, map =>
            {
                    map.Column("id_user_group");
                map.NotNullable(true);
            });
            Property(x => x.SmbPass, map => map.Column("smb_pass"));
            // Properties with no column name map to a column named after the property.
            Property(x => x.Pin);
            Property(x => x.SmbStatus, map => 
                {
                    map.Column("smb_status");
                    map.NotNullable(true);
                });
            Property(x => x.Email);
            Property(x => x.Firstname, map =>
                {
                    map.NotNullable(true);
                    // The default goes into the generated DDL as the column's DEFAULT clause, so
                    // rows inserted outside NHibernate get 'unknown'.
                    map.Column(col => col.Default("unknown"));
                });
            Property(x => x.Lastname, map =>
                {
                    map.NotNullable(true);
                    map.Column(col => col.Default("unknown"));
                });
            Property(x => x.Login, map =>
                {
                    map.NotNullable(true); 
                });
            Property(x => x.LdapStatus, map => 
                {
                    map.Column("ldap_status");
                    map.NotNullable(true);
                });
            Property(x => x.SmbLogin, map => map.Column("smb_login"));
            Property(x => x.SmbHomedir, map => map.Column("smb_homedir"));
            Property(x => x.Param1, map => map.Column("param1"));
            Property(x => x.Role, map => map.Column("role"));
            Property(x => x.Password, map => map.Column("password"));
            Property(x => x.LastLoginTime, map => map.Column("last_login_time"));

            Property(x => x.Token, map => map.Column("token"));
            Property(x => x.TokenExpire, map => map.Column("token_expire"));


            Property(x => x.Active, map =>
                {
                    map.NotNullable(true);
                });
            Property(x => x.Card);
            Property(x => x.Language, map =>
                {
                    // Length 2 fits a two-letter code such as the "pl" default.
                    map.Length(2);
                    map.NotNullable(true);
                    map.Column(col => col.Default("pl"));
                });
         

            ManyToOne(x => x.UserGroup, x =>
                {
                    x.Column("id_user_group");
                    x.Update(false);
                    x.Insert(false);
                    // Select fetch loads the group with a separate query instead of a join.
                    x.Fetch(FetchKind.Select);
                });

               Bag(x => x.FwFiles, bag =>
               {
                   bag.Key(x =>
                   {
                       x.Column("id_user");
                   });
                   bag.Inverse(true);
                   bag.Cascade(Cascade.DeleteOrphans);
                   bag.Key(k => k.Column(col => col.Name("user_id")));
               },
                a => a.OneToMany());
            Bag(x => x.AdJobs, bag =>
            {
                // Inverse makes the child side own the foreign key, so adding a job to this bag
                // does not write id_user unless the job's own side is set.
                bag.Inverse(true);
                // Cascade.All carries save, update and delete from the user to its jobs.
                bag.Cascade(Cascade.All);
                bag.Key(k => k.Column(col => col.Name("id_user")));
            },
            a => a.OneToMany());
            Bag(x => x.AdAuthTool, bag =>
            {
                bag.Inverse(true);
                // DeleteOrphans deletes child rows that are removed from this collection.
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col => col.Name("id_user")));
            },
            a => a.OneToMany());
            Bag(x => x.Administrator, bag =>
            {
                bag.Inverse(true);
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col => col.Name("id_user")));
            },
            a => a.OneToMany());
        }
    }
}
