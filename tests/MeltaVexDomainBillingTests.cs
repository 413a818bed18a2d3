/*
 * Checks billing on the restored database: rows for scans and offline print files, the per-device
 * sums, how job type names map to billing types, paper sizes, and the parsing of counter sets in
 * two formats. It also covers job-limit rules and the counters and costs RuleValidationHelper
 * gathers for them. Bill writes rows directly and derives the sheet totals from the page counts it
 * is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeltaVex;
using MeltaVex.Domain;
using MeltaVex.Helper.JobLimitsAPI;
using Xunit;
using static Backend.Tests.MeltaVexDomainFilesTests;

namespace Backend.Tests
{
    /// <summary>Billing, counters and job limits, on the restored database.</summary>
    [Collection("Database")]
    public class MeltaVexDomainBillingTests
    {
        /// <summary>
        /// KA4 is A4 black-and-white plus colour and KA3 the A3 black-and-white count; a null price
        /// leaves IdPriceList null.
        /// </summary>
        private static RpBilling Bill(AdUser user, AdDevice device, int type, int a4bw = 0, int a4c = 0, int a3bw = 0, RpPriceList price = null)
        {
            return Model<RpBilling>.Create(new RpBilling { IdUser = user.Id, IdDevice = device.Id, IdDeviceGroup = device.IdDeviceGroup, Type = type,
                A4BW = a4bw, A4C = a4c, A3BW = a3bw, KA4 = a4bw + a4c, KA3 = a3bw, IdPriceList = price?.Id });
        }

        [Fact]
        public void BillingRowsAreAddedForJobsAndFilesAndSummedPerDevice()
        {
            Spool(); // the files' statuses name their spool paths
            var user = NewUser("biller");
            var device = NewDevice("127.0.0.31");
            var price = Model<RpPriceList>.Create(new RpPriceList { A4BW = 0.1m });
            DateTime start = DateTime.Now.AddMinutes(-1);

            // BillingType.Scan is stored as Type 3, the value the lookup on the next line uses.
            RpBilling.Add(user, device, (int)BillingType.Scan, "scan 3 pages", DateTime.Now);
            var scan = Model<RpBilling>.FindUnique(x => x.IdDevice == device.Id && x.Type == 3);
            Assert.Equal("scan 3 pages", scan.DorneniaInformation);
            Assert.Equal(device.IdDeviceGroup, scan.IdDeviceGroup);

            // Offline billing: pages times copies; two-sided sheets are pages rounded up, halved.
            var files = new List<FwFile>
            {
                new FwFile { Path = user.Id + "_a3.pjl", UserId = user.Id, MediaSize = "A3Paper", Color = "Color", Duplex = "Longside", Page = 5, Copies = 2 },
                new FwFile { Path = user.Id + "_a4.pjl", UserId = user.Id, MediaSize = "A4Paper", Color = "Grayscale", Duplex = "Oneside", Page = 3, Copies = 1 },
            };
            files.ForEach(f => Model<FwFile>.Create(f));
            RpBilling.Add(user, device, price, files);
            var rows = Model<RpBilling>.FindMany(x => x.IdDevice == device.Id && x.Type == 1).OrderBy(x => x.Id).ToList();
            // The A3 colour file: 5 pages times 2 copies gives A3C 10, and 5 rounded up and halved
            // is 3 sheets, times 2 copies gives KA3 6.
            Assert.Equal(new[] { 0, 10, 6, 0 }, new[] { rows[0].A3BW, rows[0].A3C, rows[0].KA3, rows[0].A4BW });
            // The one-sided grayscale A4 file: 3 pages times 1 copy gives A4BW 3 and KA4 3.
            Assert.Equal(new[] { 3, 0, 3, 0 }, new[] { rows[1].A4BW, rows[1].A4C, rows[1].KA4, rows[1].KA3 });
            Assert.Equal(price.Id, rows[1].IdPriceList);
            Assert.Equal(user.IdUserGroup, rows[1].IdUserGroup);
            // The billed file's last status becomes COUNT_OFF, and its status text names the new
            // billing row's id.
            var counted = FwFile.GetFileByName(user.Id + "_a4.pjl", CacheMode.Refresh);
            Assert.Equal((short?)StatusType.COUNT_OFF, counted.LastStatus);
            Assert.Equal("zliczona offline ID:" + rows[1].Id, Model<RpStatus>.FindUnique(x => x.FwFile.Id == counted.Id).Description);

            // Print, copy and own-print rows are summed as {A4 bw, A4 colour, A3 bw, A3 colour}; scans are not.
            Bill(user, device, 2, a4bw: 4, a4c: 1);
            Bill(user, device, 99, a3bw: 2);
            // A4 black-and-white is 3 offline plus 4 = 7, A4 colour is 1, A3 black-and-white is 2
            // from the type 99 row, and A3 colour is 10 from the offline file.
            Assert.Equal(new[] { 7, 1, 2, 10 }, RpBilling.SumBillings(start, DateTime.Now.AddMinutes(1), device));
            // A period with no rows still gives four zeros.
            Assert.Equal(new[] { 0, 0, 0, 0 }, RpBilling.SumBillings(start.AddDays(-2), start.AddDays(-1), device));

            // GetType and SearchType map names differently: "scan-to-print" is Copy for one and
            // Print for the other, and "printing" falls to Other in GetType.
            Assert.Equal(BillingType.Copy, RpBilling.GetType("scan-to-print"));
            Assert.Equal(BillingType.Print, RpBilling.SearchType("scan-to-print"));
            Assert.Equal(BillingType.Fax, RpBilling.GetType("fax-send"));
            Assert.Equal(BillingType.Other, RpBilling.GetType("printing"));
            Assert.Equal(BillingType.Scan, RpBilling.SearchType("network-scan"));
            Assert.Equal(BillingType.Other, RpBilling.SearchType("other"));

            // Equal sizes count as greater-or-same, Ledger does not count as greater-or-same than
            // A3, and A4 is not greater than Letter.
            Assert.True(PaperMedia.IsGreaterOrSame(PaperMedia.MediaSizeType.A3Paper, PaperMedia.MediaSizeType.A3Paper));
            Assert.False(PaperMedia.IsGreaterOrSame(PaperMedia.MediaSizeType.LedgerPaper, PaperMedia.MediaSizeType.A3Paper));
            Assert.False(PaperMedia.IsGreater(PaperMedia.MediaSizeType.A4Paper, PaperMedia.MediaSizeType.LetterPaper));
            // 212 by 300 mm is still matched to A4, 210 by 297 mm, so matching allows some
            // difference.
            Assert.Equal(PaperMedia.MediaSizeType.A4Paper, PaperMedia.MediaSize.CreateFromMM(212, 300).Type);
            Assert.Equal(PaperMedia.MediaSizeType.LetterPaper, PaperMedia.MediaSize.CreateFromInch(8.5f, 11).Type);
            Assert.Equal(PaperMedia.MediaSizeType.DLEnvelope, PaperMedia.MediaSize.CreateFromInch(4.33f, 8.66f).Type);
            // Letter turned sideways, 11 by 8.5 inches, matches no type yet keeps its size: 11 in
            // times 25.4 = 279.4 mm of width.
            var odd = PaperMedia.MediaSize.CreateFromInch(11, 8.5f);
            Assert.Equal(PaperMedia.MediaSizeType.DefaultPapersize, odd.Type);
            Assert.Equal(279.4f, odd.Value.MM.Width, 3);
        }

        [Fact]
        public void DorneniaAndSnmpCounterSetsAreParsed()
        {
            // Media blocks are read from 1 upward and stop at the first missing number, so block
            // 4, after the gap, adds nothing.
            var print = RpBilling.parseDORNENIA(new Dictionary<string, string>
            {
                { "job-type", "print" }, { "completion-time", "20250301123000" }, { "job-name", "report.pdf" },
                { "accounting-information-avp", "XRX_ACCTID, P-77" },
                { "dornenia-media-block-1", "plain,color,210x297,3,,4,2" },
                { "dornenia-media-block-2", "plain,bw,420x297,2,x,4,0" },
                { "dornenia-media-block-4", "plain,bw,210x297,9,,9,9" },
            });
            Assert.Equal((int)BillingType.Print, print.Type);
            Assert.Equal(new DateTime(2025, 3, 1, 12, 30, 0), print.Data);
            Assert.Equal("report.pdf", print.FileName);
            // Project is the text after the first comma of the accounting value, with the space
            // trimmed.
            Assert.Equal("P-77", print.Project.Value);
            // Per media block the fourth field gives sheets, the sixth black-and-white and the
            // seventh colour pages: block 1 gives KA4 3, A4BW 4 and A4C 2, and block 2 gives KA3
            // 2, A3BW 4 and A3C 0.
            Assert.Equal(new[] { 4, 2, 3, 4, 0, 2 }, new[] { print.A4BW, print.A4C, print.KA4, print.A3BW, print.A3C, print.KA3 });

            var scan = RpBilling.parseDORNENIA(new Dictionary<string, string>
            {
                { "job-type", "scan-to-email" }, { "accounting-information-avp", "XRX_ACCTID,a,b" },
                { "dornenia-image-block-1", "297x210,5,0,0,5,1" }, { "dornenia-image-block-2", "297x420,1,0,0,0,1" },
                { "dornenia-media-block-1", "plain,bw,210x297,9,,9,9" },
            });
            // An accounting value with more than two parts gives no Project.
            Assert.Null(scan.Project);
            // For a scan the image blocks count and the media block does not: the first number
            // gives sheets, the fourth black-and-white and the fifth colour, so 297x210 gives KA4
            // 5, A4BW 5 and A4C 1, and 297x420 gives KA3 1 and A3C 1.
            Assert.Equal(new[] { 3, 5, 1, 5, 0, 1, 1 }, new[] { scan.Type, scan.A4BW, scan.A4C, scan.KA4, scan.A3BW, scan.A3C, scan.KA3 });

            // A malformed block stops the parse and keeps what came before it.
            var broken = RpBilling.parseDORNENIA(new Dictionary<string, string>
                { { "job-type", "copy" }, { "dornenia-media-block-1", "plain,bw,210x297,1,,1,0" }, { "dornenia-media-block-2", "plain,bw,A4" } });
            // The short second block ends parsing, and the copy keeps block 1's A4BW 1 and KA4 1.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { broken.Type, broken.A4BW, broken.KA4 });

            var snmp = RpBilling.parseSNMP(new Dictionary<string, string>
            {
                { "type", "copy-job" },
                { "page-1", "10" }, { "size-1", "A3" }, { "color-1", "7" }, { "sheet-1", "5" },
                { "page-2", "3" }, { "size-2", "A4" }, { "color-2", "1" }, { "sheet-2", "2" },
                { "page-3", "2" }, { "size-3", "A4" }, { "color-3", "7" }, { "sheet-3", "1" },
                { "page-5", "99" },
            });
            // Entries go from 1 up to the first missing number, so page-5 is ignored: A3 with
            // color 7 gives A3C 10 and KA3 5, A4 with color 1 gives A4BW 3, and A4 with color 7
            // gives A4C 2; the A4 sheets add up to 2 + 1 = 3.
            Assert.Equal(new[] { 2, 10, 0, 5, 3, 2, 3 }, new[] { snmp.Type, snmp.A3C, snmp.A3BW, snmp.KA3, snmp.A4BW, snmp.A4C, snmp.KA4 });
        }

        [Fact]
        public void RulesApplyToTheirUsersDevicesAndGroupsAndCollectTheirCounters()
        {
            var user = NewUser("limited");
            var mate = Model<AdUser>.Create(new AdUser { Login = "mate", Firstname = "M", Lastname = "M", Active = true, IdUserGroup = user.IdUserGroup });
            var stranger = NewUser("stranger");
            var device = NewDevice("127.0.0.41");
            var sibling = NewDevice("127.0.0.42", device.IdDeviceGroup);
            var lone = NewDevice("127.0.0.43");
            // The prefix picks this test's rules out of the shared database.
            string tag = "r" + user.Id + "-";
            Action<string, AdRule> add = (target, rule) => { rule.Name = tag + target; rule.Object = target; Model<AdRule>.Create(rule); };
            add("user", new AdRule { Users = { user } });
            add("user_group", new AdRule { UserGroups = { Model<AdUserGroup>.FindUnique(x => x.Id == user.IdUserGroup) } });
            add("device", new AdRule { Devices = { device } });
            add("device_group", new AdRule { DeviceGroup = { Model<AdDeviceGroup>.FindUnique(x => x.Id == device.IdDeviceGroup) } });
            // An inactive rule for the same user, which GetActiveRules must leave out.
            add("user", new AdRule { Active = 0, Users = { user } });
            add("user", new AdRule { Users = { stranger } });
            // The expected strings also fix the order in which GetActiveRules returns the rules.
            Func<AdUser, AdDevice, List<AdRule>> rules = (u, d) => AdRule.GetActiveRules(u.Id, d.Id).Where(x => x.Name.StartsWith(tag)).ToList();
            Func<AdUser, AdDevice, string> names = (u, d) => string.Join(" ", rules(u, d).Select(x => x.Object));
            // The mate shares only the user group and the sibling device only the device group,
            // while the stranger on the lone device matches just its own user rule.
            Assert.Equal("user user_group device device_group", names(user, device));
            Assert.Equal("user_group device_group", names(mate, sibling));
            Assert.Equal("user", names(stranger, lone));

            var price = Model<RpPriceList>.Create(new RpPriceList { A4BW = 0.1m, A4C = 0.5m, A3BW = 0.2m, PA4 = 0.01m, PA3 = 0.02m, scan = 0.05m });
            Bill(user, device, 1, a4bw: 10, price: price);
            Bill(user, device, 99, a4c: 2, price: price);
            Bill(user, device, 3, a4bw: 7, price: price);
            Bill(mate, sibling, 1, a3bw: 4, price: price);
            Bill(stranger, lone, 1, a4bw: 100);

            // Print limits count types 1 and 99; the costs price every row of the period.
            var limits = RuleValidationHelper.FullfillBillingsAndPrices(user, device, rules(user, device), 1);
            Func<RpBilling, int[]> counts = b => new[] { b.A4BW, b.A4C, b.A3BW, b.A3C, b.KA3, b.KA4 };
            // The user and the device each hold 10 black-and-white plus 2 colour A4 pages, so KA4
            // is 12; the scan row is left out.
            Assert.Equal(new[] { 10, 2, 0, 0, 0, 12 }, counts(limits.Billings.User));
            Assert.Equal(new[] { 10, 2, 0, 0, 0, 12 }, counts(limits.Billings.Device));
            // The groups also count the mate's 4 A3 black-and-white pages on the sibling device;
            // the stranger's 100 pages belong to neither group.
            foreach (var g in new[] { limits.Billings.UserGroup, limits.Billings.DeviceGroup })
                Assert.Equal(new[] { 10, 2, 4, 0, 4, 12 }, new[] { g.A4BW, g.A4C, g.A3BW, g.A3C, g.KA3, g.KA4 });
            var p = limits.Prices.User;
            // 10 at 0.1 is 1, 2 at 0.5 is 1, 12 sheets at 0.01 is 0.12, and the 7 scanned pages at
            // 0.05 are 0.35, although scans do not count toward the print limit.
            Assert.Equal(new[] { 1m, 1m, 0m, 0m, 0m, 0.12m, 0.35m }, new[] { p.A4BW, p.A4C, p.A3BW, p.A3C, p.PA3, p.PA4, p.scan });
            Assert.Equal(p.PA4, limits.Prices.Device.PA4);
            var pg = limits.Prices.UserGroup;
            // The mate's 4 A3 pages add 4 at 0.2 = 0.8 and 4 sheets at 0.02 = 0.08.
            Assert.Equal(new[] { 1m, 1m, 0.8m, 0.08m, 0.12m, 0.35m }, new[] { pg.A4BW, pg.A4C, pg.A3BW, pg.PA3, pg.PA4, pg.scan });
            Assert.Equal(pg.A3BW, limits.Prices.DeviceGroup.A3BW);

            // Type 3 counts the scan row, 7 pages.
            Assert.Equal(7, RuleValidationHelper.FullfillBillingsAndPrices(user, device, rules(user, device), 3).Billings.User.A4BW);
            // A user with no billings gets zero counts and no price; the stranger's rules include
            // no device rule, so Billings.Device stays null.
            var idle = RuleValidationHelper.FullfillBillingsAndPrices(NewUser("idle"), lone, rules(stranger, lone), 1);
            Assert.Equal(new int[6], counts(idle.Billings.User));
            Assert.Null(idle.Prices.User);
            Assert.Null(idle.Billings.Device);
        }
    }
}
