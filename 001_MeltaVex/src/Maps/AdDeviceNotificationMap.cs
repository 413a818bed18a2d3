/*
 * Maps AdDeviceNotification onto public.ad_device_notification, naming each scalar column
 * explicitly and drawing ids from a database sequence. Its users and device groups come through
 * two link tables that hold the notification id beside the related row's id, and both are read as
 * unordered bags.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    internal class AdDeviceNotificationMap : ClassMapping<AdDeviceNotification>
    {
        public AdDeviceNotificationMap()
        {
            Table("ad_device_notification");
            Schema("public");

            Lazy(true);
            Id(x => x.Id, (map) =>
            {
                map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_device_notification_id_seq" }));
            });
            Property(x => x.Name, map => { map.Column("name"); map.NotNullable(true); });
            Property(x => x.Counter, map => { map.Column("counter"); map.NotNullable(true); });
            Property(x => x.CounterDay, map => { map.Column("counter_day"); map.NotNullable(true); });
            Property(x => x.CounterFormat, map => { map.Column("counter_format"); map.NotNullable(true); });
            Property(x => x.Supply, map => { map.Column("supply"); map.NotNullable(true); });
            // SupplyLevel and LastSendDate are the only scalar columns here left nullable.
            Property(x => x.SupplyLevel, map => { map.Column("supply_level"); });
            Property(x => x.Tray, map => { map.Column("tray"); map.NotNullable(true); });
            Property(x => x.Error, map => { map.Column("error"); map.NotNullable(true); });
            Property(x => x.Type, map => { map.Column("type"); map.NotNullable(true); });
            Property(x => x.LastSendDate, map => { map.Column("last_send_date"); });
            Bag(x => x.User, collectionMapping =>
            {
                collectionMapping.Table("ad_device_notification_user");
                // Saves, not deletes, carry on to the linked users and groups themselves.
                collectionMapping.Cascade(Cascade.All.Exclude(Cascade.Remove));
                // Inverse marks the opposite end as owner of the link rows, so adding or removing
                // users only in this collection writes nothing to ad_device_notification_user.
                collectionMapping.Inverse(true);
                // Key names the link-table column pointing back at this notification, while
                // ManyToMany below names the column holding the related user.
                collectionMapping.Key(k => k.Column(("id_device_notification")));
            }, map =>
            {
                map.ManyToMany(p => p.Column("id_user"));
            });
            Bag(x => x.DeviceGroup, collectionMapping =>
            {
                collectionMapping.Table("ad_device_notification_device_group");
                // Device groups follow the same rules as users: saves cascade, deletes do not, and
                // the opposite end owns the link rows.
                collectionMapping.Cascade(Cascade.All.Exclude(Cascade.Remove));
                collectionMapping.Inverse(true);
                collectionMapping.Key(k => k.Column(("id_device_notification")));
            }, map =>
            {
                map.ManyToMany(p => p.Column("id_device_group"));
            });
        }
    }
}
