/*
 * Maps AdTemplate onto public.ad_template for NHibernate, with a sequence-generated id and eight
 * required settings. Each setting has a column default for generated schema. Only file_format gets
 * an explicit column name, so the other columns take NHibernate's default naming from the property
 * names.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
namespace MeltaVex.Maps;

public class AdTemplateMap : ClassMapping<AdTemplate> {
    public AdTemplateMap() {
        this.Table("ad_template");
        this.Schema("public");
        this.Lazy(true);
        // The id is taken from ad_template_id_seq at save time rather than from an identity
        // column.
        this.Id<int>(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {
            sequence = "ad_template_id_seq"
        })));
        // Mrc and Exposure carry boolean defaults, true and false, while the other settings carry
        // text defaults.
        this.Property(x => x.Mrc, map => {
            map.NotNullable(true);
            map.Column(col => col.Default(true));
        });
        this.Property(x => x.Side, map => {
            map.NotNullable(true);
            map.Column(col => col.Default("ONE_SIDED"));
        });
        this.Property(x => x.Color, map => {
            map.NotNullable(true);
            map.Column(col => col.Default("BLACK_AND_WHITE"));
        });
        // With no column name given, this column takes NHibernate's default name derived from the
        // Size property.
        this.Property(x => x.Size, map => {
            map.NotNullable(true);
            map.Column(col => col.Default("AUTO"));
        });
        this.Property(x => x.Orientation, map => {
            map.NotNullable(true);
            map.Column(col => col.Default("PORTRAIT"));
        });
        this.Property(x => x.Resolution, map => {
            map.NotNullable(true);
            map.Column(col => col.Default("RES_300X300"));
        });
        // FileFormat is the only setting given a length limit and an explicit column name. A
        // generated schema makes it a 20-character column named file_format.
        this.Property(x => x.FileFormat, map => {
            map.NotNullable(true);
            map.Column(col => {
                col.Default("PDF");
                col.Name("file_format");
            });
            map.Length(20);
        });
        this.Property(x => x.Exposure, map => {
            map.NotNullable(true);
            map.Column(col => col.Default(false));
        });
    }
}
