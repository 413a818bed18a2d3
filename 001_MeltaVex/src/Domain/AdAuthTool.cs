/*
 * Holds a typed value (Type as a short) that can be bound to a user. Get finds a tool by value and
 * AuthToolType. Unbind detaches each tool of one type from a user. getDefaultADType returns the
 * first tool of type 4, creating it if none exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeltaVex.Domain
{
    public class AdAuthTool : Model<AdAuthTool>
    {
        public AdAuthTool()
        {
            this.Type = 0;
            this.CreateDate = DateTime.Now;
        }

        public virtual int? IdUser { get; set; }

        [Required]
        public virtual DateTime CreateDate { get; set; }

        [Required]
        public virtual string Value { get; set; }

        [Required]
        public virtual short Type { get; set; }

        public virtual AdUser User { get; set; }

        /// <summary>
        /// Matches on both value and type, so the same code may exist under different tool types.
        /// </summary>
        public static AdAuthTool Get(string code, AuthToolType type)
        {
            return AdAuthTool.FindUnique(x => x.Value == code && x.Type == (short)type);
        }

        public static void Unbind(int userId, AuthToolType type)
        {
            // Each matching tool is cleared and saved one at a time. An exception is logged as a
            // warning and ends the loop, so tools handled before the failure stay unbound.
            try
            {
                IList<AdAuthTool> list = AdAuthTool.FindMany(x => x.Type == (short)type && x.IdUser == userId);

                foreach (AdAuthTool item in list)
                {
                    // Both the id and the User reference are cleared so the two stay consistent on
                    // save.
                    item.IdUser = null;
                    item.User = null;
                    item.Save();
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
            }
        }

        public override string ToString()
        {
            // An unbound tool prints an empty user number.
            return string.Format("{0} User #{1} Type {2}", base.ToString(), this.IdUser.HasValue ? this.IdUser.Value.ToString() : string.Empty, (AuthToolType)this.Type);
        }

        public static AdAuthTool getDefaultADType()
        {
            // 4 - ad_account
            AdAuthTool adAuth = AdAuthTool.TryFindFirst(x => x.Type == 4);

            if(adAuth == null)
            {
                // Only Type is set; CreateDate comes from the constructor.
                adAuth = new AdAuthTool() { Type = 4 };
                AdAuthTool.Create(adAuth);
            }

            return adAuth;
        }
    }
}
