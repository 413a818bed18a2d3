/*
 * Checks the database that DatabaseFixture restores: the restore and its update steps, NHibernate
 * entity round trips through Model<T>, how saves and deletes behave when a row fails or is shared,
 * AdConfig settings and their reset, the version check, and reading the connection string from
 * connection.ini. NewUser and NewDevice come from MeltaVexDomainFilesTests through the static
 * using. A test that changes shared settings or files writes them back in finally, because later
 * tests in the collection depend on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MeltaVex;
using MeltaVex.Config;
using MeltaVex.Domain;
using Xunit;
using static Backend.Tests.MeltaVexDomainFilesTests;

namespace Backend.Tests
{
    /// <summary>
    /// DatabaseFixture comes from the Database collection, so every test here sees the same
    /// restored database and the rows other tests left in it.
    /// </summary>
    [Collection("Database")]
    public class MeltaVexDatabaseTests
    {
        private readonly DatabaseFixture db;

        public MeltaVexDatabaseTests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void RestoreCreatesTheDatabaseThatUpdatesAndModulesBuildOn()
        {
            // The version check must pass before the update scripts and the xpressoffice module
            // are applied on top of the restore.
            Assert.True(db.Restored);
            Assert.Empty(db.RestoreErrors);
            Assert.True(NHelper.CheckVersion());
            Assert.True(DBRestore.UpdateDb());
            Assert.True(DBRestore.updateModule("xpressoffice"));
            // updateModule leaves the module's status setting at 1.2.
            Assert.Equal("1.2", AdConfig.Get("xo_status"));
        }

        [Fact]
        public void EntitiesAreCreatedFoundUpdatedAndDeleted()
        {
            var group = Model<AdUserGroup>.Create(new AdUserGroup { Name = "staff", Active = true });
            var user = Model<AdUser>.Create(new AdUser { Login = "jkowal", Firstname = "Jan", Lastname = "Kowalski", Active = true, IdUserGroup = group.Id });
            // The group's Id is set to 7 up front instead of being left for the database.
            var devices = Model<AdDeviceGroup>.Create(new AdDeviceGroup { Id = 7, Name = "floor 1", Active = 1 });
            var device = Model<AdDevice>.Create(new AdDevice { IdDeviceGroup = devices.Id, Login = "admin", Password = "pw",
                IpAddress = "127.0.0.9", Active = 1, IdTemplate = Model<AdTemplate>.Create(new AdTemplate()).Id });
            var job = Model<AdJob>.Create(new AdJob { IdUser = user.Id, IdDevice = device.Id,
                ShareTemplate = Model<AdShareTemplate>.Create(new AdShareTemplate { Name = "scan" }) });

            // The User and Device.DeviceGroup navigation properties resolve from the ids set at
            // creation.
            var found = Model<AdJob>.FindUnique(x => x.Id == job.Id);
            Assert.Equal("jkowal", found.User.Login);
            Assert.Equal("floor 1", found.Device.DeviceGroup.Name);
            // The alias row goes in through raw SQL, taking its id from the table's sequence;
            // AdUser.Get then finds the user by the alias written in other letter case.
            using (var session = NHelper.GetSession())
                session.CreateSQLQuery("insert into ad_user_alias (id, login, id_ad_user) values (nextval('ad_user_alias_id_seq'), :login, :user)")
                    .SetParameter("login", "jan.kowalski").SetParameter("user", user.Id).ExecuteUpdate();
            Assert.Equal(user.Id, AdUser.Get("Jan.Kowalski").Id);

            user.Email = "jk@example.org";
            user.Save();
            // CacheMode.Refresh reads past the cache, so this proves Save reached the database.
            Assert.Equal("jk@example.org", Model<AdUser>.FindUnique(x => x.Login == "jkowal", CacheMode.Refresh).Email);
            // After Delete returns true, TryFindUnique gives null instead of throwing, and no row
            // for the user is left.
            Assert.True(Model<AdJob>.Delete(found));
            Assert.Null(Model<AdJob>.TryFindUnique(x => x.Id == job.Id));
            Assert.Equal(0, Model<AdJob>.RowCount(x => x.IdUser == user.Id));

            // Every mapped entity loads from its table.
            using (var session = NHelper.GetSession())
                foreach (var entity in session.SessionFactory.GetAllClassMetadata().Keys)
                    session.CreateCriteria(entity).SetMaxResults(1).List();
        }

        [Fact]
        public void SavedModelsTakeTheirIdsAndFailuresReachTheCaller()
        {
            // The first Save inserts and assigns the Id; the second updates that row, so only one
            // row exists.
            var group = new AdUserGroup { Name = "saved twice", Active = true };
            group.Save();
            group.Save();
            Assert.NotEqual(0, group.Id);
            Assert.Equal(1, Model<AdUserGroup>.RowCount(x => x.Name == "saved twice"));

            // The list Save behaves the same way, and two groups with the same name are both
            // stored.
            var batch = new List<Model<AdUserGroup>> { new AdUserGroup { Name = "batch", Active = true }, new AdUserGroup { Name = "batch", Active = true } };
            Model<AdUserGroup>.Save(batch);
            Model<AdUserGroup>.Save(batch);
            Assert.DoesNotContain(0, batch.Select(x => x.Id));
            Assert.Equal(2, Model<AdUserGroup>.RowCount(x => x.Name == "batch"));

            // A group without its required name, and a template that a device still uses.
            Assert.ThrowsAny<Exception>(() => new AdUserGroup { Active = true }.Save());
            // Saving or creating a list is all or nothing: the valid "kept out" group is not
            // stored when the nameless one fails, as the count of 0 shows.
            Assert.ThrowsAny<Exception>(() => Model<AdUserGroup>.Save(new List<Model<AdUserGroup>> { new AdUserGroup { Name = "kept out", Active = true }, new AdUserGroup() }));
            Assert.ThrowsAny<Exception>(() => Model<AdUserGroup>.Create(new List<Model<AdUserGroup>> { new AdUserGroup { Name = "kept out", Active = true }, new AdUserGroup() }));
            Assert.Equal(0, Model<AdUserGroup>.RowCount(x => x.Name == "kept out"));
            var used = NewDevice("127.0.0.73");
            // The template that the new device still uses cannot be deleted.
            Assert.ThrowsAny<Exception>(() => Model<AdTemplate>.Delete(new List<Model<AdTemplate>> { Model<AdTemplate>.FindUnique(x => x.Id == used.IdTemplate) }));
        }

        [Fact]
        public void DeletesLeaveWhatOthersShareAndTemplateLinksLoad()
        {
            // Deleting a device that lists a current user removes only the link; the user row
            // stays.
            var user = NewUser("logged-in");
            var device = NewDevice("127.0.0.71");
            device.CurrentUser.Add(user);
            device.Save();
            Assert.True(Model<AdDevice>.Delete(Model<AdDevice>.FindUnique(x => x.Id == device.Id, CacheMode.Refresh)));
            Assert.NotNull(Model<AdUser>.TryFindUnique(x => x.Id == user.Id, CacheMode.Refresh));

            var watched = NewDevice("127.0.0.72");
            var history = Model<AdSupplyHistory>.Create(new AdSupplyHistory { Device = watched, Date = DateTime.Now });
            // Deleting a supply history row leaves its device in place.
            Assert.True(Model<AdSupplyHistory>.Delete(history));
            Assert.NotNull(Model<AdDevice>.TryFindUnique(x => x.Id == watched.Id, CacheMode.Refresh));

            var template = Model<AdShareTemplate>.Create(new AdShareTemplate { Name = "shared" });
            var first = Model<AdPosition>.Create(new AdPosition { Name = "first", ShareTemplate = template });
            Model<AdPosition>.Create(new AdPosition { Name = "second", ShareTemplate = template });
            // Deleting one position leaves the share template that the other position still uses.
            Assert.True(Model<AdPosition>.Delete(first));
            Assert.NotNull(Model<AdShareTemplate>.TryFindUnique(x => x.Id == template.Id, CacheMode.Refresh));

            // The first link row (id 1) names a template and a group made after others, so their ids differ from its own.
            var linked = Model<AdShareTemplate>.Create(new AdShareTemplate { Name = "linked" });
            var group = Model<AdUserGroup>.Create(new AdUserGroup { Name = "sharers", Active = true });
            var link = Model<AdShareTemplateUserGroup>.Create(new AdShareTemplateUserGroup { IdUserGroup = group.Id, IdShareTemplate = linked.Id });
            // The link loads from both sides: the template's collection holds it, and it names
            // exactly one template and one group.
            Assert.Equal(link.Id, Model<AdShareTemplate>.FindUnique(x => x.Id == linked.Id, CacheMode.Refresh).ShareTemplateUserGroup.Single().Id);
            var loaded = Model<AdShareTemplateUserGroup>.FindUnique(x => x.Id == link.Id, CacheMode.Refresh);
            Assert.Equal(linked.Id, loaded.AdShareTemplate.Single().Id);
            Assert.Equal(group.Id, loaded.AdUserGroup.Single().Id);
        }

        [Fact]
        public void SettingsAreReadWrittenIncrementedAndResetToDefault()
        {
            // A setting stored as "0" reads back as false through GetBoolean.
            AdConfig.Set("currency", "EUR");
            AdConfig.Set("message_check", "0");
            Assert.Equal("EUR", AdConfig.Get("currency"));
            Assert.False(AdConfig.GetBoolean("message_check"));
            // Incrementing an unset key starts at 1 and returns the new value each time.
            Assert.Equal(1, AdConfig.Increment("last_snmp_oid"));
            Assert.Equal(2, AdConfig.Increment("last_snmp_oid"));

            // The reset brings back the defaults PLN and message_check true and empties the
            // counter; CheckVersion still passes, so db_version keeps a matching value.
            Assert.True(ConfigList.ResetToDefault());
            Assert.Equal("PLN", AdConfig.Get("currency"));
            Assert.True(AdConfig.GetBoolean("message_check"));
            Assert.Equal("", AdConfig.Get("last_snmp_oid"));
            Assert.True(NHelper.CheckVersion());
        }

        [Fact]
        public void VersionCheckFailsWhenTheDatabaseVersionDiffers()
        {
            // finally writes 1.28 back so the CheckVersion calls in other tests still pass.
            AdConfig.Set("db_version", "1.27");
            try
            {
                Assert.False(NHelper.CheckVersion());
                // With true, CheckVersion throws instead of returning false, and the message
                // mentions the mismatch.
                Assert.Contains("mismatch", Assert.Throws<Exception>(() => NHelper.CheckVersion(true)).Message);
            }
            finally
            {
                AdConfig.Set("db_version", "1.28");
            }
        }

        [Fact]
        public void ConnectionStringIsEmptyWithoutTheFileOrWithABadValue()
        {
            // The file as shipped is read first, so finally can restore it whatever the loop does.
            string ini = Path.Combine(MeltaVex.Utils.IO.AssemblyDirectory, "connection.ini"), shipped = File.ReadAllText(ini);
            Assert.StartsWith("server=localhost;Port=5432;Database=", NHibernateConnetion.Get(NHelper.ConnectionSection));
            // Encrypt is non-public, so reflection is used to build a value that really decrypts.
            var encrypt = typeof(NHelper).Assembly.GetType("MeltaVex.DSCryptography").GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                File.Delete(ini);
                // With no file, Get returns an empty string instead of throwing.
                Assert.Equal("", NHibernateConnetion.Get(NHelper.ConnectionSection));
                // A value that is no cipher text, and one that decrypts but lacks the password.
                foreach (string value in new[] { "bm90IGVuY3J5cHRlZA==", (string)encrypt.Invoke(null, new object[] { "server=localhost;port=5432;database=x;login=postgres" }) })
                {
                    // Each value goes under the same section and key NHelper reads, and each must
                    // make Get return an empty string.
                    new IniFile(ini).IniWriteValue(NHelper.ConnectionSection, NHelper.ConnectionKey, value);
                    Assert.Equal("", NHibernateConnetion.Get(NHelper.ConnectionSection));
                }
            }
            finally
            {
                File.WriteAllText(ini, shipped);
            }
        }
    }
}
