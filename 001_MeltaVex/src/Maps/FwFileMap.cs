/*
 * Maps the FwFile entity onto the public.fw_file table through NHibernate's mapping-by-code API,
 * covering scalar columns, references to encryption, user and project rows, and a collection of
 * statuses. Column defaults declared here only shape the schema NHibernate generates; they do not
 * set values on new objects.
 */
using System;
using NHibernate.Mapping.ByCode;
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class FwFileMap : ClassMapping<FwFile>
    {
        public FwFileMap() 
        {
            Table("fw_file");
            Schema("public");
            Lazy(true);
            
            // Ids come from the fw_file_id_seq database sequence, so the identifier is known as
            // soon as the entity is saved.
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "fw_file_id_seq" })));
            Property(x => x._path, map => { map.NotNullable(true); map.Column("path"); });
            Property(x => x.Name, map => map.NotNullable(true));            
            // This scalar property is what writes user_id; the User reference below reads the same
            // column with inserts and updates turned off, so the column is not written twice.
            Property(x => x.UserId, map => { map.Column("user_id"); map.NotNullable(true); });            
            Property(x => x.Date, map => map.NotNullable(true));
            Property(x => x.Type, map => map.NotNullable(true));
            Property(x => x.PathImage, map => map.Column("path_image"));
            Property(x => x.Copies, map => map.Column(col => { col.Default(-1); col.Name("copies"); }));
            Property(x => x.Duplex, map => map.Column(col => { col.Default("Unknown"); col.Name("duplex"); }));
            Property(x => x.Color, map => map.Column(col => { col.Default("Unknown"); col.Name("color"); }));
            Property(x => x.MediaSize, map => map.Column(col => { col.Default("DefaultPapersize"); col.Name("media_size"); }));
            Property(x => x.Page, map => { map.Column(col => { col.Default(0); col.Name("page"); }); map.NotNullable(true); });
            Property(x => x.Active, map => map.Column(col => { col.Default(1); col.Name("active"); }));
            Property(x => x.Language, map => map.Length(5));
            Property(x => x.Type);
            Property(x => x.ReportDiff, map => map.Column("report_diff"));
            Property(x => x.LastStatus, map => map.Column(col => col.Name("last_status")));

            // Join fetching loads the encryption row in the same SQL query as the file.
            ManyToOne(x => x.Encrypt, x => { x.Column("id_fw_encrypt"); x.Update(true); x.Insert(true); x.Cascade(NHibernate.Mapping.ByCode.Cascade.DeleteOrphans); x.Fetch(FetchKind.Join); });
            ManyToOne(x => x.User, x => {x.Column("user_id"); x.Update(false); x.Insert(false); x.Fetch(FetchKind.Join); });
            // Inverse makes each status own the id_fw_file foreign key, while the file cascades
            // saves and deletes to its statuses.
            Bag(x => x.Statuses, bag => { bag.Key(x => x.Column("id_fw_file")); bag.Inverse(true); bag.Cascade(NHibernate.Mapping.ByCode.Cascade.All); bag.Key(k => k.Column(col => col.Name("id_fw_file"))); }, a => a.OneToMany());
            ManyToOne(x => x.Project, map => { map.Column("id_project"); map.Update(true); map.Insert(true); map.Cascade(NHibernate.Mapping.ByCode.Cascade.DeleteOrphans); map.Fetch(FetchKind.Join); });
        }
    }
}
