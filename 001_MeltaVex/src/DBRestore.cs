/*
 * Rebuilds and migrates the application's PostgreSQL database from SQL scripts embedded in the
 * assembly, with connection settings read through NHibernateConnetion. Restore works from the
 * postgres maintenance database: it drops and recreates the target through CreateDb, runs the base
 * script, then calls UpdateDb to apply versioned update scripts and refresh configuration through
 * ConfigList. updateModule runs one named module script the same way. dropSchema and
 * ClearDuplicates edit the configured database directly. Each method opens its own connection
 * through GetConnection, and most report failure by logging and returning false.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;
using log4net;

namespace MeltaVex
{
    public class DBRestore
    {
        private static ILog log = LogManager.GetLogger(typeof(DBRestore));
        /// <summary>
        /// Server, port, login and password always come from the docuprofessional settings, and
        /// only the database name can be overridden; null falls back to the configured name. The
        /// returned connection is open and belongs to the caller, who must close or dispose it.
        /// </summary>
        public static NpgsqlConnection GetConnection(string dbName = null)
        {
            if(dbName == null)
            {
                dbName = NHibernateConnetion.GetConnectionParams("docuprofessional", "database")["database"];
            }
            var conParams = NHibernateConnetion.GetConnectionParams("docuprofessional", "database");

            var connection = new NpgsqlConnection(string.Format("server={0};Port={1};Database={2};User Id={3};Password={4};", conParams["server"], conParams["port"], dbName, conParams["login"], conParams["password"]));
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Close();
                connection.Open();
            }
            return connection;
        }

        public static bool Restore()
        {
            String dbName = NHibernateConnetion.GetConnectionParams("docuprofessional", "database")["database"];
            // A database cannot be dropped while connected to it, so the work starts on the
            // postgres maintenance database.
            NpgsqlConnection connection = GetConnection("postgres");
            try
            {
                var checkDbExistsCmd = new NpgsqlCommand("select count(*) from pg_catalog.pg_database where datname = :dbname;", connection);
                checkDbExistsCmd.Parameters.Add(new NpgsqlParameter("dbname", NpgsqlDbType.Text) { Value = dbName });
                // A count above zero means the configured database exists, so it is dropped first.
                int existsI = Convert.ToInt32(checkDbExistsCmd.ExecuteScalar());
                if (existsI > 0)
                {
                    var dropCmd = new NpgsqlCommand("DROP DATABASE " + dbName + ";", connection);
                    dropCmd.ExecuteNonQuery();
                }
                // CreateDb opens its own connection, repeats the drop while ignoring its failure,
                // then creates the empty database.
                CreateDb(dbName);
                var assembly = Assembly.GetExecutingAssembly();
                // The base schema is one embedded script, sent whole as a single command after the
                // connection switches to the new database.
                var sql = new StreamReader(assembly.GetManifestResourceStream("MeltaVex.Resources.xp.sql")).ReadToEnd();
                connection.ChangeDatabase(dbName);
                var cmd = new NpgsqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
                connection.Close();
                // UpdateDb opens a fresh connection to the configured database. If it fails, the
                // new database keeps only the base script and false is returned.
                if (!UpdateDb())
                    return false;
                MeltaVex.Config.ConfigList.CheckAndUpdate();
                return true;
            }
            catch (Exception e)
            {
                // Any failure is logged and returned as false, including a missing resource or an
                // SQL error; a database dropped before the failure stays dropped.
                if (connection != null)
                {
                    connection.Close();
                }
                log.Error(e);
                return false;
            }

        }
        /// <summary>
        /// A failing CREATE throws to the caller, while errors from the preceding DROP, such as the
        /// database not existing, are swallowed so the create still runs.
        /// </summary>
        public static void CreateDb(string dbName)
        {
            using NpgsqlConnection connection = GetConnection("postgres");
            try
            {
                var dropCmd = new NpgsqlCommand("DROP DATABASE " + dbName + ";", connection);
                dropCmd.ExecuteNonQuery();
            } 
            catch(Exception)
            {

            }
            // template0 lets the UTF8 encoding be chosen regardless of template1's encoding.
            var cmd = new NpgsqlCommand("CREATE DATABASE " + dbName + "  WITH OWNER = postgres TEMPLATE = template0 ENCODING = 'UTF8' TABLESPACE = pg_default CONNECTION LIMIT = -1;", connection);
            cmd.ExecuteNonQuery();
            connection.Close();
        }
        /// <summary>
        /// Runs every embedded update_&lt;version&gt;.sql whose version is at or above the
        /// db_version in ad_config, all in one transaction, then refreshes configuration outside
        /// it.
        /// </summary>
        public static bool UpdateDb()
        {
            using NpgsqlConnection connection = GetConnection();
            var transaction = connection.BeginTransaction();
            try
            {
                NpgsqlCommand checkVersionCmd = new NpgsqlCommand("select value from ad_config where name = 'db_version';", connection);
                // If the row is missing, ExecuteScalar returns null and the ToString call throws,
                // which leads into the rollback path.
                Version dbVersion = new Version( checkVersionCmd.ExecuteScalar().ToString() );
                log.Info("Version DB: " + dbVersion.ToString());
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // The assembly version is only logged; it plays no part in choosing scripts.
                var version = assembly.GetName().Version;
                log.Info("Current version: " + version.Major + "." + version.Minor);
                // Scripts run in the order of their versions, so 1.9 comes before 1.10.
                var toUpdateList = assembly.GetManifestResourceNames().Where(x => x.Contains("update"))
                    .OrderBy(x => { Match v = Regex.Match(x, "update_([0-9\\.]+).sql$", RegexOptions.IgnoreCase); return v.Success ? new Version(v.Groups[1].Value) : new Version(); }).ToList();
                // The stricter pattern skips names that merely contain update, which sorted as
                // version 0.0 in the ordering. Because the comparison is >=, the script matching
                // the stored version runs again: with db_version 1.9 and scripts 1.8, 1.9 and
                // 1.10, only 1.9 and 1.10 run, in that order.
                foreach (var resource in toUpdateList)
                {
                    Match m = Regex.Match(resource, "MeltaVex.Resources.update_([0-9\\.]+).sql$", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        var verString = m.Groups[1].Value;
                        Version scriptVersion = new Version(verString);
                        if (scriptVersion.CompareTo(dbVersion) >= 0)
                        {
                            log.Info("Update to " + verString);
                            var update = new StreamReader(assembly.GetManifestResourceStream(resource)).ReadToEnd();
                            new NpgsqlCommand(update, connection).ExecuteNonQuery();
                        }
                    }
                }
                // A single commit means one failing script also rolls back every earlier script in
                // this run.
                transaction.Commit();
            }
            catch (Exception e)
            {
                transaction.Rollback();
                if (connection != null)
                {
                    connection.Close();
                }
                log.Error(e);
                log.Info("Update fault! RollBack all changes!");
                return false;
            }
            // The configuration step runs after the commit, so a failure here returns false but
            // keeps the schema changes.
            try
            {
                log.Info("Update config");
                MeltaVex.Config.ConfigList.CheckAndUpdate();
                log.Info("Clean");
            } catch(Exception e)
            {
                log.Error(e);
                log.Info("UpdateConfig fault!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the embedded script named after the module, if there is one, in a transaction, then
        /// refreshes that module's configuration whether or not a script existed.
        /// </summary>
        public static bool updateModule(string module)
        {
            using NpgsqlConnection connection = GetConnection();
            var transaction = connection.BeginTransaction();
            try
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                log.Info("Aktualizacja modułu " + module);
                var resources = assembly.GetManifestResourceNames();
                var res = "MeltaVex.Resources." + module + ".sql";
                if (resources.Contains(res))
                {
                    log.Info("Uruchomienie skryptu");
                    var update = new StreamReader(assembly.GetManifestResourceStream(res)).ReadToEnd();
                    new NpgsqlCommand(update, connection).ExecuteNonQuery();
                    transaction.Commit();
                }
                log.Info("Aktualizacja ustawień");
                MeltaVex.Config.ConfigList.CheckAndUpdate(module);
            }
            catch (Exception e)
            {
                // The configuration step can fail after the commit, so rollback is tried only
                // while the transaction is still open.
                if (!transaction.IsCompleted)
                    transaction.Rollback();
                if (connection != null)
                {
                    connection.Close();
                }
                log.Error(e);
                log.Info("Update fault! RollBack all changes!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Empties the configured database by dropping the public schema with everything in it,
        /// recreating it and granting it to postgres; the connection is closed on every path.
        /// </summary>
        public static bool dropSchema()
        {
            NpgsqlConnection connection = GetConnection();
            try
            {
                new NpgsqlCommand("DROP SCHEMA public CASCADE;", connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE SCHEMA public;", connection).ExecuteNonQuery();
                new NpgsqlCommand("GRANT ALL ON SCHEMA public TO postgres;", connection).ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                log.Error(e);
                return false;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        /// <summary>
        /// comparator is a condition over the aliases a and b, such as a.name = b.name. For each
        /// matching pair the row with the larger id is deleted, so each group keeps its smallest
        /// id: with ids 3, 5 and 9 sharing a name, 5 and 9 are removed.
        /// </summary>
        public static void ClearDuplicates(string tableName, string comparator)
        {
            using (var connection = GetConnection())
            {
                int count = new NpgsqlCommand($"DELETE FROM {tableName} a USING {tableName} b WHERE a.id > b.id and {comparator} ", connection).ExecuteNonQuery();
                log.Info($"Cleared {count} duplicates from {tableName}");
            }
        }
    }
}
