/*
 * Maps FwEncrypt to public.fw_encrypt with sequence-generated ids and nullable hash and block
 * columns. It also maps a FwFile set of child rows that point back through id_fw_encrypt.
 */
using MeltaVex.Domain;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;

namespace MeltaVex.Maps
{
    public class FwEncryptMap : ClassMapping<FwEncrypt>
    {
        public FwEncryptMap()
        {
            Table("fw_encrypt");
            Schema("public");
            Lazy(true);
            Id(x => x.Id, map => map.Generator(Generators.Sequence, g => g.Params(new { sequence = "fw_encrypt_id_seq" })));
            Property(x => x.Hash, map =>
            {
                map.Column("hash");
            });
            Property(x => x.Block, map =>
            {
                map.Column("block");
            });
            Set(x => x.FwFile, bag =>
            {
                // Inverse means the child rows own id_fw_encrypt, so each child must set its own
                // reference for the link to be saved. With DeleteOrphans, removing a child from
                // the set deletes it on flush.
                bag.Inverse(true);
                bag.Cascade(Cascade.DeleteOrphans);
                bag.Key(k => k.Column(col =>
                {
                    col.Name("id_fw_encrypt");
                }));
            },
            a =>
            {
                a.OneToMany();
            });
        }
    }
}
