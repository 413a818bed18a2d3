using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using MeltaVex;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The database named in connection.ini, restored once by the library's own DBRestore.Restore()
    /// (drop, create, xp.sql, UpdateDb, settings), with the errors DBRestore logs kept in RestoreErrors.
    /// Test classes that use it join with [Collection("Database")];
    /// a test there resets all settings (ConfigList.ResetToDefault), so set the ones a test needs in that test.
    /// </summary>
    public class DatabaseFixture
    {
        public bool Restored { get; }
        public string[] RestoreErrors { get; }

        public DatabaseFixture()
        {
            var repository = LogManager.GetRepository(typeof(DBRestore).Assembly);
            var errors = new MemoryAppender { Threshold = Level.Error };
            BasicConfigurator.Configure(repository, errors);
            Restored = DBRestore.Restore();
            RestoreErrors = errors.GetEvents().Where(e => e.LoggerName == typeof(DBRestore).FullName).Select(e => e.RenderedMessage).ToArray();
            repository.ResetConfiguration();
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
