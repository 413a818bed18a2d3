/*
 * Links a user group to a share template by their Ids, with lists on both sides that the
 * constructor starts empty.
 */
using System.Collections.Generic;

namespace MeltaVex.Domain
{
    public class AdShareTemplateUserGroup : Model<AdShareTemplateUserGroup>
    {
        public AdShareTemplateUserGroup()
        {
            this.AdShareTemplate = new List<AdShareTemplate>();
            this.AdUserGroup = new List<AdUserGroup>();
        }

        /// <summary>
        /// Both Ids are required, so each link names one group and one template.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        public virtual int IdUserGroup { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public virtual int IdShareTemplate { get; set; }

        public virtual IList<AdShareTemplate> AdShareTemplate { get; set; }
        public virtual IList<AdUserGroup> AdUserGroup { get; set; }
    }
}
