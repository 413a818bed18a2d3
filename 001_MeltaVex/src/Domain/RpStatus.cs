using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlTypes;

namespace MeltaVex.Domain
{
    /// <summary>
    /// One row of a print job's status history; Type holds a StatusType cast to short and
    /// Description carries the text placed into that type's template.
    /// </summary>
    public class RpStatus : Model<RpStatus>
    {

        #region status

        /// <summary>
        /// Polish message templates keyed by status; each has a single {0} slot, so string.Format
        /// with one argument fills it. A StatusType without an entry throws KeyNotFoundException on
        /// lookup.
        /// </summary>
        public static readonly Dictionary<StatusType, string> statusDescription = new Dictionary<StatusType, string>() {
                { StatusType.NEW, "Dodano nowy dokumentu do kolejki z {0}" },
                { StatusType.DELETE, "Praca została usunięta przez {0}" },
                { StatusType.PRINT, "Praca została wysłana na {0}" },
                { StatusType.COUNT_SUC, "Praca została zliczona poprawnie, {0}" },
                { StatusType.COUNT_ERR, "Praca została zliczona, ale zawiera błędy, {0}" },
                { StatusType.DIRECT, "Praca została wydrukowana bezpośrednio z {0}" },
                { StatusType.HISTORY, "Praca została przeniesiona do historii {0}"},
                { StatusType.CHANGE_OPT, "Wysłano ze zmienionymi opcjami{0}"},
                { StatusType.REJECTED, "Praza została odrzucona z powodu {0}"},
                { StatusType.NOT_SUPPORTED, "Praca nie może być wydrukowana na urządzeniu {0}"}
            };

        #endregion


        public RpStatus()
        {
            CreateDate = DateTime.Now;
        }
        /// <summary>
        /// Description is never null after this constructor, so readers can format it without a
        /// null check.
        /// </summary>
        public RpStatus(FwFile file, StatusType type, int linkedId, string description = null)
        {
            CreateDate = DateTime.Now;

            FwFile = file;
            Type = (short)type;
            Description = description ?? string.Empty;
            LinkedId = linkedId;
        }

        /// <summary>
        /// Praca, której dotyczy zmiana statusu
        /// </summary>
        [Required]
        public virtual FwFile FwFile { get; set; }

        /// <summary>
        /// Data powstania tabeli informującej o zmianie
        /// </summary>
        [Required]
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// Wartość informująca o statusie
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Status Reprodukcji
        /// </summary>
        [Required]
        public virtual short Type { get; set; }

        /// <summary>
        /// Source ID depending on type of status - it could be a deviceId or adId which cause a status change
        /// </summary>
        public virtual int LinkedId { get; set; }
    }
}
