/*
 * Maps RpStatus to public.rp_status with sequence-generated ids, a timezone-aware creation
 * timestamp and a many-to-one link to an FwFile row through id_fw_file.
 */
namespace MeltaVex.Maps {
    using System;
    using System.Linq.Expressions;
    using NHibernate;
    using NHibernate.Mapping;
    using NHibernate.Mapping.ByCode;
    using NHibernate.Mapping.ByCode.Conformist;
    using NHibernate.Type;
    using MeltaVex.Domain;

    public class RpStatusMap : ClassMapping<RpStatus> {
        public RpStatusMap() {
            Table("rp_status");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {
                sequence = "rp_status_id_seq"                }))
            );
            Property(x => x.CreateDate, map => map.Column(col => {
                col.Name("create_date");
                // SqlType only shapes the column during schema export; reads and writes still go
                // through the property's own type mapping.
                col.SqlType("timestamp with time zone");
            }));
            Property(x => x.Description);
            Property(x => x.Type, map => map.NotNullable(true));
            Property(x => x.LinkedId, map => map.Column("linked_id"));
            ManyToOne(x => x.FwFile, map => {
                map.Column("id_fw_file");
                // With no cascade, saving or deleting a status never touches its FwFile, which
                // must already be persisted before it is referenced.
                map.Cascade(Cascade.None);
            });
        }
    }
}
