/*
 * Maps the AdAdministrator entity onto the public.ad_administrator table using NHibernate's
 * by-code conformist mapping. The constructor registers the key, the scalar columns and the user
 * link. Properties given no Column call get NHibernate's default column name, taken from the
 * property name.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
	public class AdAdministratorMap : ClassMapping<AdAdministrator>
	{
		public AdAdministratorMap()
		{
			this.Table("ad_administrator");
			this.Schema("public");
            // Lazy loading lets NHibernate hand out proxies that load the row when a member is
            // first accessed.
            this.Lazy(true);
			this.Id<System.Int32>(x => x.Id, map =>
			{
				// New ids come from the named database sequence, which is read before the insert.
				map.Generator(Generators.Sequence, g => {
					g.Params(new {
					sequence= "ad_administrator_id_seq"					});
				});
			});
			this.Property<System.String>(x => x.Email, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.String>(x => x.Lastname);
			this.Property<System.String>(x => x.Firstname);
			this.Property<System.String>(x => x.Login, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.String>(x => x.Password, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.DateTime>(x => x.CreateDate, map =>
			{
				map.Column("create_date");
				map.NotNullable(true);
			});
			this.Property<System.DateTime>(x => x.LastLoginTime, map =>
			{
				map.Column("last_login_time");
				map.NotNullable(true);
			});
			this.Property<System.DateTime>(x => x.PasswordExpiryDate, map =>
			{
				map.Column("password_expiry_date");
				map.NotNullable(true);
			});
			this.Property<System.Int16>(x => x.Active, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.Int32>(x => x.Pagination, map =>
			{
				map.NotNullable(true);
			});
			this.Property<System.Int16>(x => x.Role, map =>
			{
				map.NotNullable(true);
			});
			// Unlike the history and tool maps, this link itself writes id_user on insert and
			// update. Join fetching loads the user in the same select as the administrator.
			this.ManyToOne(x => x.User, x => {
				x.Column("id_user");
				x.Update(true);
				x.Insert(true);
			x.Cascade(Cascade.DeleteOrphans);
			x.Fetch(FetchKind.Join);});
		}
	}
}
