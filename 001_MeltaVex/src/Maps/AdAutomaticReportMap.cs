/*
 * Maps the AdAutomaticReport entity to the ad_automatic_report table through NHibernate's by-code
 * mapping. The class is lazy, so NHibernate may hand out proxies. Ids come from a database
 * sequence. Scalar properties map to snake_case columns, and the Users collection is kept in a
 * separate join table.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class AdAutomaticReportMap : ClassMapping<AdAutomaticReport>
    {
        public AdAutomaticReportMap()
        {
            Table("ad_automatic_report");
            Schema("Public");

            Lazy(true);

            // Every insert draws its id from ad_automatic_report_id_seq, so that sequence must
            // exist in the database.
            Id(x => x.Id, map => { map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_automatic_report_id_seq" })); });
            Property(x => x.Name, map => map.Column(col =>
            {
                col.Name("name");
                col.Length(100);
            }));

            Property(x => x.ReportData, map => map.Column(col => col.Name("report_data")));
            Property(x => x.Type, map =>
            {
                map.Column(col =>
                {
                    col.Name("type");
                    // The zero default is column metadata, but NotNullable still makes NHibernate
                    // reject a null Type when saving.
                    col.Default(0);
                });
                map.NotNullable(true);
            });

            Property(x => x.Destination, map =>
            {
                map.Column(col =>
                {
                    col.Name("destination");
                    col.Default(0);
                });
                map.NotNullable(true);
            });

            // IdUser is a plain scalar column and is kept separate from the Users many-to-many
            // collection below.
            Property(x => x.IdUser, map => map.Column(col => col.Name("id_user")));
            Property(x => x.LastSendDate, map => map.Column(col => col.Name("last_send_date")));

            // Each link row pairs id_automatic_report with id_user. Cascade.None means saving a
            // report writes only these link rows, never the user entities.
            Bag(x => x.Users, collectionMapping =>
            {
                collectionMapping.Table("ad_automatic_report_user");
                collectionMapping.Cascade(Cascade.None);
                collectionMapping.Key(k => k.Column("id_automatic_report"));
            }, map =>
            {
                map.ManyToMany(p => p.Column("id_user"));
            });
        }
    }
}
