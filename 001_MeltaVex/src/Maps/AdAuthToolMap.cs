/*
 * Maps AdAuthTool to public.ad_auth_tool. IdUser is the writable foreign key, and User is a
 * read-only, join-fetched view of the same column.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using MeltaVex.Domain;

namespace MeltaVex.Maps
{
	public class AdAuthToolMap : ClassMapping<AdAuthTool>
	{
		public AdAuthToolMap()
		{
			this.Table("ad_auth_tool");
			this.Schema("public");
            this.Lazy(true);
			this.Id<System.Int32>(x => x.Id, map =>
			{
				map.Generator(Generators.Sequence, g => {
					g.Params(new {
					sequence= "ad_auth_tool_id_seq"					});
				});
			});
			this.Property<System.Nullable<System.Int32>>(x => x.IdUser, map =>
			{
				map.Column("id_user");
			});
			this.Property<System.DateTime>(x => x.CreateDate, map =>
			{
				map.NotNullable(true);
				// SqlType and Default only shape the generated DDL. NHibernate's own inserts still
				// send CreateDate, so now() applies only to inserts that omit the column.
				map.Column(col =>
				{
					col.Name("create_date");
					col.SqlType("timestamp with time zone");
					col.Default("now()");
				});
			});
			this.Property<System.String>(x => x.Value);
			this.Property<System.Int16>(x => x.Type, map =>
			{
				map.NotNullable(true);
			});
			this.ManyToOne(x => x.User, map =>
			{
				map.Column("id_user");
				map.Update(false);
				map.Insert(false);
				map.Fetch(FetchKind.Join);
			});
		}
	}
}
