/*
 * Maps the AdUserDeviceGroup link between a user group and a device group onto
 * public.ad_user_device_group for NHibernate. Each foreign key column is mapped twice: as a
 * writable integer property and as a read-only association that loads the referenced group.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;
namespace MeltaVex.Maps;

public class AdUserDeviceGroupMap : ClassMapping<AdUserDeviceGroup> {
    public AdUserDeviceGroupMap() {
        this.Table("ad_user_device_group");
        this.Schema("public");
        this.Lazy(true);
        this.Id<int>(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {
            sequence = "ad_user_device_group_id_seq"
        })));
        // The raw id properties are the writable mappings of the two key columns, so callers set
        // IdUserGroup and IdDeviceGroup to change a link.
        this.Property(x => x.IdUserGroup, map => {
            map.Column("id_user_group");
            map.NotNullable(true);
        });
        this.Property(x => x.IdDeviceGroup, map => {
            map.Column("id_device_group");
            map.NotNullable(true);
        });
        // Insert and Update are off because id_user_group is already written by IdUserGroup.
        // Mapping the same column as writable twice would put it twice in the INSERT.
        this.ManyToOne(x => x.UserGroup, x => {
            x.Column("id_user_group");
            x.Update(false);
            x.Insert(false);
            x.Fetch(FetchKind.Join);
        });
        // Like UserGroup, this association is read-only, and its join fetch loads the device group
        // in the same query.
        this.ManyToOne(x => x.DeviceGroup, x => {
            x.Column("id_device_group");
            x.Update(false);
            x.Insert(false);
            x.Fetch(FetchKind.Join);
        });
    }
}
