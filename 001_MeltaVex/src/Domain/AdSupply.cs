/*
 * A dated supply reading for a device, with counters, statuses and a set of named supply
 * parameters. GetTodaySupply returns today's reading, or starts a new one seeded with the
 * parameters of the device's latest reading. GetLastSupply finds an earlier reading of the same
 * device inside a time window.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;

namespace MeltaVex.Domain
{
	public class AdSupply : Model<AdSupply>
	{
		/// <summary>
		/// Set only by the constructor overload, which GetTodaySupply calls with true for a reading
		/// it creates; the parameterless constructor leaves it false.
		/// </summary>
		private bool isNew;

		public AdSupply()
		{
			Date = System.DateTime.Now;
			SupplyParam = new HashSet<AdSupplyParam>();
		}

		public AdSupply(bool isNew)
		{
			Date = System.DateTime.Now;
			SupplyParam = new HashSet<AdSupplyParam>();
			this.isNew = isNew;
		}

		public virtual int BW { get; set; }
		public virtual int BWA3 { get; set; }
		public virtual int Color { get; set; }
		public virtual int ColorA3 { get; set; }
		public virtual short StatusSupply { get; set; }
		public virtual short StatusTray { get; set; }
		public virtual short StatusError { get; set; }
		public virtual System.DateTime Date { get; set; }

		public virtual AdDevice Device { get; set; }
		public virtual ISet<AdSupplyParam> SupplyParam { get; set; }

		public virtual AdPhysicalDevice AdPhysicalDevice { get; set; }

		public virtual bool GetIsNew()
		{
			return isNew;
		}

		public static AdSupply GetTodaySupply(AdDevice device)
		{
			AdSupply supply;

			var tomorrow = System.DateTime.Today.AddDays(1);
			var endOfToday = tomorrow.AddTicks(-1);

			// Today's readings are those after midnight and before the last tick of today; when
			// several exist, the highest Id wins.
			supply = TryFindMany(x => x.Date > System.DateTime.Today && x.Date < endOfToday && x.Device == device)
					  .OrderByDescending(x => x.Id)
					  .FirstOrDefault();

			if (supply == null)
			{
				var template = TryFindMany(x => x.Device == device)
					  .OrderByDescending(x => x.Id)
					  .FirstOrDefault();

				supply = new AdSupply(true);
				supply.Device = device;
				AdSupply.Create(supply);

				if (template != null)
				{
					foreach (var par in template.SupplyParam)
					{
						supply.CopySupplyParam(par);
					}

					// Reloads the reading by Id once the copied parameters exist, replacing the
					// in-memory object.
					supply = AdSupply.Load(supply.Id);

					template.Dispose();
				}
			}

			return supply;
		}

		public virtual AdSupply GetLastSupply(int days, bool desc = false)
		{
			// A days value of 0 removes the lower bound. Otherwise the window opens that many days
			// before this reading, so 7 gives readings newer than a week before Date and older
			// than Date itself.
			var archive = (days == 0) ? System.DateTime.MinValue : this.Date.AddDays(-1 * days);

			var query = TryFindMany(x => x.Device == this.Device && x.Date > archive && x.Date < this.Date);
			if (query != null && query.Count > 0)
			{
				// desc picks the newest match by Id, otherwise the oldest; no match gives null.
				if (desc)
				{
					query = query.OrderByDescending(x => x.Id).ToList();
				}
				else
				{
					query = query.OrderBy(x => x.Id).ToList();
				}

				return query.FirstOrDefault();
			}

			return null;
		}

		public virtual void CopySupplyParam(AdSupplyParam param)
		{
			// OldCurrent and OldMaximal are not carried over.
			AdSupplyParam.Create(new AdSupplyParam
			{
				Supply = this,
				Name = param.Name,
				Current = param.Current,
				Maximal = param.Maximal,
				Information = param.Information,
				Type = param.Type
			});
		}

		public static IList<AdSupply> FindByIds(int[] id)
		{
			return TryFindMany(x => x.Id.IsIn(id));
		}
	}
}
