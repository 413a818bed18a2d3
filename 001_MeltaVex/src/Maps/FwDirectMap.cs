/*
 * Maps FwDirect to public.fw_direct, drawing ids from a database sequence and exposing the device
 * both as a raw id_device key and as a joined Device reference.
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

    public class FwDirectMap : ClassMapping<FwDirect> {
        public FwDirectMap() {
            Table("fw_direct");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {
                sequence = "fw_direct_id_seq"                }))
            );
            Property(x => x.IdDevice, map => {
                map.Column("id_device");
                map.NotNullable(true);
            });
            Property(x => x.IsDeleted, map => {
                map.Column("delete");
                map.NotNullable(true);
            });
            Property(x => x.Name);
            // Device reuses id_device, which is already written through IdDevice; with insert and
            // update off, that column appears once in INSERT and UPDATE statements, and changing
            // Device alone persists nothing.
            ManyToOne(x => x.Device, x => {
                x.Column("id_device");
                x.Update(false);
                x.Insert(false);
                // Join fetch loads the device in the same SELECT through an outer join instead of
                // a lazy proxy.
                x.Fetch(FetchKind.Join);
            });
        }
    }
}
