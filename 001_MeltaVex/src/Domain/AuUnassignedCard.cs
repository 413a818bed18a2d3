/*
 * Records a card swipe with its time, card string and numeric status. IdDevice is nullable, so a
 * swipe can be stored without a device; Device is the related object.
 */
using System;
using MeltaVex;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;


namespace MeltaVex.Domain
{
    public class AuUnassignedCard : Model<AuUnassignedCard>
    {
        public AuUnassignedCard() { }

        public virtual DateTime SwipeDate { get; set; }
        public virtual int? IdDevice { get; set; }
        public virtual string Card { get; set; }
        public virtual int Status { get; set; }
        public virtual AdDevice Device { get; set; }
    }
}
