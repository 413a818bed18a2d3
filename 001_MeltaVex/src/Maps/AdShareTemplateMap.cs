/*
 * Maps the AdShareTemplate entity to public.ad_share_template using NHibernate's by-code mapping.
 * The constructor sets up a sequence-generated key and scalar columns with their lengths,
 * nullability and database defaults. It then adds four collections keyed by id_share_template and
 * one many-to-one reference to a template. Some of these share a column or are inverse, so which
 * side writes a column decides what actually gets persisted.
 */
using MeltaVex.Domain;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using System;
using System.Linq;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class AdShareTemplateMap : ClassMapping<AdShareTemplate>
    {
        public AdShareTemplateMap()
        {
            Table("ad_share_template");
            Schema("public");
            // Lazy loading lets NHibernate hand out proxies for this entity and load its columns
            // only when a member is first used.
            Lazy(true);
            Id<int>(x => x.Id, map=> 
            {
                // Keys come from the database sequence, so renaming or dropping
                // ad_share_template_id_seq breaks every insert.
                map.Generator(Generators.Sequence, g => g.Params(new
                {
                    sequence = "ad_share_template_id_seq"
                }));
            }        
            );
            Property<string>(x=>x.Content);
            Property<string>(x => x.Description);
            Property<string>(x => x.Filepath, map =>
            {
                map.NotNullable(true);
                map.Length(300);
                // Column defaults only appear in schema-generation DDL; inserts still send the
                // property's own value, so a null Filepath is not replaced by this default.
                map.Column(col => col.Default("{user_homedir}"));
            });
            Property<string>(x => x.Name, map =>
            {
                map.NotNullable(true);
                map.Length(120);
            });
            Property<Int16>(x => x.SmbType, map =>
            {
                map.Column(col =>
                {
                    col.Name("smb_type");
                    // The smallint SQL type matches the Int16 property; changing one without the
                    // other gives a type mismatch when schema is generated or validated.
                    col.SqlType("smallint");
                    col.Default(0);
                });
                map.NotNullable(true);
            });
            Property<string>(x => x.SmbLogin, map =>
            {
                map.Column("smb_login");
                map.Length(50);
            });
            Property<Int16>(x => x.TemplateType, map =>
            {
                map.Column(col =>
                {
                    col.Name("template_type");
                    col.SqlType("smallint");
                    col.Default(0);
                    
                });
                map.NotNullable(true);
            });
            Property<string>(x => x.SmbPass, map =>
            {
                map.Column("smb_pass");
                map.Length(50);
            });
            Property<string>(x => x.Path, map =>
            {
                map.Length(300);
            });
            Property<string>(x => x.Filename, map =>
            {
                map.NotNullable(true);
                map.Column(col => col.Default("DOC"));
                map.Length(100);
            });
            // IdTemplate owns the id_template column; the Template reference further down maps the
            // same column read-only.
            Property<int?>(x => x.IdTemplate, map => { map.Column("id_template"); });
            Property<int>(x => x.Type, map =>
            {
                map.NotNullable(true);         
                map.Column(col => col.Default(0));
            });
            Property<Int16>(x => x.Active, map =>
            {
                map.NotNullable(true);
                map.Column(col => col.Default(1));
            });
            Property<Int16>(x => x.Override, map =>
            {
                map.NotNullable(true);
                map.Column(col => col.Default(0));
            });
            Property<string>(x => x.SourcePath, map => { map.Column("sourcepath"); });

            // The join table links templates to user groups, and with no cascade, saving a
            // template writes only the link rows, never the groups themselves.
            Bag(x => x.AdUserGroup, collectionMapping =>
            {
                collectionMapping.Table("ad_share_template_user_group");
                collectionMapping.Cascade(Cascade.None);
                collectionMapping.Key(k => k.Column("id_share_template"));
            }, map => map.ManyToMany(p => p.Column("id_user_group")));
            // As an inverse bag, the child side's mapping writes id_share_template, so adding to
            // this bag alone does not set the key.
            Bag(x => x.ShareTemplateUserGroup, colmap =>
            {
                colmap.Key(x => x.Column("id_share_template"));
                colmap.Inverse(true);
            }, map => map.OneToMany());
            ManyToOne(x => x.Template, x =>
            {
                x.Column("id_template");
                // Insert and update are off because IdTemplate already writes id_template, and
                // NHibernate rejects a column mapped twice as writable. Setting Template alone
                // persists nothing, while the join fetch loads it in the same query.
                x.Update(false);
                x.Insert(false);
                x.Fetch(FetchKind.Join);
            });

            Set(x => x.Positions, bag =>
            {
                bag.Inverse(true);
                // Positions removed from the set are deleted on flush, but each position must
                // still reference this template itself, because the set is inverse.
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col => col.Name("id_share_template")));
            },
            a => a.OneToMany()
           );
            Bag(x => x.AdParameters, collectionMapping =>
            {
                collectionMapping.Table("ad_share_template_parameter");
                // Saves and deletes cascade to the parameter entities, but because the mapping is
                // inverse, link rows in ad_share_template_parameter are written only from the
                // other side.
                collectionMapping.Cascade(Cascade.All);
                collectionMapping.Inverse(true);
                collectionMapping.Key(k=>k.Column("id_share_template"));
            }, map => map.ManyToMany(p => p.Column("id_parameter")));
        }
    }
}
