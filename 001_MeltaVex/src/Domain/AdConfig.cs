/*
 * Stores named configuration entries and reads or writes them by name through static helpers. Get
 * and Set look up the single entry whose Name matches, and GetBoolean builds on Get. Increment
 * skips the entity and calls the database function increment_config_value under a lock on the
 * shared session. Set and Increment log failures instead of throwing, while the Get overloads let
 * lookup errors reach the caller.
 */
using log4net;

namespace MeltaVex.Domain
{
	public class AdConfig : Model<AdConfig>
	{
		public virtual string Value { get; set; }

		public virtual string ValueDefault { get; set; }
		public virtual string Name { get; set; }
		public virtual string Label { get; set; }
		public virtual bool Readonly { get; set; }
		public virtual bool Visible { get; set; }
		public virtual string Description { get; set; }
		public virtual int Type { get; set; }
		public virtual short Position { get; set; }
		public virtual string AdditionalSetting { get; set; }

		public static void Set(string property, string value)
		{
			try
			{
				using (var c = AdConfig.FindUnique(x => x.Name == property))
				{
					c.Value = value;
					c.Save();
				}
			}
			catch (System.Exception e)
			{
				log.Error(string.Format("Error while setting config property {0} to value {1}\n{2}", property, value, e));
			}
		}

		public static string Get(string property)
		{
			using (var c = AdConfig.FindUnique(x => x.Name == property))
			{
				return c.Value;
			}
		}

		public static bool GetBoolean(string property)
		{
			string tmp = Get(property);
			// Only the exact string "1" counts as true; "true", "yes", or an empty or missing
			// value gives false.
			return (!string.IsNullOrEmpty(tmp) && tmp.Equals("1"));
		}

		public static string Get(string property, int type)
		{
			using (var c = AdConfig.FindUnique(x => x.Name == property && x.Type == type))
			{
				return c.Value;
			}
		}

		public static int Increment(string property)
		{
			int retval = 0;
			try
			{
				var s = NHelper.GetSession();
				lock (s)
				{
					// The function's text result is parsed as an integer. If the query or the
					// parsing throws, retval keeps 0, and the caller cannot tell that apart from a
					// real 0.
					retval = System.Convert.ToInt32(
						s.CreateSQLQuery("select increment_config_value(:name)")
							.SetString("name", property)
							.UniqueResult<string>()
					);
				}
			}
			catch (System.Exception e)
			{
				log.Error(string.Format("Error while incrementing property {0}\n{1}", property, e));
			}

			return retval;
		}

		public override string ToString()
		{
			return string.Format("{0} {1}", base.ToString(), Name ?? string.Empty);
		}
	}
}
