/*
 * Generic active-record base class for NHibernate entities. Each subclass T gets instance methods
 * to save, revert and delete itself, and static methods to create, save or delete batches, load by
 * id, query by lambda or by example, count rows, truncate its table and copy properties by
 * reflection. Sessions come from NHelper.GetSession, and a model keeps the session it was created
 * or found with so that later calls reuse it. Database calls run under a lock on the session
 * object, and writes run inside a transaction that is committed, or rolled back on error. Each
 * query has a Find form that throws when nothing matches and a Try form that returns null or an
 * empty list instead.
 */
using log4net;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MeltaVex
{
    /// <summary>
    /// The constraint T : Model-derived IModel lets the static helpers both return T and cast
    /// results back to Model&lt;T&gt; to attach their session.
    /// </summary>
    public abstract class Model<T> : IDisposable, IModel where T : class, IModel
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so Model&lt;A&gt; and
        /// Model&lt;B&gt; each have their own logger and their own LogEnabled flag.
        /// </summary>
        protected static ILog log = LogManager.GetLogger(typeof(T));
        /// <summary>
        /// Gates the Debug and Warn messages only; errors in the write methods are logged
        /// regardless.
        /// </summary>
        public static bool LogEnabled = false;

        /// <summary>
        /// Virtual so that NHibernate can override it in lazy-loading proxies.
        /// </summary>
        public virtual int Id { get; set; }

        private ISession _s;
        /// <summary>
        /// Lazily provides the model's session: when the field is null or the session has been
        /// closed, a new one is fetched and stored through the setter, so the next call reuses it.
        /// </summary>
        protected virtual ISession session
        {
            get
            {
                if (_s == null || !_s.IsOpen)
                {
                    return session = NHelper.GetSession();
                }
                else 
                    return _s;
            }
            set 
            {
                _s = value;
            }
        }

        #region Saving
        /// <summary>
        /// Saves the current object into the database - inserts if new - updates if existing
        /// </summary>
        public virtual void Save()
        {
            // The lock on the session object serializes use of that session, since the same
            // session can be shared by several models.
            lock (session)
            {
                try
                {
                    session.BeginTransaction();
                    // Merge copies this object's state onto the session's persistent instance and
                    // returns that instance. This object itself stays detached, but takes its Id.
                    Id = session.Merge(this).Id;
                    session.Transaction.Commit();
                    if (LogEnabled)
                        log.Debug(string.Format("Saved {0} {1}", typeof(T).Name, this.ToString()));
                }
                catch (Exception ex)
                {
                    // Failures are logged, rolled back and rethrown.
                    log.Error(ex);
                    if (session.Transaction != null && session.Transaction.IsActive)
                    {
                        session.Transaction.Rollback();
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Saves all models in one transaction on the first model's session. An empty or null
        /// sequence does nothing.
        /// </summary>
        public static void Save(IEnumerable<Model<T>> models)
        {
            ISession session_thread = null;
            
            // Count() and First() each enumerate the sequence, so a lazily produced sequence is
            // walked more than once.
            if (models != null && models.Count() > 0)
            {
                // The session getter already opens a new session when its field is null or closed,
                // so the fallback after ?? only applies if that still yields null.
                session_thread = models.First().session ?? NHelper.GetSession();
                lock (session_thread)
                {
                    try
                    {
                        session_thread.BeginTransaction();
                        foreach (Model<T> m in models)
                        {
                            m.Id = session_thread.Merge(m).Id;
                        }
                        session_thread.Transaction.Commit();
                        if (LogEnabled)
                            log.Debug(string.Format("Saved {0} {1}s", models.Count(), typeof(T).Name));
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Unable to save collection of {0}\n{1}", typeof(T).Name, ex));

                        // One failing item rolls back the entire batch, and nothing from it is
                        // kept. The error is logged and rethrown.
                        session_thread.Transaction.Rollback();
                        throw;
                    }
                } 
            }
        }

        /// <summary>
        /// Discards the changes to this object and reloads it from the database.
        /// NHibernate pretty much makes this obsolete - but I'm throwning it in anyways
        /// </summary>
        [Obsolete()]
        public virtual void Revert()
        {
            // Refresh overwrites this object's fields with the current database row, discarding
            // unsaved changes.
            lock (session)
            {
                session.Refresh(this);
            }
        }
        #endregion

        #region Creating
        /// <summary>
        /// Unlike Save, SaveOrUpdate attaches the given object itself to a fresh session, so the
        /// object becomes persistent and receives its generated Id in place. The session is stored
        /// on the model so later Save or Delete calls reuse it.
        /// </summary>
        public static T Create(T model)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                try
                {
                    session.BeginTransaction();
                    (model as Model<T>).session = session;
                    session.SaveOrUpdate(model);
                    session.Transaction.Commit();
                    if (LogEnabled)
                        log.Debug(string.Format("Created new {0} {1}", typeof(T).Name, model.ToString()));
                    return model;
                }
                catch (Exception ex)
                {
                    session.Transaction.Rollback();
                    // Rethrowing with throw ex replaces the stack trace with one starting here. No
                    // log entry is written on this path.
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Batch version of Create: every model is attached to the first model's session and saved
        /// in one transaction, so one failure rolls back all of them.
        /// </summary>
        public static void Create(IEnumerable<Model<T>> models)
        {
            ISession session_thread = null;

            if (models != null && models.Count() > 0)
            {
                session_thread = models.First().session ?? NHelper.GetSession();
                lock (session_thread)
                {
                    try
                    {
                        session_thread.BeginTransaction();
                        foreach (Model<T> m in models)
                        {
                            m.session = session_thread;
                            session_thread.SaveOrUpdate(m);
                        }
                        session_thread.Transaction.Commit();
                        if (LogEnabled)
                            log.Debug(string.Format("Created {0} {1}s", models.Count(), typeof(T).Name));
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Unable to create collection of {0}\n{1}", typeof(T).Name, ex));

                        session_thread.Transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        #endregion

        #region Deleting
        /// <summary>
        /// Convenience wrapper so callers can write Model&lt;T&gt;.Delete(x); it returns the
        /// instance method's result.
        /// </summary>
        public static bool Delete(T model)
        {
            return model.Delete();
        }

        /// <summary>
        /// Returns false instead of throwing when the delete fails, unlike the batch Delete, which
        /// rethrows.
        /// </summary>
        public virtual bool Delete()
        {
            lock (session)
            {
                try
                {
                    session.BeginTransaction();
                    session.Delete(this);
                    session.Transaction.Commit();
                    if (LogEnabled)
                        log.Debug(string.Format("Deleted {0} {1}", typeof(T).Name, this.ToString()));
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Unable to delete {0} {1}\n{2}", typeof(T).Name, this.ToString(), ex));
                    session.Transaction.Rollback();
                    return false;
                }
            }
        }
        /// <summary>
        /// Deletes all models in one transaction; any failure rolls back the whole batch and the
        /// exception propagates.
        /// </summary>
        public static void Delete(IEnumerable<Model<T>> models)
        {
            ISession session_thread = null;

            if (models != null && models.Count() > 0)
            {
                session_thread = models.First().session ?? NHelper.GetSession();
                lock (session_thread)
                {
                    try
                    {
                        session_thread.BeginTransaction();
                        foreach (Model<T> m in models)
                        {
                            session_thread.Delete(m);
                        }
                        session_thread.Transaction.Commit();
                        if (LogEnabled)
                            log.Debug(string.Format("Deleted {0} {1}s", models.Count(), typeof(T).Name));
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Unable to delete collection of {0}\n{1}", typeof(T).Name, ex));

                        session_thread.Transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        #endregion
        #region Finding
        /// <summary>
        /// Load attaches a reference by id and may return an uninitialized proxy, so a missing row
        /// can surface only when a property is first read, outside this catch.
        /// </summary>
        public static T Load(int id)
        {
            try
            {
                ISession session = NHelper.GetSession();
                lock (session)
                {
                    T m = session.Load<T>(id);
                    (m as Model<T>).session = session;
                    return m;

                }
            }
            catch (Exception ex)
            {
                // This warning is written only when LogEnabled is set; the exception is rethrown
                // either way.
                if (LogEnabled)
                    log.Warn(string.Format("Unable to load {0} {1}\n{2}", typeof(T).Name, id, ex));
                throw ex;
            }
        }
        /// <summary>
        /// Restrictions.Where turns the lambda into a criterion, e.g. x =&gt; x.Id &gt; 10 becomes
        /// a SQL condition. All matching rows are fetched and the first is returned, with no limit
        /// set on the query.
        /// </summary>
        public static T FindFirst(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                ICriteria crit = session.CreateCriteria<T>().Add(Restrictions.Where<T>(expression));
                // Normal is the default, so the cache mode is only set explicitly for other
                // values.
                if (cacheMode != CacheMode.Normal)
                    Model<T>.SetCacheMode(crit, cacheMode);
                IList<T> res = crit.List<T>();
                if (res.Count > 0)
                {
                    T v = res.FirstOrDefault();
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} {1}", typeof(T).Name, v.ToString()));
                    (v as Model<T>).session = session;
                    return v;
                }
                else
                    throw new Exception(string.Format("Unable to find collection of {0} like {1}", typeof(T).Name, expression.ToString()));
            }
        }
        /// <summary>
        /// Returns default(T), which is null because T is a class, whenever FindFirst throws,
        /// whether nothing matched or the query itself failed.
        /// </summary>
        public static T TryFindFirst(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal)
        {
            try
            {
                return Model<T>.FindFirst(expression, cacheMode);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return default(T);
            }
        }
        /// <summary>
        /// Query by example: Example.Create builds equality conditions from the model's property
        /// values, and ExcludeZeroes drops properties whose value is zero. For example, a model
        /// with Name "abc" and Count 0 matches rows by Name alone.
        /// </summary>
        public static T FindFirst(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                Example ex = Example.Create(model).ExcludeZeroes();
                // Example methods return the example itself, so assigning the result here keeps
                // the same object.
                if (IgnoreCase)
                    ex = ex.IgnoreCase();
                ICriteria crit = session.CreateCriteria<T>().Add(ex);
                if (cacheMode != CacheMode.Normal)
                    crit = Model<T>.SetCacheMode(crit, cacheMode);
                IList<T> res = crit.List<T>();
                if (res.Count > 0)
                {
                    T v = res.FirstOrDefault();
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} {1}", typeof(T).Name, v.ToString()));
                    (v as Model<T>).session = session;
                    return v;
                }
                else
                    throw new Exception(string.Format("Unable to find collection of {0} like model {1}", typeof(T).Name, model.ToString()));
            }
        }
        public static T TryFindFirst(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            try
            {
                return Model<T>.FindFirst(model, IgnoreCase, cacheMode);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// A limit of 0 or less leaves the result size unbounded; limit 5 caps the query at five
        /// rows through SetMaxResults.
        /// </summary>
        public static IList<T> FindMany(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal, int limit = 0)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                ICriteria crit = session.CreateCriteria<T>().Add(Restrictions.Where<T>(expression));
                if (limit > 0)
                    crit.SetMaxResults(limit);

                if (cacheMode != CacheMode.Normal)
                    crit = Model<T>.SetCacheMode(crit, cacheMode);
                IList<T> res = crit.List<T>();
                // An empty result is treated as an error; use TryFindMany to get an empty list
                // instead.
                if (res.Count > 0)
                {
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} of {1}", res.Count, typeof(T).Name));
                    return res;
                }
                else
                    throw new Exception(string.Format("Unable to find collection of {0} like {1}", typeof(T).Name, expression.ToString()));
            }
        }
        /// <summary>
        /// Falls back to a new empty list, so callers can iterate the result without a null check.
        /// </summary>
        public static IList<T> TryFindMany(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal, int limit = 0)
        {
            try
            {
                return Model<T>.FindMany(expression, cacheMode, limit);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return new List<T>();
            }
        }
        /// <summary>
        /// Same query-by-example matching as FindFirst(model), but it returns every matching row,
        /// and the models in the list are not given a session.
        /// </summary>
        public static IList<T> FindMany(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                Example ex = Example.Create(model).ExcludeZeroes();
                if (IgnoreCase)
                    ex.IgnoreCase();
                ICriteria crit = session.CreateCriteria<T>().Add(ex);
                if (cacheMode != CacheMode.Normal)
                    crit = Model<T>.SetCacheMode(crit, cacheMode);
                IList<T> res = crit.List<T>();
                if (res.Count > 0)
                {
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} of {1}", res.Count, typeof(T).Name));
                    return res;
                }
                else
                    throw new Exception(string.Format("Unable to find collection of {0} like model {1}", typeof(T).Name, model.ToString()));
            }
        }
        public static IList<T> TryFindMany(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            try
            {
                return Model<T>.FindMany(model, IgnoreCase, cacheMode);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// The predicate Id &gt; 0 selects every row with a positive id; on an empty table this
        /// throws, while TryFindAll returns an empty list.
        /// </summary>
        public static IList<T> FindAll(CacheMode cacheMode = CacheMode.Normal)
        {
            return Model<T>.FindMany(x => x.Id > 0, cacheMode);
        }
        public static IList<T> TryFindAll(CacheMode cacheMode = CacheMode.Normal)
        {
            return Model<T>.TryFindMany(x => x.Id > 0, cacheMode);
        }

        /// <summary>
        /// UniqueResult returns null when no row matches, which is turned into an exception here.
        /// When more than one row matches, NHibernate itself throws.
        /// </summary>
        public static T FindUnique(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                ICriteria crit = session.CreateCriteria<T>().Add(Restrictions.Where<T>(expression));
                if (cacheMode != CacheMode.Normal)
                    crit = Model<T>.SetCacheMode(crit, cacheMode);
                var v = crit.UniqueResult<T>();
                if (v != null)
                {
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} {1}", typeof(T).Name, v.ToString()));
                    (v as Model<T>).session = session;
                    return v;
                }
                else
                    throw new Exception(string.Format("Unable to find model of {0} like {1}", typeof(T).Name, expression.ToString()));
            }
        }
        /// <summary>
        /// Hides both the no-match and the multiple-match failures behind a null result.
        /// </summary>
        public static T TryFindUnique(Expression<Func<T, bool>> expression, CacheMode cacheMode = CacheMode.Normal)
        {
            try
            {
                return Model<T>.FindUnique(expression, cacheMode);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return default(T);
            }
        }
        /// <summary>
        /// Query-by-example form of FindUnique, using the same zero-excluding Example as
        /// FindFirst(model).
        /// </summary>
        public static T FindUnique(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                Example ex = Example.Create(model).ExcludeZeroes();
                if (IgnoreCase)
                    ex.IgnoreCase();
                ICriteria crit = session.CreateCriteria<T>().Add(ex);
                if (cacheMode != CacheMode.Normal)
                    crit = Model<T>.SetCacheMode(crit, cacheMode);
                var v = crit.UniqueResult<T>();
                if (v != null)
                {
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} {1}", typeof(T).Name, v.ToString()));
                    (v as Model<T>).session = session;
                    return v;
                }
                else
                    throw new Exception(string.Format("Unable to find model of {0} like model {1}", typeof(T).Name, model.ToString()));
            }
        }
        public static T TryFindUnique(Model<T> model, bool IgnoreCase = false, CacheMode cacheMode = CacheMode.Normal)
        {
            try
            {
                return Model<T>.FindUnique(model, IgnoreCase, cacheMode);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Unlike TryFindMany, this returns null rather than an empty sequence when FindFuture
        /// throws.
        /// </summary>
        public static IEnumerable<T> TryFindFuture(Expression<Func<T, bool>> expression)
        {
            try
            {
                return Model<T>.FindFuture(expression);
            }
            catch (Exception ex)
            {
                if (LogEnabled)
                    log.Warn(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Future defers the query until the result is enumerated.
        /// </summary>
        public static IEnumerable<T> FindFuture(Expression<Func<T, bool>> expression)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                IEnumerable<T> futureModelsCommission = session.CreateCriteria<T>().Add(Restrictions.Where<T>(expression)).Future<T>();
                // Count() enumerates the future result, so the query runs here, inside the lock,
                // and an empty result throws. The logging call enumerates it again.
                if (futureModelsCommission.Count() > 0)
                {
                    if (LogEnabled)
                        log.Debug(string.Format("Found {0} of {1}", futureModelsCommission.Count(), typeof(T).Name));
                    return futureModelsCommission;
                }
                else
                    throw new Exception(string.Format("Unable to find collection of {0} like {1}", typeof(T).Name, expression.ToString()));
            }
        }
        /// <summary>
        /// Returns the number of rows matching the lambda. Reading Value on the FutureValue runs
        /// the count query immediately, inside the lock.
        /// </summary>
        public static int RowCount(Expression<Func<T, bool>> expression)
        {
            ISession session = NHelper.GetSession();
            lock (session)
            {
                return session.CreateCriteria<T>().Add(Restrictions.Where<T>(expression))
                        .SetProjection(Projections.RowCount()).FutureValue<int>().Value;
            }
        }

        /// <summary>
        /// Maps this library's CacheMode values onto NHibernate's cache modes for a criteria query;
        /// a value with no case returns the criteria unchanged.
        /// </summary>
        internal static ICriteria SetCacheMode(ICriteria crit, CacheMode mode)
        {
            switch (mode)
            {
                case CacheMode.Get:
                    return crit.SetCacheMode(NHibernate.CacheMode.Get);
                case CacheMode.Ignore:
                    return crit.SetCacheMode(NHibernate.CacheMode.Ignore);
                case CacheMode.Normal:
                    return crit.SetCacheMode(NHibernate.CacheMode.Normal);
                case CacheMode.Put:
                    return crit.SetCacheMode(NHibernate.CacheMode.Put);
                case CacheMode.Refresh:
                    return crit.SetCacheMode(NHibernate.CacheMode.Refresh);
                default:
                    return crit;
            }
        }
        /// <summary>
        /// Same mapping as the ICriteria overload, for HQL or SQL queries.
        /// </summary>
        internal static IQuery SetCacheMode(IQuery crit, CacheMode mode)
        {
            switch (mode)
            {
                case CacheMode.Get:
                    return crit.SetCacheMode(NHibernate.CacheMode.Get);
                case CacheMode.Ignore:
                    return crit.SetCacheMode(NHibernate.CacheMode.Ignore);
                case CacheMode.Normal:
                    return crit.SetCacheMode(NHibernate.CacheMode.Normal);
                case CacheMode.Put:
                    return crit.SetCacheMode(NHibernate.CacheMode.Put);
                case CacheMode.Refresh:
                    return crit.SetCacheMode(NHibernate.CacheMode.Refresh);
                default:
                    return crit;
            }
        }
        #endregion

        /// <summary>
        /// Used in the log messages: an unsaved model with Id 0 prints as an empty string, and one
        /// with Id 42 prints "#42".
        /// </summary>
        public override string ToString()
        {
            if (this.Id == 0)
                return string.Empty;
            else
                return string.Format("#{0}", this.Id);
        }

        #region IDisposable Members
        /// <summary>
        /// Makes Dispose idempotent, so a second call does nothing.
        /// </summary>
        private bool disposed = false;
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The session is disposed only when disposing is true and NHelper.OneSession is false, so
        /// a session shared program-wide stays open.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && _s != null && !NHelper.OneSession)
                    _s.Dispose();
            }
            this.disposed = true;
        }
        /// <summary>
        /// Disposes each model's own session in turn; unlike the batch save methods, there is no
        /// null check on the sequence.
        /// </summary>
        public static void Dispose(IEnumerable<Model<T>> models)
        {
            foreach (Model<T> m in models)
                m.Dispose();
        }
        #endregion

        /// <summary>
        /// Empties the whole table for T. The table name is read from NHibernate's class metadata,
        /// and only a single-table persister supplies it.
        /// </summary>
        public static void CleanTable()
        {
            string TableName = string.Empty;
            ISession session = NHelper.GetSession();
            var persister = session.SessionFactory.GetClassMetadata(typeof(T)) as NHibernate.Persister.Entity.SingleTableEntityPersister;
            if (persister != null)
                TableName = persister.TableName;
            lock (session)
            {
                session.BeginTransaction();
                // Clear detaches all entities from the session, so objects cached before the
                // truncate are not flushed back or returned afterwards.
                session.Clear();
                Model<T>.log.Info("Truncate table " + TableName);
                // TRUNCATE ... RESTART IDENTITY CASCADE is PostgreSQL syntax. It resets the
                // table's identity sequences, so new rows start again from their first id, and it
                // also truncates tables that reference this one through foreign keys.
                session.CreateSQLQuery("TRUNCATE " + TableName + " RESTART IDENTITY CASCADE;").ExecuteUpdate();
                session.Transaction.Commit();
            }
        }
	
        /// <summary>
        /// Copies public readable property values by name from source to destination, even when the
        /// two objects are of different types.
        /// </summary>
        public static void CopyProperties(Object source, Object destination)
        {
            if (source == null || destination == null)
                throw new Exception("Source or/and Destination Objects are null");

            // A property is copied only when the destination has a property with the same name, a
            // non-private instance setter, and a type that accepts the source type. For example,
            // string Name copies into an object-typed Name, but a long Count does not copy into an
            // int Count.
            Type typeDest = destination.GetType();
            var props =
                from srcProp in source.GetType().GetProperties()
                let targetProperty = typeDest.GetProperty(srcProp.Name)
                where srcProp.CanRead
                && targetProperty != null
                && (targetProperty.GetSetMethod(true) != null && !targetProperty.GetSetMethod(true).IsPrivate)
                && ((targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0)
                && targetProperty.PropertyType.IsAssignableFrom(srcProp.PropertyType)
                select new { sourceProperty = srcProp, targetProperty = targetProperty };

            //iterate the matching properties, set the target value with the source value
            foreach (var props2copy in props)
            {
                //Copy the value
                (props2copy.targetProperty).SetValue(destination, (props2copy.sourceProperty).GetValue(source, null), null);
            }
        }
    }

}
