/*
 * Named entry tied to one device, with a soft-delete flag. NameInvariant gives Name lower-cased
 * with the invariant culture, and reading it throws when Name is null.
 */
using System;
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;
using log4net;

namespace MeltaVex.Domain
{
    public class FwDirect : Model<FwDirect>
    {
        public FwDirect() { }

        public virtual int IdDevice { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual string Name { get; set; }
        public virtual AdDevice Device { get; set; }
        public virtual string NameInvariant { get { return this.Name.ToLowerInvariant(); } }
    }
}
