/*
 * Domain entity holding template settings as strings and flags. A new template starts as
 * ONE_SIDED, BLACK_AND_WHITE, AUTO size, RES_300X300, PORTRAIT and PDF, with Mrc ending up true
 * and Exposure false. None of the string values are checked against a list here.
 */
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;
using Newtonsoft.Json.Linq;
using MeltaVex.Utils;
using Ionic.Zip;

namespace MeltaVex.Domain
{
    public class AdTemplate : Model<AdTemplate>
    {
        public AdTemplate()
        {
            this.Mrc = false;
            this.Side = "ONE_SIDED";
            this.Color = "BLACK_AND_WHITE";
            this.Size = "AUTO";
            this.Resolution = "RES_300X300";
            this.Orientation = "PORTRAIT";
            this.FileFormat = "PDF";
            this.Mrc = true;
            this.Exposure = false;
        }

        public virtual bool Mrc { get; set; }
        public virtual string Side { get; set; }
        public virtual string Color { get; set; }
        public virtual string Size { get; set; }
        public virtual string Orientation { get; set; }
        public virtual string Resolution { get; set; }
        public virtual string FileFormat { get; set; }
        public virtual bool Exposure { get; set; }
    }
}
