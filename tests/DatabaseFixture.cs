using MeltaVex;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The database named in connection.ini, restored once by the library's own DBRestore.Restore()
    /// (drop, create, xp.sql, UpdateDb, settings). Test classes that use it join with [Collection("Database")];
    /// a test there resets all settings (ConfigList.ResetToDefault), so set the ones a test needs in that test.
    /// </summary>
    public class DatabaseFixture
    {
        public bool Restored { get; } = DBRestore.Restore();
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
