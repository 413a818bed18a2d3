/*
 * A rule with a type, position, period and target object, applied to chosen users, user groups,
 * devices and device groups. The rules in force for a given user and device come from the database
 * function getrules.
 */
using System.Collections.Generic;
using NHibernate;

namespace MeltaVex.Domain
{
    public class AdRule : Model<AdRule>
    {
		/// <summary>
		/// Period names from shortest to longest; the constructor picks "month".
		/// </summary>
		public static string[] Periods = { "hour", "day", "week", "month", "quarter", "year" };

        public AdRule()
        {
			Type = 0;
			Position = 0;
			Active = 1;
			SelectAll = 0;
			Period = "month";
			Users = new List<AdUser>();
			UserGroups = new List<AdUserGroup>();
			DeviceGroup = new List<AdDeviceGroup>();
			Devices = new List<AdDevice>();
        }

        public virtual string Name { get; set; }

        public virtual int Type { get; set; }

        public virtual int SubType { get; set; }

        public virtual int Position { get; set; }

        public virtual string Object { get; set; }

        public virtual short Active { get; set; }

		public virtual short SelectAll { get; set; }

		public virtual string Period { get; set; }

		public virtual string Filename { get; set; }

		public virtual IList<AdUser> Users { get; set; }

		public virtual IList<AdUserGroup> UserGroups { get; set; }

		public virtual IList<AdDevice> Devices { get; set; }

		public virtual IList<AdDeviceGroup> DeviceGroup { get; set; }

		public static IList<AdRule> GetActiveRules(int UserId, int DeviceId)
		{
			// Rows map straight to AdRule entities and are marked read-only, so changes to the
			// returned rules are not flushed.
			return NHelper.GetSession().CreateSQLQuery("select * from getrules(:user, :device)")
				.AddEntity(typeof(AdRule))
				.SetReadOnly(true)
					.SetParameter("user", UserId)
					.SetParameter("device", DeviceId)
				.List<AdRule>();
		}

		public virtual string Target
		{
			get
			{
				// Group objects map to the kind of their members, so "users_in_group" gives
				// "user"; any other value, null included, comes back unchanged.
				switch (Object)
				{
					case "users_in_group":
						return "user";
					case "devices_in_group":
						return "device";
				}

				return Object;
			}
		}
	}
}
