/*
 * Persisted automatic report definition: name, serialized report data, type, destination, last
 * send time and a list of linked users. IdUser is marked obsolete, so the compiler warns wherever
 * it is used.
 */
using System;
using System.Collections.Generic;

namespace MeltaVex.Domain
{
    public class AdAutomaticReport : Model<AdAutomaticReport>
    {
        public virtual string Name { get; set; }
        public virtual string ReportData { get; set; }
        public virtual int Type { get; set; }
        public virtual int Destination { get; set; }
        [Obsolete]
        public virtual int IdUser { get; set; }
        public virtual DateTime LastSendDate { get; set; }
        public virtual IList<AdUser> Users { get; set; }
    }
}
