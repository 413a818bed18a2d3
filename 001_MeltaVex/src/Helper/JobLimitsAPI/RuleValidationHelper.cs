/*
 * Loads the job counters and price lists that job-limit rules are checked against, for a user, a
 * device and their groups. FullfillBillingsAndPrices opens one NHibernate session and walks the
 * rules. For each rule's Target it calls database functions, and CustomBillingQuery and
 * CustomPriceListQuery turn each function's single row into an RpBilling or RpPriceList. Group
 * targets first list the group's members, then fold each member's rows into RpGroupBilling and
 * RpGroupPriceList totals through Add. Results land in the Billings and Prices structs of the
 * returned helper, and a slot filled once is not queried again by later rules.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MeltaVex.Domain;
using MeltaVex.Helper;
using NHibernate;
using NHibernate.Transform;

namespace MeltaVex.Helper.JobLimitsAPI
{
    /// <summary>
    /// Holds four billing slots and four price slots. FullfillBillingsAndPrices treats a null slot
    /// as not yet loaded.
    /// </summary>
    public class RuleValidationHelper
    {
        /// <summary>
        /// Prices and Billings are struct-typed fields, so reading one into a local gives a copy.
        /// Assignments must go through the field on the helper, as FullfillBillingsAndPrices does,
        /// for callers to see them.
        /// </summary>
        public RulePrices Prices;
        public RuleBilling Billings;

        /// <summary>
        /// Internal, so code outside this assembly gets instances only through
        /// FullfillBillingsAndPrices. Both structs start with all four slots null.
        /// </summary>
        internal RuleValidationHelper()
        {
            Prices = new RulePrices();
            Billings = new RuleBilling();
        }

        /// <summary>
        /// User and Device hold one entity's counters. UserGroup and DeviceGroup hold sums over
        /// every member of the group.
        /// </summary>
        public struct RuleBilling
        {
            public RpBilling User;
            public RpGroupBilling UserGroup;
            public RpBilling Device;
            public RpGroupBilling DeviceGroup;
        }

        /// <summary>
        /// User and Device hold one entity's price list. UserGroup and DeviceGroup hold per-field
        /// sums of the members' price lists.
        /// </summary>
        public struct RulePrices
        {
            public RpPriceList User;
            public RpGroupPriceList UserGroup;
            public RpPriceList Device;
            public RpGroupPriceList DeviceGroup;
        }


        /// <summary>
        /// The user, user_group and select_all targets read user, and device, device_group and
        /// select_all read device, so those arguments must be non-null for such rules. A null or
        /// unrecognised Target matches no case and the rule has no effect. The first rule to fill a
        /// slot fixes its Period, so a later rule of the same scope with another Period reuses
        /// those figures.
        /// </summary>
        public static RuleValidationHelper FullfillBillingsAndPrices(AdUser user, AdDevice device,
            List<AdRule> rules, int jobType)
        {
            var result = new RuleValidationHelper();
            // jobType 1 is widened to the text "1, 99" and passed as one string parameter to the
            // counter functions. Any other value goes as its decimal text, so 4 becomes "4". The
            // price functions take no type.
            var jtStr = jobType == 1 ? "1, 99" : jobType.ToString();

            // One session serves every query. Results are built by the transformers rather than
            // loaded as entities.
            using (var session = NHelper.GetSession())
            {
                foreach (var rule in rules)
                {
                    switch (rule.Target)
                    {
                        case "user":
                            // The ?? runs the query only while the slot is null. If the function
                            // returns no row, UniqueResult yields null and an empty RpBilling is
                            // stored, so this slot is never null after a user rule.
                            result.Billings.User = result.Billings.User ??
                                                   session.CreateSQLQuery("select * from get_user_job_counters(:user, :type, :period)")
                                                       .SetReadOnly(true)
                                                       .SetParameter("user", user.Id)
                                                       .SetParameter("type", jtStr)
                                                       .SetParameter("period", rule.Period)
                                                       .SetResultTransformer(CustomBillingQuery.Transformer)
                                                       .UniqueResult<RpBilling>() ?? new RpBilling();
                            // There is no fallback here: a missing price row leaves Prices.User
                            // null, so a later user or select_all rule queries again.
                            result.Prices.User = result.Prices.User ??
                                                 session.CreateSQLQuery("select * from get_user_price_list(:user, :period)")
                                                     .SetReadOnly(true)
                                                     .SetParameter("user", user.Id)
                                                     .SetParameter("period", rule.Period)
                                                     .SetResultTransformer(CustomPriceListQuery.Transformer)
                                                     .UniqueResult<RpPriceList>();
                            break;
                        case "user_group":
                            // Both group slots are set together below, so after the first
                            // user_group rule this test is true and later user_group rules are
                            // skipped. This continue moves the foreach to the next rule.
                            if (result.Billings.UserGroup != null && result.Prices.UserGroup != null) continue;

                            // Fresh totals start at zero, so a group with no members yields
                            // all-zero sums rather than null.
                            result.Billings.UserGroup = new RpGroupBilling();
                            result.Prices.UserGroup = new RpGroupPriceList();

                            // Members are all ad_user rows carrying the given user's group id.
                            // They are loaded read-only and used only for their Id.
                            var userGroupMembers = session.CreateSQLQuery("SELECT * FROM ad_user WHERE ad_user.id_user_group = :usergroup")
                                .AddEntity(typeof(AdUser))
                                .SetReadOnly(true)
                                .SetParameter("usergroup", user.IdUserGroup)
                                .List<AdUser>().ToList();

                            // Each member costs two queries. Add drops null rows, so a member
                            // without a row adds nothing. Example: A4BW counts 10 and 5 give a
                            // UserGroup A4BW of 15, and A4BW prices 0.10 and 0.12 give 0.22, a sum
                            // rather than an average.
                            foreach (var member in userGroupMembers)
                            {
                                result.Billings.UserGroup.Add(session.CreateSQLQuery(
                                        "select * from get_user_job_counters(:user, :type, :period)")
                                    .SetReadOnly(true)
                                    .SetParameter("user", member.Id)
                                    .SetParameter("type", jtStr)
                                    .SetParameter("period", rule.Period)
                                    .SetResultTransformer(CustomBillingQuery.Transformer)
                                    .UniqueResult<RpBilling>());
                                result.Prices.UserGroup.Add(session.CreateSQLQuery(
                                        "select * from get_user_price_list(:user, :period)")
                                    .SetReadOnly(true)
                                    .SetParameter("user", member.Id)
                                    .SetParameter("period", rule.Period)
                                    .SetResultTransformer(CustomPriceListQuery.Transformer)
                                    .UniqueResult<RpPriceList>());
                            }
                            break;
                        case "device":
                            // Same pattern as the user case, using the device's Id and the device
                            // functions. Billings.Device falls back to an empty RpBilling, while
                            // Prices.Device may stay null and be queried again by a later rule.
                            result.Billings.Device = result.Billings.Device ??
                                                     session.CreateSQLQuery("select * from get_device_job_counters(:device, :type, :period)")
                                                         .SetReadOnly(true)
                                                         .SetParameter("device", device.Id)
                                                         .SetParameter("type", jtStr)
                                                         .SetParameter("period", rule.Period)
                                                         .SetResultTransformer(CustomBillingQuery.Transformer)
                                                         .UniqueResult<RpBilling>() ?? new RpBilling();
                            result.Prices.Device = result.Prices.Device ??
                                                   session.CreateSQLQuery("select * from get_device_price_list(:device, :period)")
                                                       .SetReadOnly(true)
                                                       .SetParameter("device", device.Id)
                                                       .SetParameter("period", rule.Period)
                                                       .SetResultTransformer(CustomPriceListQuery.Transformer)
                                                       .UniqueResult<RpPriceList>();
                            break;
                        case "device_group":
                            // Mirrors user_group. It is skipped once both device group slots are
                            // set, and its members are the ad_device rows with the given device's
                            // group id.
                            if (result.Billings.DeviceGroup != null && result.Prices.DeviceGroup != null) continue;

                            result.Billings.DeviceGroup = new RpGroupBilling();
                            result.Prices.DeviceGroup = new RpGroupPriceList();

                            var devGroupMembers = session.CreateSQLQuery("SELECT * FROM ad_device WHERE ad_device.id_device_group = :devicegroup")
                                .AddEntity(typeof(AdDevice))
                                .SetReadOnly(true)
                                .SetParameter("devicegroup", device.IdDeviceGroup)
                                .List<AdDevice>().ToList();

                            foreach (var member in devGroupMembers)
                            {
                                result.Billings.DeviceGroup.Add(session.CreateSQLQuery(
                                        "select * from get_device_job_counters(:device, :type, :period)")
                                    .SetReadOnly(true)
                                    .SetParameter("device", member.Id)
                                    .SetParameter("type", jtStr)
                                    .SetParameter("period", rule.Period)
                                    .SetResultTransformer(CustomBillingQuery.Transformer)
                                    .UniqueResult<RpBilling>());
                                result.Prices.DeviceGroup.Add(session.CreateSQLQuery(
                                        "select * from get_device_price_list(:device, :period)")
                                    .SetReadOnly(true)
                                    .SetParameter("device", member.Id)
                                    .SetParameter("period", rule.Period)
                                    .SetResultTransformer(CustomPriceListQuery.Transformer)
                                    .UniqueResult<RpPriceList>());
                            }
                            break;
                        // Fills the device slots and then the user slots exactly as the device and
                        // user cases would. Slots already filled are kept, and the group slots are
                        // left untouched.
                        case "select_all":
                            result.Billings.Device = result.Billings.Device ??
                                                     session.CreateSQLQuery("select * from get_device_job_counters(:device, :type, :period)")
                                                         .SetReadOnly(true)
                                                         .SetParameter("device", device.Id)
                                                         .SetParameter("type", jtStr)
                                                         .SetParameter("period", rule.Period)
                                                         .SetResultTransformer(CustomBillingQuery.Transformer)
                                                         .UniqueResult<RpBilling>() ?? new RpBilling();
                            result.Prices.Device = result.Prices.Device ??
                                                   session.CreateSQLQuery("select * from get_device_price_list(:device, :period)")
                                                       .SetReadOnly(true)
                                                       .SetParameter("device", device.Id)
                                                       .SetParameter("period", rule.Period)
                                                       .SetResultTransformer(CustomPriceListQuery.Transformer)
                                                       .UniqueResult<RpPriceList>();
                            result.Billings.User = result.Billings.User ??
                                                   session.CreateSQLQuery("select * from get_user_job_counters(:user, :type, :period)")
                                                       .SetReadOnly(true)
                                                       .SetParameter("user", user.Id)
                                                       .SetParameter("type", jtStr)
                                                       .SetParameter("period", rule.Period)
                                                       .SetResultTransformer(CustomBillingQuery.Transformer)
                                                       .UniqueResult<RpBilling>() ?? new RpBilling();
                            result.Prices.User = result.Prices.User ??
                                                 session.CreateSQLQuery("select * from get_user_price_list(:user, :period)")
                                                     .SetReadOnly(true)
                                                     .SetParameter("user", user.Id)
                                                     .SetParameter("period", rule.Period)
                                                     .SetResultTransformer(CustomPriceListQuery.Transformer)
                                                     .UniqueResult<RpPriceList>();
                            break;
                    }
                }
            }
            return result;
        }
    }







    /// <summary>
    /// Turns one row of a job-counter function into an RpBilling by column position, ignoring
    /// aliases. TransformList passes the list through unchanged.
    /// </summary>
    public sealed class CustomBillingQuery : IResultTransformer
    {
        public IList TransformList(IList collection)
        {
            return collection;
        }

        /// <summary>
        /// Columns 0 to 6 map to IdUser, A4BW, A4C, A3BW, A3C, KA3 and KA4. Each value goes through
        /// its text: null becomes 0, and text that int.TryParse rejects also becomes 0, so 42 gives
        /// 42 but 12.5 gives 0. A row shorter than seven columns throws IndexOutOfRangeException.
        /// </summary>
        public object TransformTuple(object[] tuple, string[] aliases)
        {
            int valInt;
            return new RpBilling()
            {
                IdUser = int.TryParse((tuple[0] ?? 0).ToString(), out valInt) ? valInt : 0,
                A4BW = int.TryParse((tuple[1] ?? 0).ToString(), out valInt) ? valInt : 0,
                A4C = int.TryParse((tuple[2] ?? 0).ToString(), out valInt) ? valInt : 0,
                A3BW = int.TryParse((tuple[3] ?? 0).ToString(), out valInt) ? valInt : 0,
                A3C = int.TryParse((tuple[4] ?? 0).ToString(), out valInt) ? valInt : 0,
                KA3 = int.TryParse((tuple[5] ?? 0).ToString(), out valInt) ? valInt : 0,
                KA4 = int.TryParse((tuple[6] ?? 0).ToString(), out valInt) ? valInt : 0
            };
        }

        /// <summary>
        /// Has no state, so one shared instance is reused by every query.
        /// </summary>
        public static readonly CustomBillingQuery Transformer = new CustomBillingQuery();
    }


    /// <summary>
    /// Works like CustomBillingQuery but builds an RpPriceList of decimals.
    /// </summary>
    public sealed class CustomPriceListQuery : IResultTransformer
    {
        public IList TransformList(IList collection)
        {
            return collection;
        }

        /// <summary>
        /// Columns 0 to 6 map to A4BW, A4C, A3BW, A3C, PA3, PA4 and scan; any other RpPriceList
        /// member keeps its initial value. Null or unparsable values become 0. Both ToString and
        /// decimal.TryParse use the current culture.
        /// </summary>
        public object TransformTuple(object[] tuple, string[] aliases)
        {
            decimal valDecimal;
            return new RpPriceList()
            {
                A4BW = decimal.TryParse((tuple[0] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                A4C = decimal.TryParse((tuple[1] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                A3BW = decimal.TryParse((tuple[2] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                A3C = decimal.TryParse((tuple[3] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                PA3 = decimal.TryParse((tuple[4] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                PA4 = decimal.TryParse((tuple[5] ?? 0).ToString(), out valDecimal) ? valDecimal : 0,
                scan = decimal.TryParse((tuple[6] ?? 0).ToString(), out valDecimal) ? valDecimal : 0
            };
        }

        public static readonly CustomPriceListQuery Transformer = new CustomPriceListQuery();

    }

    /// <summary>
    /// Running totals of the six counters over the group's members. IdUser is not carried over.
    /// </summary>
    public class RpGroupBilling
    {
        public int A3BW;
        public int A3C;
        public int A4BW;
        public int A4C;
        public int KA3;
        public int KA4;

        /// <summary>
        /// Ignores a null bill, which is how members without a counter row are skipped.
        /// </summary>
        public void Add(RpBilling bill)
        {
            if (bill == null) return;

            A3BW += bill.A3BW;
            A3C += bill.A3C;
            A4BW += bill.A4BW;
            A4C += bill.A4C;
            KA3 += bill.KA3;
            KA4 += bill.KA4;
        }
    }

    /// <summary>
    /// Running per-field sums of the members' price lists.
    /// </summary>
    public class RpGroupPriceList
    {
        public decimal A3BW;
        public decimal A3C;
        public decimal A4BW;
        public decimal A4C;
        public decimal PA3;
        public decimal PA4;
        public decimal scan;
        public decimal fax;

        /// <summary>
        /// Ignores a null price list; otherwise adds each of the eight fields to its total.
        /// </summary>
        public void Add(RpPriceList price)
        {
            if (price == null) return;

            A3BW += price.A3BW;
            A3C += price.A3C;
            A4BW += price.A4BW;
            A4C += price.A4C;
            PA3 += price.PA3;
            PA4 += price.PA4;
            scan += price.scan;
            fax += price.fax;
        }
    }
}
