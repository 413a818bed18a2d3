/*
 * Records one card swipe: the card value, when it happened, a status, and optional links by id and
 * by reference to the authentication tool, device and user. A new record starts with status 0 and
 * the current local time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MeltaVex.Domain
{
    public class AdAuthHistory : Model<AdAuthHistory>
    {
        public AdAuthHistory()
        {
            this.Status = 0;
            this.SwipeDate = DateTime.Now;
        }

        public virtual int? IdAuthTool { get; set; }

        public virtual DateTime SwipeDate { get; set; }

        [Required]
        public virtual string Card { get; set; }

        public virtual int? IdDevice { get; set; }

        [Required]
        public virtual int Status { get; set; }

        public virtual AdAuthTool AuthTool { get; set; }

        public virtual AdDevice Device { get; set; }

        public virtual int? IdUser { get; set; }

        public virtual AdUser User { get; set; }

        public override string ToString()
        {
            // Status is stored as an int and cast to AuthHistoryType only for display; a value
            // with no matching member prints as its number.
            return string.Format("{0} Status {1}", base.ToString(), (AuthHistoryType)this.Status);
        }
    }
}
