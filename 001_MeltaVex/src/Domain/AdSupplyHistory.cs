/*
 * A dated, typed note about a device's supplies; Date is set when the object is constructed.
 */
namespace MeltaVex.Domain
{
    public class AdSupplyHistory : Model<AdSupplyHistory>
    {
        public AdSupplyHistory()
        {
            Date = System.DateTime.Now;
        }

        public virtual string Information { get; set; }

        public virtual short Type { get; set; }

        public virtual System.DateTime Date { get; set; }

        public virtual AdDevice Device { get; set; }
    }
}
