/*
 * Maps the AdSupplyParam entity onto the public.ad_supply_param table for NHibernate's by-code
 * mapping. Ids come from a database sequence, the four counter columns and type get a zero column
 * default, and each row must reference a supply through id_supply, which is loaded in the same
 * query.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;
namespace MeltaVex.Maps;

internal class AdSupplyParamMap : ClassMapping<AdSupplyParam> {
    public AdSupplyParamMap() {
        this.Table("ad_supply_param");
        this.Schema("public");
        this.Lazy(true);
        // NHibernate reads the next value of ad_supply_param_id_seq when the entity is saved, so
        // the id is known before the INSERT runs.
        this.Id<int>(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new {
            sequence = "ad_supply_param_id_seq"
        })));
        this.Property(x => x.Name, map => map.Column("name"));
        // Default(0) only sets the column default in generated schema; it does not initialise the
        // property, so a new object still inserts its own in-memory value.
        this.Property(x => x.Current, map => map.Column(col => {
            col.Name("current");
            col.Default(0);
        }));
        this.Property(x => x.Maximal, map => map.Column(col => {
            col.Name("maximal");
            col.Default(0);
        }));
        this.Property(x => x.OldCurrent, map => map.Column(col => {
            col.Name("old_current");
            col.Default(0);
        }));
        this.Property(x => x.OldMaximal, map => map.Column(col => {
            col.Name("old_maximal");
            col.Default(0);
        }));
        this.Property(x => x.Information, map => map.Column("information"));
        // NotNullable marks both the generated column and NHibernate's own checks, so a null Type
        // fails before it reaches the database.
        this.Property(x => x.Type, map => {
            map.NotNullable(true);
            map.Column(col => {
                col.Name("type");
                col.Default(0);
            });
        });
        // With Insert and Update enabled, this association is the only mapping that writes
        // id_supply. Join fetch loads the supply through an outer join instead of a second select.
        this.ManyToOne(x => x.Supply, x => {
            x.Column("id_supply");
            x.Update(true);
            x.Insert(true);
            x.NotNullable(true);
            x.Fetch(FetchKind.Join);
        });
    }
}
