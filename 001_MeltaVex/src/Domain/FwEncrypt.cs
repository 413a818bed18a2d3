/*
 * Persisted block number and hash with the set of linked FwFile records; the constructor starts
 * that set empty.
 */
using System.Collections.Generic;

namespace MeltaVex.Domain
{
    public class FwEncrypt : Model<FwEncrypt>
    {
        public FwEncrypt()
        {
            this.FwFile = new HashSet<FwFile>();
        }

        public virtual int Block { get; set; }

        public virtual string Hash { get; set; }

        public virtual ISet<FwFile> FwFile { get; set; }
    }
}
