/*
 * Billing rows count pages and sheets per device, user and job, split into A4 and A3,
 * black-and-white and color. Rows come from three sources. Add writes them directly or computes
 * them from spooled FwFile settings and a price list. parseDORNENIA reads key/value accounting
 * data and walks its numbered media blocks through dorneniaMediaBlock, and parseSNMP walks
 * numbered page entries; both return unsaved rows. BillingTypes and SearchType turn job-type
 * strings into a BillingType, and SumBillings totals one device's page counters over a time window
 * with raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;
using log4net;
using NHibernate.SqlCommand;
using System.Globalization;

namespace MeltaVex.Domain
{
    public class RpBilling : Model<RpBilling>
    {
        public RpBilling()
        {
            this.Data = DateTime.Now;
            this.SaveDate = DateTime.Now;
        }

        // mapped
        public virtual int IdDevice { get; set; }
        public virtual int? IdUser { get; set; }
        public virtual int Type { get; set; }
        public virtual string DorneniaInformation { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual int IdDeviceGroup { get; set; }
        public virtual int? IdUserGroup { get; set; }
        public virtual int A4BW { get; set; }
        public virtual int A4C { get; set; }
        public virtual int A3BW { get; set; }
        public virtual int A3C { get; set; }
        public virtual int DA3BW { get; set; }
        public virtual int DA3C { get; set; }
        public virtual int KA3 { get; set; }
        public virtual int KA4 { get; set; }
        public virtual int? IdPriceList { get; set; }
        public virtual string FileName { get; set; }

        public virtual RpPriceList PriceList { get; set; }
        public virtual AdDevice Device { get; set; }
        public virtual AdDeviceGroup DeviceGroup { get; set; }
        public virtual AdUser User { get; set; }
        public virtual AdUserGroup UserGroup { get; set; }
        public virtual AdProject Project { get; set; }
        public virtual string Devuid { get; set; }
        public virtual DateTime SaveDate { get; set; }

        /// <summary>
        /// Job-type strings as they appear in accounting data. Each string belongs to one list
        /// only, so the result of GetType does not depend on dictionary order.
        /// </summary>
        public static readonly List<string> printList = new List<string>() { "delayed-print", "print", "proof-print", "secure-print", "print-files", "fax-receive", "embedded-fax-receive", "internet-receive" };
        public static readonly List<string> copyList = new List<string>() { "copy", "scan-to-print" };
        public static readonly List<string> scanList = new List<string>() { "scan", "scan-to-email", "scan-to-fax", "scan-to-ifax", "store-files" };
        public static readonly List<string> faxList = new List<string>() { "embedded-fax-send", "fax-scan", "fax-send", "internet-fax" };

        public static readonly Dictionary<BillingType, List<string>> BillingTypes = new Dictionary<BillingType, List<string>>
        {
            { BillingType.Print, printList },
            { BillingType.Copy,  copyList },
            { BillingType.Scan,  scanList},
            { BillingType.Fax,  faxList}
        };

        /// <summary>
        /// Exact lookup: the string must equal an entry, and anything else, including case
        /// variants, gives Other.
        /// </summary>
        public static BillingType GetType(string type)
        {
            foreach (var t in BillingTypes)
            {
                if (t.Value.Contains(type))
                    return t.Key;
            }
            return BillingType.Other;
        }

        /// <summary>
        /// Substring test in the fixed order print, copy, scan, fax, where the first match wins.
        /// scan-to-print gives Print here while GetType gives Copy, and fax-scan gives Scan. A null
        /// type throws.
        /// </summary>
        public static BillingType SearchType(string type)
        {
            if (type.Contains("print"))
                return BillingType.Print;
            else if (type.Contains("copy"))
                return BillingType.Copy;
            else if (type.Contains("scan"))
                return BillingType.Scan;
            else if (type.Contains("fax"))
                return BillingType.Fax;
            else
                return BillingType.Other;
        }

        /// <summary>
        /// Stores a single row with no page counters, holding only the ids, type, raw information
        /// text and job time.
        /// </summary>
        public static void Add(AdUser user, AdDevice device, int type, string dorneniaInfo, DateTime jobTime)
        {
            RpBilling bill = new RpBilling
            {
                IdDevice = device.Id,
                IdDeviceGroup = device.IdDeviceGroup,
                IdUser = user.Id,
                Type = type,
                DorneniaInformation = dorneniaInfo,
                Data = jobTime
            };

            Model<RpBilling>.Create(bill);
        }

        /// <summary>
        /// Creates one Print row per file from the spooled job settings: page counts are Page times
        /// Copies, and the sheet count halves pages for duplex. Each file then gets a COUNT_OFF
        /// status linked to its new row's id, so Create runs before SaveStatus.
        /// </summary>
        public static void Add(AdUser user, AdDevice device, RpPriceList priceList, List<FwFile> files)
        {
            foreach (FwFile file in files)
            {
                RpBilling new_billing = new RpBilling
                {
                    IdPriceList = priceList.Id,
                    IdDevice = device.Id,
                    IdUser = user.Id,
                    IdDeviceGroup = device.IdDeviceGroup,
                    Type = (int)BillingType.Print
                };

                PaperMedia.MediaSizeType mediaSizeType = PaperMedia.MediaSizeType.DefaultPapersize;
                // When MediaSize does not parse, TryParse sets mediaSizeType to the enum's zero
                // value, not to the DefaultPapersize assigned above.
                Enum.TryParse(file.MediaSize, out mediaSizeType);
                // Sizes at least as large as A3 go to the A3 counters; everything else goes to A4.
                if (PaperMedia.IsGreaterOrSame(mediaSizeType, PaperMedia.MediaSizeType.A3Paper))
                {
                    if (file.Color == JobColor.Color.ToString())
                        new_billing.A3C = file.Page * file.Copies;
                    else
                        new_billing.A3BW = file.Page * file.Copies;

                    if (file.Duplex == JobDuplex.Oneside.ToString())
                    {
                        new_billing.KA3 = file.Page * file.Copies;
                    }
                    else
                    {
                        // Any duplex value other than Oneside, Unknown included, counts sheets as
                        // pages halved and rounded up, per copy. Example: 5 pages and 2 copies
                        // give (5/2)*2 + (5%2)*2 = 4 + 2 = 6 sheets, against 10 page impressions
                        // above.
                        new_billing.KA3 = (file.Page / 2) * file.Copies;
                        new_billing.KA3 += (file.Page % 2) * file.Copies;
                    }
                }
                else
                {
                    if (file.Color == JobColor.Color.ToString())
                        new_billing.A4C = file.Page * file.Copies;
                    else
                        new_billing.A4BW = file.Page * file.Copies;

                    if (file.Duplex == JobDuplex.Oneside.ToString())
                    {
                        new_billing.KA4 = file.Page * file.Copies;
                    }
                    else
                    {
                        new_billing.KA4 = (file.Page / 2) * file.Copies;
                        new_billing.KA4 += (file.Page % 2) * file.Copies;
                    }
                }

                // The group ids from the initializer are set again here, together with the related
                // objects, only when the device or user has a group.
                if (device.DeviceGroup != null)
                {
                    new_billing.DeviceGroup = device.DeviceGroup;
                    new_billing.IdDeviceGroup = device.IdDeviceGroup;
                }
                if (user.UserGroup != null)
                {
                    new_billing.UserGroup = user.UserGroup;
                    new_billing.IdUserGroup = user.IdUserGroup;
                }
                new_billing.Project = file.Project;

                Model<RpBilling>.Create(new_billing);
                file.SaveStatus(StatusType.COUNT_OFF, new_billing.Id, string.Concat("zliczona offline ID:", new_billing.Id));
            }
        }

        public static RpBilling parseDORNENIA(Dictionary<string, string> acc)
        {
            RpBilling billingRow = new RpBilling();

            if (acc.ContainsKey("job-type"))
                billingRow.Type = (int)GetType(acc["job-type"]);
            // completion-time must be a 14-digit yyyyMMddHHmmss value. A malformed one throws out
            // of this method, because the parse is outside the try below.
            if (acc.ContainsKey("completion-time"))
                billingRow.Data = DateTime.ParseExact(acc["completion-time"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

            billingRow.FileName = (acc.ContainsKey("job-name")) ? acc["job-name"] : "";

            string accountingInformationAvp = string.Empty;
            // The project code comes from the first accounting-information-avp key whose value
            // starts with AdProject.DORNENIA_ACC_NAME, falling back to the (1) variant. With
            // neither, the empty string leaves Project unset.
            if (acc.ContainsKey("accounting-information-avp") && acc["accounting-information-avp"].StartsWith(AdProject.DORNENIA_ACC_NAME))
            {
                accountingInformationAvp = acc["accounting-information-avp"];
            }
            else if (acc.ContainsKey("accounting-information-avp(1)") && acc["accounting-information-avp(1)"].StartsWith(AdProject.DORNENIA_ACC_NAME))
            {
                accountingInformationAvp = acc["accounting-information-avp(1)"];
            }

            // Only a value with exactly one comma, of the form name,code, sets the project, using
            // the trimmed code after the comma for AdProject.Get. A value with no comma or several
            // commas is ignored.
            string[] projectNo = accountingInformationAvp.Split(new char[] { ',' });

            if (projectNo.Length == 2)
            {
                string project = projectNo[1].Trim();
                billingRow.Project = AdProject.Get(project);
            }

            // Counters from each block add up in the row. A malformed block throws, which ends the
            // walk and is logged as a warning, keeping the counters already added.
            try
            {
                bool loopMediaBackup = true;
                int m = 0;
                // Print and Copy records carry media blocks and other types image blocks. Blocks
                // are numbered from 1 and read until the first missing number, so a gap ends the
                // walk.
                string jmbName = (billingRow.Type == (int)BillingType.Print || billingRow.Type == (int)BillingType.Copy) ? "dornenia-media-block-" : "dornenia-image-block-";

                do
                {
                    m++;
                    if (acc.ContainsKey(jmbName + m))
                    {
                        dorneniaMediaBlock jmb = new dorneniaMediaBlock(acc[jmbName + m], (BillingType)billingRow.Type);
                        FullFillCounters(ref billingRow, jmb);
                    }
                    else
                    {
                        loopMediaBackup = false;
                    }
                } while (loopMediaBackup);
            }
            catch (Exception ex)
            {
                RpBilling.log.Warn(ex.Message);
            }

            return billingRow;
        }

        /// <summary>
        /// Walks page-1, page-2 and so on until the first missing index. Each present page-m also
        /// needs size-m, color-m and sheet-m; a missing one or a non-numeric value throws out of
        /// the method, since nothing here is caught.
        /// </summary>
        public static RpBilling parseSNMP(Dictionary<string, string> acc)
        {
            RpBilling billingRow = new RpBilling();

            if (acc.ContainsKey("type"))
                billingRow.Type = (int)SearchType(acc["type"]);

            bool loopMon = true;
            int m = 0;
            do
            {
                m++;
                if (acc.ContainsKey("page-" + m))
                {
                    if (acc["size-" + m] == "A3")
                    {
                        // Color code 7 counts as color pages and any other code as
                        // black-and-white; only size A3 goes to the A3 counters.
                        if (acc["color-" + m] == "7")
                            billingRow.A3C += Convert.ToInt32(acc["page-" + m]);
                        else
                            billingRow.A3BW += Convert.ToInt32(acc["page-" + m]);
                        billingRow.KA3 += Convert.ToInt32(acc["sheet-" + m]);
                    }
                    else
                    {
                        if (acc["color-" + m] == "7")
                            billingRow.A4C += Convert.ToInt32(acc["page-" + m]);
                        else
                            billingRow.A4BW += Convert.ToInt32(acc["page-" + m]);
                        billingRow.KA4 += Convert.ToInt32(acc["sheet-" + m]);
                    }
                }
                else
                {
                    loopMon = false;
                }
            } while (loopMon);

            return billingRow;
        }

        /// <summary>
        /// Large blocks feed the A3 counters and Normal ones the A4 counters; a block whose
        /// MediaSize is neither adds nothing.
        /// </summary>
        private static void FullFillCounters(ref RpBilling billing, dorneniaMediaBlock jmb)
        {
            if (jmb.MediaSize == BillingImageSize.Large)
            {
                billing.A3BW += jmb.NumBwImpression;
                billing.A3C += jmb.NumColorImpression;
                billing.KA3 += jmb.SheetsProduced;
            }
            else if (jmb.MediaSize == BillingImageSize.Normal)
            {
                billing.A4BW += jmb.NumBwImpression;
                billing.A4C += jmb.NumColorImpression;
                billing.KA4 += jmb.SheetsProduced;
            }
        }

        /// <summary>
        /// Returns four totals for one device, in the order A4 black-and-white, A4 color, A3
        /// black-and-white, A3 color, counting only the type values listed in the query. Rows must
        /// lie strictly between from and to, so rows exactly at either bound are excluded. coalesce
        /// turns an empty result into zeros.
        /// </summary>
        public static int[] SumBillings(DateTime from, DateTime to, AdDevice device)
        {
            ISession session = NHelper.GetSession();
            int[] args = new int[4];
            lock (session)
            {
                object[] row = session.CreateSQLQuery("select coalesce(sum(a4bw),0) as \"bw\", coalesce(sum(a4c),0) as \"color\", coalesce(sum(a3bw),0) as \"bwa3\", coalesce(sum(a3c),0) as \"colora3\" " +
                                                "from rp_billing where type in (1,2,99) and id_device = :deviceId and data > :from and data < :to;").
                                                    SetParameter("deviceId", device.Id).
                                                    SetParameter("from", from).
                                                    SetParameter("to", to).
                                                    SetCacheMode(NHibernate.CacheMode.Ignore).
                                                    List<object[]>().FirstOrDefault();
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = Convert.ToInt32(row[i]);
                }
            }
            return args;
        }
    }

    public class SumBilling
    {
        public int bw;
        private int color;
        private int colora3;
        private int bwa3;
    }

    /// <summary>
    /// Parses one comma-separated block of a DORNENIA accounting record into a size class, a sheet
    /// count and impression counts.
    /// </summary>
    class dorneniaMediaBlock
    {
        public string MediaTypeValue { get; private set; }
        public string MediaColor { get; private set; }
        public int SheetsProduced { get; private set; }
        public BillingImageSize MediaSize { get; private set; }
        public int NumBwImpression { get; private set; }
        public int NumColorImpression { get; private set; }

        /// <summary>
        /// Print and Copy use the seven-field layout and Scan the six-field one. For other types
        /// nothing is parsed and every property keeps its default.
        /// </summary>
        public dorneniaMediaBlock(string mediablock, BillingType type = BillingType.Print)
        {
            if (type == BillingType.Print || type == BillingType.Copy)
                getPrintMedia(mediablock);
            else if (type == BillingType.Scan)
                getScanMedia(mediablock);
        }

        /// <summary>
        /// Layout: media type, media color, size as WxH, sheets, a field that does not change the
        /// result, black-and-white impressions, color impressions. Example:
        /// plain,color,210x297,3,,4,2 yields Normal, 3 sheets, 4 black-and-white and 2 color
        /// impressions.
        /// </summary>
        private void getPrintMedia(string mediablock)
        {
            string[] fields = mediablock.Split(new char[] { ',' });

            if (fields.Length != 7)
                throw new Exception("Invalid media-block: " + mediablock);

            this.MediaTypeValue = fields[0];
            this.MediaColor = fields[1];
            this.MediaSize = recognizeLarge(fields[2]);
            this.SheetsProduced = Convert.ToInt32(fields[3]);
            if (string.IsNullOrEmpty(fields[4]))
            {
                this.NumBwImpression = Convert.ToInt32(fields[5]);
                this.NumColorImpression = Convert.ToInt32(fields[6]);
            }
            else
            {
                this.NumBwImpression = Convert.ToInt32(fields[5]);
                this.NumColorImpression = Convert.ToInt32(fields[6]);
            }
        }

        /// <summary>
        /// Six fields: size, sheets, two fields not read here, black-and-white impressions, color
        /// impressions.
        /// </summary>
        private void getScanMedia(string mediablock)
        {
            string[] fields = mediablock.Split(new char[] { ',' });

            if (fields.Length != 6)
                throw new Exception("Invalid media-block: " + mediablock);

            this.MediaSize = recognizeLarge(fields[0]);
            this.SheetsProduced = Convert.ToInt32(fields[1]);
            this.NumBwImpression = Convert.ToInt32(fields[4]);
            this.NumColorImpression = Convert.ToInt32(fields[5]);
        }

        /// <summary>
        /// Returns JobColor.Color when any color impressions are counted, else Grayscale when any
        /// black-and-white impressions are, else 0.
        /// </summary>
        public static int getColor(string mediablock)
        {
            int result = 0;
            string[] fields = mediablock.Split(new char[] { ',' });

            if (fields.Length != 7)
                throw new Exception("Invalid media-block: " + mediablock);

            if (Convert.ToInt32(fields[6]) > 0)
                result = (int)JobColor.Color;
            else if (Convert.ToInt32(fields[5]) > 0)
                result = (int)JobColor.Grayscale;

            return result;
        }

        public static int getSize(string mediablock)
        {
            string[] fields = mediablock.Split(new char[] { ',' });

            if (fields.Length != 7)
                throw new Exception("Invalid media-block: " + mediablock);

            return (int)recognizeLarge(fields[2]);
        }

        /// <summary>
        /// Splits WxH on x after lower-casing, so 210X297 also works; anything other than two
        /// integers throws. Normal means the size fits within 297 by 210 in either orientation:
        /// 210x297 and 297x210 are Normal, while 297x420 is Large.
        /// </summary>
        private static BillingImageSize recognizeLarge(string sizeString)
        {
            BillingImageSize result = BillingImageSize.Unrecognized;
            string[] numbers = sizeString.ToLower().Split(new char[] { 'x' });

            if (numbers.Length != 2)
                throw new Exception("Invalid media-block jobSize: " + sizeString);

            int x = Convert.ToInt32(numbers[0]);
            int y = Convert.ToInt32(numbers[1]);

            if ((x <= 297 && y <= 210) || (x <= 210 && y <= 297))
                result = BillingImageSize.Normal;
            else
                result = BillingImageSize.Large;

            return result;
        }
    }
}
