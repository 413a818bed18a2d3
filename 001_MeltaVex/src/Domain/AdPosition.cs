/*
 * Persisted named entry with a numeric position, a type and its share template.
 */
namespace MeltaVex.Domain
{
    public class AdPosition : Model<AdPosition>
    {
        public virtual string Name { get; set; }
        public virtual int Position { get; set; }
        public virtual int Type { get; set; }
        public virtual AdShareTemplate ShareTemplate { get; set; }
    }
}
