/*
 * Persisted alternative login linked to an AdUser; the class is internal to its assembly.
 */
using NHibernate;
using System.ComponentModel.DataAnnotations.Schema;

namespace MeltaVex.Domain
{
    class AdUserAlias : Model<AdUserAlias>
    {
        public virtual string Login { get; set; }

        public virtual AdUser User { get; set; }
    }
}
