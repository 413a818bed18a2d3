/*
 * Holds one process-wide NHibernate session factory for a PostgreSQL database. The factory is
 * built once, either by an explicit Init call or on first access to Instance. The constructor
 * builds the configuration through GetConfig, which takes the connection string from
 * NHibernateConnetion and mappings from two assemblies, and retries building the factory with a
 * pause between attempts. GetSession opens sessions from that factory. CheckVersion compares the
 * db_version config row against the DbVersion constant.
 */
using MeltaVex.Config;
using MeltaVex.Domain;
using MeltaVex.Maps;
using log4net;
using NHibernate;
using NHibernate.Cfg;
using System;
using System.Linq;
using System.Threading;

namespace MeltaVex
{
    public class NHelper
    {
        /// <summary>
        /// When true, GetSession hands back one stored session for as long as it stays open. Set it
        /// through Init(bool, ...) or before any session is requested.
        /// </summary>
        public static bool OneSession = false;
        public const string ConnectionKey = "database";
        public const string ConnectionSection = "docuprofessional";
        public const bool ConvertInfinityDateTime = true;
        public static bool TestDatabase = true;
        /// <summary>
        /// CheckVersion requires an exact match with this value. Version(1, 28) leaves the build
        /// number unset (-1), so a stored "1.28.0" compares unequal to it.
        /// </summary>
        private static readonly Version DbVersion = new Version(1, 28);

        /// <summary>
        /// Each Init call replaces this single instance with a newly built one.
        /// </summary>
        private static NHelper notLazy;
        private static ILog log = LogManager.GetLogger(typeof(NHelper));

        /// <summary>
        /// Used only in OneSession mode, where it holds the shared session that GetSession reuses.
        /// </summary>
        private ISession session;
        /// <summary>
        /// Filled on the first GetConfig call, so later configurations of this instance skip
        /// reading the ini file again.
        /// </summary>
        private string connection;
        private Configuration NConfig;
        private ISessionFactory sessionFactory;

        internal static Version GetVersion
        {
            get
            {
                return DbVersion;
            }
        }

        /// <summary>
        /// The instance
        /// </summary>
        public static NHelper Instance
        {
            get
            {
                // The first access builds the instance with the default 10 attempts and
                // second-level cache on; the lock lets only one of two threads arriving together
                // build a factory.
                if (notLazy == null)
                {
                    lock (log)
                        if (notLazy == null)
                            Init();
                }
                return notLazy;
            }
        }

        /// <summary>
        /// initializes the new instance of the <see cref="NHelper"/> class from being created
        /// </summary>
        private NHelper(int maxReconnect, bool useCacheLvl2)
        {
            NConfig = GetConfig(useCacheLvl2);
            int retry = 0;
            int maxAttempts = maxReconnect;
            // The retry counter counts failures, and the last one is rethrown. With maxReconnect
            // 10, the tenth failure throws after nine 5-second pauses. With 0 or 1, the first
            // failure throws.
            while (sessionFactory == null)
            {
                try
                {
                    sessionFactory = NConfig.BuildSessionFactory();
                }
                catch (Exception e)
                {
                    retry++;
                    log.Error(string.Format("{2} Attempt {0} of {1}", retry, maxAttempts, e.Message));
                    if (retry >= maxAttempts)
                    {
                        throw;
                    }
                }
                // The pause runs only after a failed attempt, so a success leaves the loop at
                // once.
                if (sessionFactory == null)
                {
                    Thread.Sleep(5 * 1000);
                }
            }
        }

        /// <summary>
        /// Initializes the specified maximum reconnect.
        /// </summary>
        /// <param name="maxReconnect">The maximum reconnect.</param>
        /// <param name="useCacheLvl2">if set to <c>true</c> [use cache level 2].</param>
        public static void Init(int maxReconnect = 10, bool useCacheLvl2 = true)
        {
            notLazy = new NHelper(maxReconnect, useCacheLvl2);
        }

