/*
 * Projects are found or created by Value; Get turns null and generic placeholder ids into the
 * empty project. The static checks read obrefen_project_enable and obrefen_project_printonly from
 * AdConfig.
 */
using System;
using System.Linq;

namespace MeltaVex.Domain
{
    public class AdProject : Model<AdProject>
    {
        public static readonly string DORNENIA_ACC_NAME = "XRX_ACCTID";

        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
        public virtual short Active { get; set; }

        public static AdProject Get(string v)
        {
            v = v ?? string.Empty;

            // A value containing genericuserid or genericaccountid, in any letter case, counts as
            // no project; "GenericAccountId" becomes the empty string.
            if (v.ToLowerInvariant().Contains("genericuserid") || v.ToLowerInvariant().Contains("genericaccountid"))
            {
                v = string.Empty;
            }

            // An unknown value creates a project whose Name and Value are both that value.
            var ap = AdProject.TryFindFirst(x => x.Value == v);

            if (ap == null)
            {
                ap = new AdProject() { Name = v, Value = v };
                AdProject.Create(ap);
            }

            return ap;
        }

        /// <summary>
        /// With obrefen_project_enable set to 2, only active projects may print. Any other setting
        /// allows all projects.
        /// </summary>
        public virtual bool CanPrint()
        {
            if (AdConfig.Get("obrefen_project_enable").Equals("2"))
            {
                return this.Active == 1;
            }
            else
                return true;
        }

        public static bool IsProjectEnabled()
        {
            // Either "1" or "2" enables projects; only "2" also makes CanPrint require Active.
            return AdConfig.Get("obrefen_project_enable").Equals("2") || AdConfig.Get("obrefen_project_enable").Equals("1");
        }

        public static bool IsProjectForAuthEnabled()
        {
            // Also needs obrefen_project_printonly set to "0".
            return IsProjectEnabled() && AdConfig.Get("obrefen_project_printonly").Equals("0");
        }
    }
}
