/*
 * Maps AuPrinterSession to public.au_printer_session for NHibernate's by-code mapper, binding each
 * property to a snake_case column and letting the database dialect choose how new ids are
 * generated.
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

    public class AuPrinterSessionMap : ClassMapping<AuPrinterSession> {
        public AuPrinterSessionMap() {
            Table("au_printer_session");
            Schema("public");
            Lazy(true);
            // Native lets the dialect pick identity, sequence or hilo generation; the sequence
            // parameter only matters when the dialect resolves to sequences, as on PostgreSQL.
            Id(x => x.Id, map => map.Generator(Generators.Native, g => g.Params(new {
                sequence = "au_printer_session_id_seq"                }))
            );
            Property(x => x.SessionId, map => map.Column("session_id"));
            Property(x => x.UserId, map => map.Column("user_id"));
            Property(x => x.DeviceId, map => map.Column("device_id"));
            Property(x => x.AuthId, map => map.Column("auth_id"));
            Property(x => x.State, map => map.Column("state"));
            Property(x => x.LoginTime, map => map.Column("login_time"));
        }
    }
}