        /// <summary>
        /// OneSession is set before the factory is built, so the mode is in place for the first
        /// GetSession.
        /// </summary>
        public static void Init(bool oneSession, int maxReconnect = 10, bool useCacheLvl2 = true)
        {
            OneSession = oneSession;
            notLazy = new NHelper(maxReconnect, useCacheLvl2);
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="useCacheLvl2">if set to <c>true</c> [use cache level 2].</param>
        /// <returns></returns>
        internal Configuration GetConfig(bool useCacheLvl2)
        {
            var NHConfig = new Configuration();
            NHConfig.DataBaseIntegration(c =>
            {
                // The string is read lazily inside the integration callback and stored in the
                // field for reuse.
                if (string.IsNullOrEmpty(connection))
                {
                    connection = NHibernateConnetion.Get(ConnectionSection, ConnectionKey);
                }
                c.ConnectionString = connection;
                c.Driver<NHibernate.Driver.NpgsqlDriver>();
                c.Dialect<NHibernate.Dialect.PostgreSQLDialect>();
                c.LogSqlInConsole = false;
                c.LogFormattedSql = false;
                c.AutoCommentSql = false;
                c.LogFormattedSql = false;
            });
            // Two mapping sources are combined. AddAssembly loads the embedded mapping resources
            // of the domain assembly, and GetMappings adds the by-code mappings under the name
            // "AutoModel".
            NHConfig.AddAssembly(typeof(AuPrinterSession).Assembly);
            var mapping = GetMappings();
            NHConfig.AddDeserializedMapping(mapping, "AutoModel");
            return NHConfig;
        }

        /// <summary>
        /// Gets the mappings.
        /// </summary>
        /// <returns></returns>
        private static NHibernate.Cfg.MappingSchema.HbmMapping GetMappings()
        {
            var mapper = new NHibernate.Mapping.ByCode.ModelMapper();
            // Every type of the assembly that holds AdAdministratorMap is offered to the mapper,
            // which compiles the class-mapping types among them.
            mapper.AddMappings(typeof(AdAdministratorMap).Assembly.GetTypes());

            return mapper.CompileMappingForAllExplicitlyAddedEntities();
        }

        /// <summary>
        /// Checks the version of the databse and DAL.
        /// </summary>
        /// <param name="throwExc">if set to <c>true</c> [throw exception].</param>
        /// <returns></returns>
        public static bool CheckVersion(bool throwExc = false)
        {
            bool output = false;
            try
            {
                // Any exception from the lookup, from parsing Value as a Version, or from the
                // mismatch below lands in the catch. There it is logged and rethrown only when
                // throwExc is set; otherwise the method returns false.
                var value = Model<AdConfig>.FindUnique(x => x.Name == "db_version");
                output = (DbVersion.CompareTo(new Version(value.Value)) == 0);
                if (!output)
                {
                    throw new Exception(string.Format("DB Version mismatch! DAl version: {0} Database version: {1}",
                       DbVersion, value.Value));
                }
            }
            catch (Exception ex)
            {
                //Запись в журнал о программной ошибке
                log.Error(ex);
                if (throwExc)
                {
                    throw;
                }
            }
            return output;
        }

        /// <summary>
        /// Gets the open database session.
        /// </summary>
        /// <returns></returns>
        public static ISession GetSession()
        {
            // Every branch goes through Instance, so the first call here may build the factory.
            if (OneSession)
            {
                if (Instance.session != null && Instance.session.IsOpen)
                {
                    return Instance.session;
                }
                // A missing or closed shared session is replaced by a new one and stored. In the
                // other branch each call opens a fresh session, which the caller owns.
                return Instance.session = Instance.sessionFactory.OpenSession();
            }
            else
            {
                return Instance.sessionFactory.OpenSession();
            }
        }

        public static void CloseConnection()
        {
            // Closes and disposes the factory but leaves the instance in place.
            if (Instance != null && Instance.sessionFactory != null)
            {
                Instance.sessionFactory.Close();
                Instance.sessionFactory.Dispose();
            }
        }
    }
}
