/*
 * Persisted error record keyed by Type and Link, with a status, details, and creation and update
 * times. One-time errors are inserted as they come. A persistent error is kept as a single active
 * record per Type and Link and refreshed on repeat, and Deactivate marks such records inactive.
 */
using log4net;
using System;
using System.Linq;

namespace MeltaVex.Domain
{
    public class AdError : Model<AdError>
    {
        public AdError()
        {
            this.Date = DateTime.Now;
            this.UpdateDate = DateTime.Now;
        }

        public virtual short Type { get; set; }

        public virtual short Subtype { get; set; }

        public virtual int Link { get; set; }

        public virtual short Status { get; set; }

        public virtual string Details { get; set; }

        public virtual DateTime Date { get; set; }

        public virtual DateTime UpdateDate { get; set; }

        public static void CreateOneTimeError(short Type, int Link, string Details)
        {
            // Inserts a new record on every call without looking for existing ones.
            AdError.Create(new AdError()
            {
                Type = Type,
                Link = Link,
                Status = (short)ERROR_STATUS.ONE_TIME,
                Details = Details
            });
        }

        public static void CreatePersistentError(short Type, int Link, string Details)
        {
            log.DebugFormat("Create persistent error for type {0} and link {1}, {2}", Type, Link, Details);
            var list = AdError.TryFindMany(x => x.Type == Type && x.Link == Link && x.Status == (short)ERROR_STATUS.ACTIVE).ToList();

            // With no active record for this Type and Link, a new active one is created.
            if (list.Count == 0)
            {
                AdError.Create(new AdError()
                {
                    Type = Type,
                    Link = Link,
                    Status = (short)ERROR_STATUS.ACTIVE,
                    Details = Details
                });
            }
            else
            {
                // Sorting by Date keeps the newest active record. Example: active records dated t1
                // < t2 < t3 leave t1 and t2 inactive and give t3 new Details and a new UpdateDate.
                list = list.OrderBy(x => x.Date).ToList();

                for (int i = 0; i < list.Count - 1; i++)
                {
                    list[i].Deactivate();
                }

                list[list.Count - 1].UpdateDate = DateTime.Now;
                list[list.Count - 1].Details = Details;
                list[list.Count - 1].Save();
            }
        }

        public static void CreatePersistentError(short Type, int Link)
        {
            CreatePersistentError(Type, Link, null);
        }

        /// <summary>
        /// Saves at once, so each deactivation is a separate write.
        /// </summary>
        private void Deactivate()
        {
            this.Status = (short)ERROR_STATUS.INACTIVE;
            this.UpdateDate = DateTime.Now;
            this.Save();
        }

        /// <summary>
        /// Deactivates every active record for the Type and Link; with none, it does nothing.
        /// </summary>
        public static void Deactivate(short Type, int Link)
        {
            var list = AdError.TryFindMany(x => x.Type == Type && x.Link == Link && x.Status == (short)ERROR_STATUS.ACTIVE).ToList();

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Deactivate();
                }
            }
        }
    }
}
