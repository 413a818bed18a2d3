/*
 * One named supply level of a reading, holding the current and maximal values and the previous
 * pair for comparison.
 */
using System;

namespace MeltaVex.Domain
{
	public class AdSupplyParam : Model<AdSupplyParam>
	{
		public AdSupplyParam()
		{
		}

		public virtual string Name { get; set; }
		public virtual int Current { get; set; }
		public virtual int Maximal { get; set; }
		public virtual int OldCurrent { get; set; }
		public virtual int OldMaximal { get; set; }
		public virtual short Type { get; set; }
		public virtual string Information { get; set; }
		public virtual AdSupply Supply { get; set; }

		/// <summary>
		/// Rounds up, e.g. 3 of 8 gives 38. With Maximal 0 the percent is 0.
		/// </summary>
		public virtual int GetPercent()
		{
			return Maximal == 0 ? 0 : (int)Math.Ceiling((double)Current / Maximal * 100);
		}

		public virtual int GetOldPercent()
		{
			// Uses the same rounding on the previous pair; nothing caps the result, so 9 of 8
			// gives 113.
			return OldMaximal == 0 ? 0 : (int)Math.Ceiling((double)OldCurrent / OldMaximal * 100);
		}
	}
}
