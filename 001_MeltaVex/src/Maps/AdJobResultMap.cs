/*
 * Maps AdJobResult onto public.ad_job_result, numbering rows from ad_job_result_id_seq and tying
 * each result to one job through id_job.
 */
using System;
using System.Linq;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    public class AdJobResultMap : ClassMapping<AdJobResult>
    {
        public AdJobResultMap()
        {
            Table("ad_job_result");
            Schema("public");
            Lazy(true);

            Id<int>(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_job_result_id_seq" })); });
            Property<int>(x => x.State, map => { map.NotNullable(true); map.Column(col => { col.Default(0); }); });
            Property<DateTime>(x => x.CreateDate, map => { map.NotNullable(true); map.Column("create_date"); });
            Property<string>(x => x.DocPath, map => { map.Column("doc_path"); });
            Property<string>(x => x.DataPath, map => { map.Column("data_path"); });
            Property<string>(x => x.Data);
            Property<string>(x => x.DocumentDefinition, map => { map.Column("document_definition"); });

            // This is the owning side of AdJob's inverse JobResults bag, so setting AdJob is what
            // fills id_job on save. The job is loaded by join with the result.
            ManyToOne<AdJob>(x => x.AdJob, x =>
            {
                x.Column("id_job");
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
