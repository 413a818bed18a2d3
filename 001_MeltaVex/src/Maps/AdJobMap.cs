/*
 * Maps AdJob onto the public.ad_job table for NHibernate, taking new ids from ad_job_id_seq. The
 * id_user and id_device columns are each mapped twice, as nullable ints and as read-only
 * references. Each job also links to its results and to a required share template.
 */
using System;
using System.Linq;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
    public class AdJobMap : ClassMapping<AdJob>
    {
        public AdJobMap()
        {
            Table("ad_job");
            Schema("public");
            Lazy(true);

            Id<int>(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_job_id_seq" })); });
            Property<string>(x => x.Formats);
            Property<int>(x => x.State, map => { map.NotNullable(true); map.Column(col => { col.Default(0); }); });
            Property<string>(x => x.File);
            Property<int?>(x => x.IdUser, map => { map.Column("id_user"); });
            Property<DateTime>(x => x.Date, map => { map.NotNullable(true); });
            Property<int?>(x => x.IdDevice, map => { map.Column("id_device"); });
            Property<string>(x => x.ConvertFiles, map => { map.Column("convert_files"); });
            Property<string>(x => x.Basename);
            Property<string>(x => x.Information);
            Property<short>(x => x.Deleted);
            Property<string>(x => x.Hash);
            Property<string>(x => x.Input);
            Property<int>(x => x.Type, map => { map.NotNullable(true); map.Column(col => { col.Default(0); }); });

            // Shares id_device with IdDevice above. Insert and Update are off, so only IdDevice
            // writes the column, and reassigning Device alone is not saved. Join fetch loads the
            // device in the same query.
            ManyToOne<AdDevice>(x => x.Device, x =>
            {
                x.Column("id_device");
                x.Update(false);
                x.Insert(false);
                x.Fetch(FetchKind.Join);
            });

            // Same pattern as Device: IdUser writes id_user, and this reference only reads it.
            ManyToOne<AdUser>(x => x.User, x =>
            {
                x.Column("id_user");
                x.Update(false);
                x.Insert(false);
                x.Fetch(FetchKind.Join);
            });

            // Inverse, so id_job is written from each AdJobResult's AdJob reference, not from this
            // bag; Cascade.All saves and deletes results with the job.
            Bag(x => x.JobResults, bag =>
            {
                bag.Inverse(true);
                bag.Cascade(Cascade.All);
                bag.Key(k => k.Column(col => col.Name("id_job")));
            }, a => a.OneToMany());

            ManyToOne<AdShareTemplate>(x => x.ShareTemplate, x =>
            {
                x.Column("id_ad_share_template");
                x.Update(true);
                x.Insert(true);
                x.Cascade(Cascade.DeleteOrphans);
                x.NotNullable(true);
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
