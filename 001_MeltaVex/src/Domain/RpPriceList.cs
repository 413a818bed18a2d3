/*
 * Price list holding decimal rates for the counter categories that billing rows track, A4 and A3
 * in black-and-white and color, plus further rates named PA4, PA3, DA3BW, DA3C, scan and fax.
 * RpBilling rows refer to one through IdPriceList. CreateDate is set when the object is
 * constructed.
 */
using System;
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using log4net;

namespace MeltaVex.Domain
{
    public class RpPriceList : Model<RpPriceList>
    {
        public RpPriceList()
        {
            CreateDate = DateTime.Now;
        }

        public virtual decimal A4BW { get; set; }
        public virtual decimal A4C { get; set; }
        public virtual decimal A3BW { get; set; }
        public virtual decimal A3C { get; set; }
        public virtual decimal PA4 { get; set; }
        public virtual decimal PA3 { get; set; }
        public virtual decimal DA3BW { get; set; }
        public virtual decimal DA3C { get; set; }
        public virtual decimal scan { get; set; }
        public virtual decimal fax { get; set; }
        public virtual DateTime CreateDate { get; set; }
    }
}
