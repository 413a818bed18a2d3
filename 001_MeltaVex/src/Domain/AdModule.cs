/*
 * A named, numbered module entry with an expiry date.
 */
namespace MeltaVex.Domain
{
	public class AdModule : Model<AdModule>
	{
		public virtual string Name { get; set; }
		public virtual int Number { get; set; }
		public virtual System.DateTime ExpiryDate { get; set; }
	}
}
