/*
 * Maps the RpBilling entity to the public.rp_billing table with NHibernate's mapping-by-code API.
 * Scalar properties carry the id_device, id_user, id_device_group, id_user_group and id_price_list
 * values, while read-only many-to-one references on the same columns load the related rows.
 * Project differs: its column is written through the reference itself.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class RpBillingMap : ClassMapping<RpBilling>
    {
        public RpBillingMap()
        {
            Table("rp_billing");

            Schema("public");

            // Lazy loading lets NHibernate hand out proxies for RpBilling, so the entity's mapped
            // members need to be virtual.
            Lazy(true);

            // New ids come from the rp_billing_id_seq sequence, so NHibernate fetches the next
            // value before the row is inserted.
            Id(x => x.Id, map =>
            {
                map.Generator(Generators.Sequence,
                    g => g.Params(new { sequence = "rp_billing_id_seq" }));
            });
            // To change which device a row points to, set IdDevice; the Device reference below
            // does not write the id_device column.
            Property(x => x.IdDevice, map =>
            {
                map.Column("id_device");
                map.NotNullable(true);
            });
            Property(x => x.IdUser, map =>
            {
                map.Column(col =>
                {
                    col.Name("id_user");
                });
            });
            Property(x => x.Type, map =>
            {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.Name("type");
                    // Column defaults here shape generated schema DDL; an INSERT from NHibernate
                    // still sends the property's current value.
                    col.Default(0);
                });
            });
            Property(x => x.DorneniaInformation, map =>
            {
                map.Column(col =>
                {
                    col.Name("dornenia_information");
                    col.SqlType("text");
                });
            });
            // No column name is given, so the column is named after the property.
            Property(x => x.Data, map =>
            {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.SqlType("timestamp with time zone");
                    col.Default("now()");
                });
            });
            Property(x => x.SaveDate, map =>
            {
                map.NotNullable(true);
                map.Column(col =>
                {
                    col.Name("save_date");
                    col.SqlType("timestamp with time zone");
                    col.Default("now()");
                });
            });
            Property(x => x.IdDeviceGroup, map =>
            {
                map.Column("id_device_group");
            });
            Property(x => x.IdUserGroup, map =>
            {
                map.Column("id_user_group");
            });
            // The A4BW to KA3 columns take their names from the properties, and each gets a
            // default of 0 in generated DDL.
            Property(x => x.A4BW, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.A4C, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.A3BW, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.A3C, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.DA3BW, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.DA3C, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.KA4, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.KA3, map =>
            {
                map.Column(col => col.Default(0));
            });
            Property(x => x.FileName, map =>
            {
                map.Column("file_name");
            });
            Property(x => x.Devuid, map =>
            {
                map.Column("devuid");
            });
            // id_price_list is written only through this scalar, because the PriceList mapping
            // below excludes it from inserts and updates.
            Property(x => x.IdPriceList, map =>
            {
                map.Column("id_price_list");
            });

            // Each reference on an already mapped column turns off insert and update, so
            // NHibernate does not write that column twice in one statement.
            ManyToOne(x => x.PriceList, map =>
            {
                map.Column("id_price_list");
                map.Update(false);
                map.Insert(false);
                // Join fetching loads the related row with an outer join in the same SELECT as the
                // billing row.
                map.Fetch(FetchKind.Join);
            });
            ManyToOne(x => x.Device, map =>
            {
                map.Cascade(Cascade.DeleteOrphans);
                map.Column("id_device");
                map.Update(false);
                map.Insert(false);
                map.Fetch(FetchKind.Join);
            });
            ManyToOne(x => x.DeviceGroup, map =>
            {
                map.Column("id_device_group");
                map.Update(false);
                map.Insert(false);
                map.Fetch(FetchKind.Join);
            });
            ManyToOne(x => x.User, map =>
            {
                map.Column("id_user");
                map.Update(false);
                map.Insert(false);
                map.Fetch(FetchKind.Join);
            });
            ManyToOne(x => x.UserGroup, map =>
            {
                map.Column("id_user_group");
                map.Update(false);
                map.Insert(false);
                map.Fetch(FetchKind.Join);
            });
            // Unlike the other references, Project is insertable and updatable, so id_project
            // comes from the assigned Project object.
            ManyToOne(x => x.Project, map =>
            {
                map.Column("id_project");
                map.Update(true);
                map.Insert(true);
                map.Cascade(Cascade.DeleteOrphans);
                map.Fetch(FetchKind.Join);
            });
        }
    }
}
