/*
 * Exercises the user, authentication-tool, project, device and alert domain classes against the
 * shared database, building rows with the NewUser and NewDevice helpers imported statically from
 * MeltaVexDomainFilesTests. Each test makes its own logins, IP addresses and device groups, so
 * tests in the "Database" collection do not see each other's rows. Lookups pass CacheMode.Refresh
 * wherever a row was changed through another path and the stored value must be reread. Rules are
 * checked through concrete values, such as supply percentages crossing alert thresholds or
 * repeated errors collapsing into one active row per kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using MeltaVex;
using MeltaVex.Domain;
using Xunit;
using static Backend.Tests.MeltaVexDomainFilesTests;

namespace Backend.Tests
{
    /// <summary>Users, authentication, projects, device monitoring and alerts.</summary>
    [Collection("Database")]
    public class MeltaVexDomainDeviceTests
    {
        [Fact]
        public void UsersAreFoundByLoginAliasAndEmailAndMayPrintOnTheirGroupsDevices()
        {
            var user = NewUser("Kowal", "Kowal@Example.org");
            var gone = NewUser("gone", active: false);
            // Login and e-mail lookups ignore case; Get skips inactive users, which only
            // GetInactive returns, and GetInactive in turn does not return the active kowal.
            Assert.Equal(user.Id, AdUser.Get("KOWAL").Id);
            Assert.Equal(user.Id, AdUser.GetByEmail("kowal@example.ORG").Id);
            Assert.Null(AdUser.Get("gone"));
            Assert.Null(AdUser.GetByEmail("nobody@example.org"));
            Assert.Equal(gone.Id, AdUser.GetInactive("Gone").Id);
            Assert.Null(AdUser.GetInactive("kowal"));

            // Repeated GetDefault calls return the same row, an inactive user, so it is made once
            // and then reused.
            var unknown = AdUser.GetDefault();
            Assert.Equal(unknown.Id, AdUser.GetDefault().Id);
            Assert.False(unknown.Active);
            // There is no service user until a user with the login DocuService exists.
            Assert.Null(AdUser.GetServiceUser());
            Assert.Equal(NewUser("DocuService").Id, AdUser.GetServiceUser().Id);

            var device = NewDevice("127.0.0.51");
            // Print rights come through groups: linking the user's group to the device's group
            // grants CanPrint, while gone's own group has no link and stays refused.
            Assert.False(user.CanPrint(device.Id));
            Model<AdUserDeviceGroup>.Create(new AdUserDeviceGroup { IdUserGroup = user.IdUserGroup, IdDeviceGroup = device.IdDeviceGroup });
            Assert.True(user.CanPrint(device.Id));
            Assert.False(gone.CanPrint(device.Id));

            // Directory users missing from the directory's list are deactivated, with their administrator rows.
            var kept = NewUser("ldap1");
            var dropped = NewUser("ldap2");
            foreach (var u in new[] { kept, dropped })
            {
                // LdapStatus 1 marks the two users as directory users; kowal is not marked and so
                // stays active after the purge.
                u.LdapStatus = 1;
                u.Save();
                Model<AdAdministrator>.Create(new AdAdministrator { Login = u.Login, Email = "", Password = "x", Active = 1, User = u,
                    CreateDate = DateTime.Now, LastLoginTime = DateTime.Now, PasswordExpiryDate = DateTime.Now });
            }
            // The list holds the ids still present in the directory: ldap2 is missing, so Get no
            // longer finds it and its administrator row drops to Active 0, while ldap1 keeps both.
            AdUser.DeleteLdapUser(new List<int> { kept.Id });
            Assert.Equal(kept.Id, AdUser.Get("ldap1").Id);
            Assert.Null(AdUser.Get("ldap2"));
            Assert.True(AdUser.Get("kowal", CacheMode.Refresh).Active);
            Assert.Equal(0, Model<AdAdministrator>.FindUnique(x => x.Login == "ldap2", CacheMode.Refresh).Active);
            Assert.Equal(1, Model<AdAdministrator>.FindUnique(x => x.Login == "ldap1", CacheMode.Refresh).Active);

            Model<AdAuthTool>.Create(new AdAuthTool { Value = "CARD-1", Type = (short)AuthToolType.CARD, IdUser = user.Id });
            Model<AdAuthTool>.Create(new AdAuthTool { Value = "1234", Type = (short)AuthToolType.PIN, IdUser = user.Id });
            Assert.Equal(user.Id, AdAuthTool.Get("CARD-1", AuthToolType.CARD).IdUser);
            // A value looked up under the wrong tool type throws instead of returning null.
            Assert.Throws<Exception>(() => AdAuthTool.Get("CARD-1", AuthToolType.PIN));
            // Unbind keeps the card row but clears its IdUser; the PIN bound to the same user is
            // untouched.
            AdAuthTool.Unbind(user.Id, AuthToolType.CARD);
            Assert.Null(AdAuthTool.Get("CARD-1", AuthToolType.CARD).IdUser);
            Assert.Equal(user.Id, AdAuthTool.Get("1234", AuthToolType.PIN).IdUser);
            // The first call creates an LDAP-type tool and later calls return that same row.
            var ad = AdAuthTool.getDefaultADType();
            Assert.Equal((short)AuthToolType.LDAP, ad.Type);
            Assert.Equal(ad.Id, AdAuthTool.getDefaultADType().Id);

            var admin = Model<AdAdministrator>.Create(new AdAdministrator { Login = AdAdministrator.defaultLogin, Email = "", Password = "changed", Active = 1,
                CreateDate = DateTime.Now, LastLoginTime = DateTime.Now, PasswordExpiryDate = DateTime.Now });
            // resetPassword puts the default administrator's password back to defaultPass,
            // overwriting "changed".
            AdAdministrator.resetPassword();
            Assert.Equal(AdAdministrator.defaultPass, Model<AdAdministrator>.FindUnique(x => x.Id == admin.Id, CacheMode.Refresh).Password);
        }

        [Fact]
        public void ProjectsAreMadeOnFirstUseAndGateByTheProjectSettings()
        {
            // A project is created on first use and later found again by its value.
            var project = AdProject.Get("P-100");
            Assert.Equal(project.Id, AdProject.Get("P-100").Id);
            // "GenericUserId" yields a project whose value is empty, and null and
            // "x-GenericAccountID" resolve to one shared project.
            Assert.Equal("", AdProject.Get("GenericUserId").Value);
            Assert.Equal(AdProject.Get(null).Id, AdProject.Get("x-GenericAccountID").Id);

            // With projects enabled ("2") and printonly "0", an inactive project refuses printing
            // until Active is set to 1.
            AdConfig.Set("obrefen_project_enable", "2");
            AdConfig.Set("obrefen_project_printonly", "0");
            Assert.False(project.CanPrint());
            project.Active = 1;
            Assert.True(project.CanPrint());
            Assert.True(AdProject.IsProjectEnabled());
            Assert.True(AdProject.IsProjectForAuthEnabled());
            // printonly "1" limits projects to printing, turning off their use at authentication;
            // enable "0" turns projects off, and then even an inactive project may print.
            AdConfig.Set("obrefen_project_printonly", "1");
            Assert.False(AdProject.IsProjectForAuthEnabled());
            AdConfig.Set("obrefen_project_enable", "0");
            Assert.False(AdProject.IsProjectEnabled());
            Assert.True(new AdProject { Active = 0 }.CanPrint());
        }

        [Fact]
        public void DevicesArePingedAndTheirErrorsKeptOnePerKind()
        {
            var device = NewDevice("127.0.0.1");
            // Counts only active PING errors of this device, so the checks below show how many
            // stay open.
            Func<int> active = () => Model<AdError>.RowCount(x => x.Link == device.Id && x.Type == (short)ERROR_TYPE.PING && x.Status == 1);
            Assert.True(device.Ping());
            // Two failed pings leave one active PING error, not two, and the next successful ping
            // closes it.
            Assert.False(device.Ping(0));
            Assert.False(device.Ping(0));
            Assert.Equal(1, active());
            Assert.True(device.Ping());
            Assert.Equal(0, active());

            // The resolver refuses this name itself, so nothing leaves the machine; an unreachable device records nothing.
            var nowhere = NewDevice("-printer.invalid");
            Assert.False(nowhere.Ping());
            Assert.Equal(0, Model<AdError>.RowCount(x => x.Link == nowhere.Id));

            // PingAsync reports the reply through the callback; the test waits at most 10 s for it
            // before disposing the returned handle.
            var done = new ManualResetEventSlim();
            IPStatus status = IPStatus.Unknown;
            using (device.PingAsync((s, e) => { status = e.Reply.Status; done.Set(); }))
                Assert.True(done.Wait(10000));
            Assert.Equal(IPStatus.Success, status);

            // Without SSL the address uses port 80, or 443 when https is requested; Type 5 moves
            // the ports to 8080 and 8443, chosen by SslSupport.
            device.SslSupport = 0;
            Assert.Equal("http://127.0.0.1:80", device.getHttpAddress());
            Assert.Equal("https://127.0.0.1:443", device.getHttpAddress(true));
            device.Type = 5;
            Assert.Equal("http://127.0.0.1:8080", device.getHttpAddress());
            device.SslSupport = 1;
            Assert.Equal("https://127.0.0.1:8443", device.getHttpAddress());

            // A one-time error is stored with status 2; persistent errors keep one row per kind,
            // so "second" replaces "first" and stays active with status 1.
            AdError.CreateOneTimeError((short)ERROR_TYPE.SEND_FILE, device.Id, "paper jam");
            AdError.CreatePersistentError((short)ERROR_TYPE.SUPPLY_CONNECTION, device.Id, "first");
            AdError.CreatePersistentError((short)ERROR_TYPE.SUPPLY_CONNECTION, device.Id, "second");
            var errors = Model<AdError>.FindMany(x => x.Link == device.Id && x.Type != (short)ERROR_TYPE.PING, CacheMode.Refresh);
            Assert.Equal(new[] { "paper jam:2", "second:1" }, errors.Select(x => x.Details + ":" + x.Status).OrderBy(x => x));
            // Deactivate closes the persistent error, leaving no active row for this device.
            AdError.Deactivate((short)ERROR_TYPE.SUPPLY_CONNECTION, device.Id);
            Assert.Equal(0, Model<AdError>.RowCount(x => x.Link == device.Id && x.Status == 1));
        }

        [Fact]
        public void SuppliesCarryForwardAndAlertsFollowTheThresholds()
        {
            var device = NewDevice("127.0.0.61");
            // Yesterday's reading, with two parameters, is what today's supply must carry forward.
            var old = Model<AdSupply>.Create(new AdSupply { Device = device, Date = DateTime.Today.AddDays(-1) });
            Model<AdSupplyParam>.Create(new AdSupplyParam { Supply = old, Name = "Black toner", Current = 30, Maximal = 100 });
            Model<AdSupplyParam>.Create(new AdSupplyParam { Supply = old, Name = "Tray 1", Current = 1, Maximal = 4, Type = 1 });

            // The first call of the day creates a new supply with copies of the last parameters; a
            // second call returns that row and it is no longer new.
            var today = AdSupply.GetTodaySupply(device);
            Assert.NotEqual(old.Id, today.Id);
            Assert.Equal(new[] { "Black toner:30", "Tray 1:1" }, today.SupplyParam.Select(x => x.Name + ":" + x.Current).OrderBy(x => x));
            var again = AdSupply.GetTodaySupply(device);
            Assert.Equal(today.Id, again.Id);
            Assert.False(again.GetIsNew());
            // GetLastSupply finds the earlier reading; the oldest one has nothing before it, and
            // FindByIds ignores the unknown id -1.
            Assert.Equal(old.Id, again.GetLastSupply(0).Id);
            Assert.Equal(old.Id, again.GetLastSupply(2, true).Id);
            Assert.Null(old.GetLastSupply(0));
            Assert.Equal(new[] { old.Id, today.Id }, AdSupply.FindByIds(new[] { old.Id, today.Id, -1 }).Select(x => x.Id).OrderBy(x => x));

            // Thresholds 20 and 10 for supplies; tray flags 8 and 4 give 75 and 50; errors only at state 3.
            var rule = new AdDeviceNotification { Supply = 1, SupplyLevel = "20,10", Tray = 12, Error = 1 };
            Func<string, int, int, short, AdSupplyParam> param = (name, current, max, type) =>
                new AdSupplyParam { Supply = today, Name = name, Current = current, Maximal = max, Type = type };
            // Toner drops from 25% to 15%, crossing 20, and is queued as "20 15 25"; 15% to 12%
            // crosses nothing; 12% to 5% crosses 10.
            rule.compareSupplyParam(param("toner", 25, 100, 0), param("toner", 15, 100, 0));
            rule.compareSupplyParam(param("toner", 15, 100, 0), param("toner", 12, 100, 0));
            rule.compareSupplyParam(param("toner", 12, 100, 0), param("toner", 5, 100, 0));
            // The tray drops from 4/4 (100%) to 1/4 (25%), passing both 75 and 50, yet only one
            // entry is queued, at 50.
            rule.compareSupplyParam(param("tray", 4, 4, 1), param("tray", 1, 4, 1));
            // A single reading alerts when it is already below a threshold: drum at 8% gives level
            // 10 with -1 as the previous value, while 50% gives nothing.
            rule.checkSupplyParam(param("drum", 8, 100, 0));
            rule.checkSupplyParam(param("drum", 50, 100, 0));
            // Type-2 parameters are errors and alert only at state 3, so "door open" at 1 is
            // dropped; "waste" is a supply with Maximal 0, which counts as 0% and reports level
            // 10.
            rule.checkSupplyParam(param("paper jam", 3, 0, 2));
            rule.checkSupplyParam(param("door open", 1, 0, 2));
            rule.checkSupplyParam(param("waste", 3, 0, 0));
            // Messages are keyed by device id, then split by index: 0 for supplies, 1 for trays, 2
            // for errors.
            var queued = rule.getMessage()[device.Id];
            Assert.Equal(new[] { "toner 20 15 25", "toner 10 5 12", "drum 10 8 -1", "waste 10 0 -1" },
                queued[0].Select(x => x.Name + " " + x.Level + " " + x.PercentValue + " " + x.LastPercentValue));
            Assert.Equal(new[] { "tray 50 25" }, queued[1].Select(x => x.Name + " " + x.Level + " " + x.PercentValue));
            Assert.Equal(new[] { "paper jam" }, queued[2].Select(x => x.Name));
            // Tray flags 12 are 8 + 4, which give the levels 75 and 50.
            Assert.Equal(new List<int> { 75, 50 }, rule.trayToLevels());

            // Tray flag 1 alone is the 0% threshold: an emptied tray alerts.
            var empty = new AdDeviceNotification { Tray = 1 };
            // Going from 25% to 0% crosses the 0% threshold, and a tray already at 0 also alerts,
            // both with level 0.
            empty.compareSupplyParam(param("tray", 1, 4, 1), param("tray", 0, 4, 1));
            empty.checkSupplyParam(param("tray 2", 0, 4, 1));
            Assert.Equal(new[] { "tray 0 0", "tray 2 0 0" }, empty.getMessage()[device.Id][1].Select(x => x.Name + " " + x.Level + " " + x.PercentValue));

            // The HTML carries the section titles, the device as "name (ip, serial)" and the alert
            // names in elements.
            string html = rule.generateHtmlMessage("pl");
            foreach (string part in new[] { MeltaVex.Text.Messages.DeviceNotificationSystem, MeltaVex.Text.Messages.Supplies, MeltaVex.Text.Messages.Trays,
                MeltaVex.Text.Messages.Errors, "mfp (127.0.0.61, SN127.0.0.61)", ">toner<", ">paper jam<" })
                Assert.Contains(part, html);
            // Once the queue is cleared, no HTML is produced.
            rule.ClearMessage();
            Assert.Equal("", rule.generateHtmlMessage("en"));
        }
    }
}
