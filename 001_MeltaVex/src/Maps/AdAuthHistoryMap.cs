/*
 * Maps authentication history rows in public.ad_auth_history to AdAuthHistory. Each foreign key
 * column is mapped twice: once as a nullable scalar id that NHibernate writes, and once as a
 * many-to-one that only reads it. To attach a user, device or tool, set the scalar id, because
 * changing only the reference is not saved.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
	public class AdAuthHistoryMap : ClassMapping<AdAuthHistory>
	{
		public AdAuthHistoryMap()
		{
			this.Table("ad_auth_history");
			this.Schema("public");
            this.Lazy(true);
			this.Id<System.Int32>(x => x.Id, map =>
			{
				map.Generator(Generators.Sequence, g => {
					g.Params(new {
					sequence= "au_unassigned_card_id_seq"					});
				});
			});
			this.Property<System.Nullable<System.Int32>>(x => x.IdAuthTool, map =>
			{
				map.Column("id_auth_tool");
			});
			this.Property<System.DateTime>(x => x.SwipeDate, map =>
			{
				map.Column("swipe_date");
			});
			this.Property<System.String>(x => x.Card);
			this.Property<System.Nullable<System.Int32>>(x => x.IdDevice, map =>
			{
				map.Column("id_device");
			});
			this.Property<System.Int32>(x => x.Status, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.Nullable<System.Int32>>(x => x.IdUser, map =>
			{
				map.Column("id_user");
			});
			// Insert and Update are off because IdUser already writes id_user, and NHibernate
			// rejects a column mapped twice as writable. Join fetching loads the user together
			// with the history row.
			this.ManyToOne(x => x.User, map =>
			{
				map.Column("id_user");
				map.Update(false);
				map.Insert(false);
				map.Fetch(FetchKind.Join);
			});
			this.ManyToOne(x => x.Device, map =>
			{
				map.Column("id_device");
				map.Update(false);
				map.Insert(false);
				map.Fetch(FetchKind.Join);
			});
			this.ManyToOne(x => x.AuthTool, map =>
			{
				map.Column("id_auth_tool");
				map.Update(false);
				map.Insert(false);
				map.Fetch(FetchKind.Join);
			});
		}
	}
}
