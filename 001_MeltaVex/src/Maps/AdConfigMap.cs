/*
 * Maps the AdConfig entity onto the public.ad_config table through NHibernate's by-code conformist
 * mapping, so sessions load and save its settings rows from there. Lazy loading lets references be
 * proxies until first touched, and ids are drawn from a database sequence.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace MeltaVex.Maps
{
    public class AdConfigMap : ClassMapping<AdConfig>
    {
        public AdConfigMap()
        {
            Table("ad_config");
            Schema("public");

            Lazy(true);
            Id(x => x.Id, (map) =>
            {
                map.Generator(Generators.Sequence, g => g.Params(new { sequence = "ad_config_id_seq" }));
            });
            Property(x => x.Value, map => { map.NotNullable(true); });
            // Columns without an explicit name take the property name, so only the multi-word
            // properties are given snake_case column names here.
            Property(x => x.ValueDefault, map => { map.Column("value_default"); });
            Property(x => x.Name, map => { map.NotNullable(true); });
            Property(x => x.Label, map => { map.NotNullable(true); });
            Property(x => x.Readonly, map => { map.NotNullable(true); });
            Property(x => x.Visible, map => { map.NotNullable(true); });
            Property(x => x.Description, map => { map.NotNullable(true); });
            Property(x => x.Type, map => { map.NotNullable(true); });
            Property(x => x.Position);
            Property(x => x.AdditionalSetting, map => { map.Column("additional_setting"); });
        }
    }
}
