/*
 * Decides which device supply, tray and error readings a notification rule should report, and
 * renders them as HTML. Readings enter through checkSupplyParam, which looks at the current value
 * only, or compareSupplyParam, which reports only a threshold crossed between an old and a new
 * value. Both pass through addMessage, which groups entries by device id and then by parameter
 * type. That collected state lives on the instance until ClearMessage, and generateHtmlMessage
 * reads it. setRelation writes link rows to device groups and users with direct SQL.
 */
using NHibernate;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaVex.Domain
{
    public class AdDeviceNotification : Model<AdDeviceNotification>
    {
        /// <summary>
        /// Pairs of {bit, percent threshold} that trayToLevels uses to turn the Tray bit set into
        /// thresholds, checked from the largest bit to the smallest.
        /// </summary>
        private static readonly int[][] trayLevels = new int[][] { new int[] { 8, 75 }, new int[] { 4, 50 }, new int[] { 2, 25 }, new int[] { 1, 0 } };

        /// <summary>
        /// Both collections start empty rather than null, so a new instance can be added to
        /// directly.
        /// </summary>
        public AdDeviceNotification()
        {
            DeviceGroup = new List<AdDeviceGroup>();
            User = new List<AdUser>();
        }

        /// <summary>
        /// One reported reading: the name, the threshold that triggered it, the current percent and
        /// the previous percent (-1 when no previous value was compared).
        /// </summary>
        public class MessageParam
        {
            public string Name;
            public int Level;
            public int PercentValue;
            public int LastPercentValue;
            public int LastLastPercentValue;
        }

        /// <summary>
        /// Keyed by device id, then by SupplyParamType value; each list keeps readings in the order
        /// they were added.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<MessageParam>>> Message = new Dictionary<int, Dictionary<int, List<MessageParam>>>();

        public virtual string Name { get; set; }

        public virtual short Counter { get; set; }

        public virtual short CounterDay { get; set; }

        public virtual short CounterFormat { get; set; }

        public virtual short Supply { get; set; }

        public virtual string SupplyLevel { get; set; }

        public virtual short Tray { get; set; }

        public virtual short Error { get; set; }

        public virtual short Type { get; set; }

        public virtual DateTime? LastSendDate { get; set; }

        public virtual IList<AdDeviceGroup> DeviceGroup { get; set; }

        public virtual IList<AdUser> User { get; set; }

        public virtual Dictionary<int, Dictionary<int, List<MessageParam>>> getMessage()
        {
            // Returns the live dictionary, not a copy, so caller changes affect later rendering.
            return Message;
        }

        /// <summary>
        /// An error reading is kept only when this rule has Error == 1 and the reading's Current is
        /// 3. A supply or tray reading is kept when its percent is at or below a threshold,
        /// provided Supply or Tray is enabled (&gt; 0).
        /// </summary>
        public virtual void checkSupplyParam(AdSupplyParam s)
        {
            int lev = -1;
            int per = 0;

            if(s.Type == (int)SupplyParamType.Errors && Error == 1) // errors
            {
                if(s.Current == 3)
                {
                    lev = s.Current;
                }
            }
            else if ((s.Type == (int)SupplyParamType.Supply && Supply > 0) || (s.Type == (int)SupplyParamType.Tray && Tray > 0)) // if it is supply or tray
            {
                per = s.GetPercent();

                List<int> levelsList = new List<int> { 0 };

                if (s.Type == (int)SupplyParamType.Supply)
                {
                    // SupplyLevel is a comma-separated list of integer percents; a non-numeric
                    // entry makes int.Parse throw.
                    levelsList = SupplyLevel.Split(',').Select(int.Parse).ToList();
                }
                else if (s.Type == (int)SupplyParamType.Tray)
                {
                    levelsList = trayToLevels();
                }

                // lev ends as the last threshold, in list order, that the percent is at or below.
                // Example: "50,20,10" with 15% matches 50, then 20, misses 10, so lev is 20;
                // "10,20,50" with the same 15% ends at 50.
                foreach (int l in levelsList)
                {
                    if (per <= l)
                    {
                        lev = l;
                    }
                }

            }

            // -1 means no match; an error entry carries lev 3 and percent 0.
            if (lev != -1)
            {
                log.Info("Add param to send " + s.Name);
                // The device id comes from the reading's supply, so s.Supply.Device must be
                // reachable.
                addMessage(s.Supply.Device.Id, s.Type, new MessageParam { Name = s.Name, Level = lev, PercentValue = per, LastPercentValue = -1 }); 
            }
        }

        /// <summary>
        /// Greedy split of Tray against trayLevels. Example: Tray 10 takes 8 (75, counter 2), skips
        /// 4, takes 2 (25, counter 0), skips 1, giving [75, 25]; Tray 15 gives [75, 50, 25, 0].
        /// </summary>
        public virtual List<int> trayToLevels()
        {
            List<int> returnList = new List<int>();

            int counter = Tray;

            foreach (int[] p in trayLevels)
            {
                if(counter >= p[0])
                {
                    returnList.Add(p[1]);
                    counter -= p[0];
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reports only a downward crossing of a threshold between the old and new reading; error
        /// readings are never reported here.
        /// </summary>
        public virtual void compareSupplyParam(AdSupplyParam oldValue, AdSupplyParam s)
        {
            int lev = -1;
            int per = 0;
            int oldper = 0;
            if ((s.Type == (int)SupplyParamType.Supply && Supply > 0) || (s.Type == (int)SupplyParamType.Tray && Tray > 0)) // if it is supply or tray
            {
                List<int> levelsList = new List<int> { 0 };
                if (s.Type == (int)SupplyParamType.Supply)
                {
                    levelsList = SupplyLevel.Split(',').Select(int.Parse).ToList();
                }
                else if (s.Type == (int)SupplyParamType.Tray)
                {
                    levelsList = trayToLevels();
                }

                oldper = oldValue.GetPercent();
                per = s.GetPercent();
                int oldoldper = oldValue.GetOldPercent();

                foreach (int l in levelsList)
                {
                    // A crossing needs the old percent above the threshold and the new one at or
                    // below it. Example: thresholds 50,20 with old 55 and new 18 cross both, so
                    // lev ends as 20; old 18 and new 15 cross neither, so a level already passed
                    // is not reported again.
                    if (per <= l && oldper > l)
                    {
                        lev = l;
                    }
                }

            }

            if (lev != -1)
            {
                log.Info("Add param to send " + s.Name);
                // Takes the device id from the old reading and keeps the old percent as
                // LastPercentValue.
                addMessage(oldValue.Supply.Device.Id, s.Type, new MessageParam { Name = s.Name, Level = lev, PercentValue = per, LastPercentValue = oldper}); 
            }
        }

        /// <summary>
        /// Returns an empty string when nothing was collected; otherwise it writes one h2 section
        /// per device, with a table for each parameter type.
        /// </summary>
        public virtual string generateHtmlMessage(string language = "pl")
        {
            // Sets the culture on the shared Text.Messages class, so the language also applies to
            // later uses of it.
            Text.Messages.Culture = Text.Languages.GetCulture(language);

            string str = string.Empty;

            if (Message.Count > 0)
            {
                str += "<h1>" + Text.Messages.DeviceNotificationSystem + "</h1>";

                foreach (KeyValuePair<int, Dictionary<int, List<MessageParam>>> kv1 in Message)
                {
                    // Each device is loaded again by id to print its name, IP address and serial.
                    AdDevice d = AdDevice.FindUnique(x => x.Id == kv1.Key);
                    str += string.Format("<h2> " + Text.Messages.Device + " {0} ({1}, {2})</h2>", d.Name, d.IpAddress, d.Serial);

                    foreach (KeyValuePair<int, List<MessageParam>> kv2 in kv1.Value)
                    {
                        switch (kv2.Key)
                        {
                            case (int)SupplyParamType.Supply:
                                str += "<h3>" + Text.Messages.Supplies + "</h3>";
                                str += "<table style=\"border: 1px solid black; border-collapse: collapse; text-align: center;\">";
                                str += "<tr><td style=\"border: 1px solid black;\">" + Text.Messages.Name + "</td><td style=\"border: 1px solid black;\">" + Text.Messages.Value + " (%)</td><td style=\"border: 1px solid black;\">" + Text.Messages.Level + " (%)</td><td style=\"border: 1px solid black;\">" + Text.Messages.LastValue + " (%)</td></tr>";
                                foreach (MessageParam p in kv2.Value)
                                {
                                    str += "<tr>";
                                    str += string.Format("<td style=\"border: 1px solid black;\">{0}</td>", p.Name);
                                    str += string.Format("<td style=\"border: 1px solid black;text-align: right;\">{0}</td>", p.PercentValue);
                                    str += string.Format("<td style=\"border: 1px solid black;text-align: right;\">{0}</td>", p.Level);
                                    str += string.Format("<td style=\"border: 1px solid black;text-align: right;\">{0} {0}</td>", p.LastPercentValue, p.LastLastPercentValue);
                                    str += "</tr>";
                                }
                                str += "</table>";
                                break;
                            case (int)SupplyParamType.Tray:
                                str += "<h3>" + Text.Messages.Trays + "</h3>";
                                str += "<table style=\"border: 1px solid black; border-collapse: collapse; text-align: center;\">";
                                str += "<tr><td style=\"border: 1px solid black;\">" + Text.Messages.Name + "</td><td style=\"border: 1px solid black;\">" + Text.Messages.Value + " (%)</td></tr>";
                                foreach (MessageParam p in kv2.Value)
                                {
                                    str += "<tr>";
                                    str += string.Format("<td style=\"border: 1px solid black;\">{0}</td>", p.Name);
                                    str += string.Format("<td style=\"border: 1px solid black;text-align: right;\">{0}</td>", p.PercentValue);
                                    str += "</tr>";
                                }
                                str += "</table>";
                                break;
                            case (int)SupplyParamType.Errors:
                                str += "<h3>" + Text.Messages.Errors + "</h3>";
                                str += "<table style=\"border: 1px solid black; border-collapse: collapse; text-align: center;\">";
                                str += "<tr><td style=\"border: 1px solid black;text-align: left;\">" + Text.Messages.Name + "</td></tr>";
                                foreach (MessageParam p in kv2.Value)
                                {
                                    str += "<tr>";
                                    str += string.Format("<td style=\"border: 1px solid black;\">{0}</td>", p.Name);
                                    str += "</tr>";
                                }
                                str += "</table>";
                                break;
                            // Types other than the three known ones are logged and left out of the
                            // HTML.
                            default:
                                log.Info("Unknown type " + kv2.Key);
                                break;
                        }
                    }

                }
            }

            return str;
        }

        /// <summary>
        /// Creates the per-device and per-type containers on first use, then appends; duplicate
        /// readings are kept.
        /// </summary>
        private void addMessage(int id, short type, MessageParam param)
        {
            if(!Message.ContainsKey(id))
            {
                Message.Add(id, new Dictionary<int, List<MessageParam>>());
            }

            if(!Message[id].ContainsKey(type))
            {
                Message[id].Add(type, new List<MessageParam>());
            }

            Message[id][type].Add(param);
        }

        public virtual void ClearMessage()
        {
            // Without this, the next render repeats every reading collected so far.
            Message.Clear();
        }

        public virtual bool setRelation(List<AdDeviceGroup> devGroup)
        {
            // Inserts one link row per group using this rule's Id, so the rule must already have
            // its id. The method only adds rows and always returns true.
            foreach (AdDeviceGroup a in devGroup)
            {
                session.CreateSQLQuery("INSERT INTO ad_device_notification_device_group (id_device_group, id_device_notification) VALUES(:groupID, :id); ")
                    .SetInt32("id", this.Id)
                    .SetInt32("groupID", a.Id)
                    .ExecuteUpdate();
            }

            return true;
        }

        public virtual bool setRelation(List<AdUser> user)
        {
            // Same as the group overload, but writes to the user link table.
            foreach (AdUser u in user)
            {
                session.CreateSQLQuery("INSERT INTO ad_device_notification_user (id_user, id_device_notification) VALUES(:user, :id); ")
                    .SetInt32("id", this.Id)
                    .SetInt32("user", u.Id)
                    .ExecuteUpdate();
            }

            return true;
        }
    }
}
