/*
 * Holds a fixed catalogue of AdConfig entries and reconciles the stored configuration rows against
 * it through the generic Model helpers. Each entry carries a name, label, description, value and
 * default, a numeric Type that groups entries, a display Position, a JSON hint for the editing
 * control, and visibility and read-only flags. CheckAndUpdate looks up each catalogue entry by
 * Name and inserts it when missing. For an existing row it copies the catalogue properties onto
 * it: through ResetReadonlyParams for read-only entries, which also overwrites Value, or through
 * UpdateParams for editable ones, which keeps the stored Value. The module overload does the same
 * for a named extra list, and ResetToDefault rebuilds the whole table from the main catalogue.
 */
using MeltaVex.Domain;
using log4net;
using Model = MeltaVex.Model<MeltaVex.Domain.AdConfig>;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Expr = System.Linq.Expressions.Expression<System.Func<MeltaVex.Domain.AdConfig, bool>>;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace MeltaVex.Config
{
    /// <summary>
    /// Zarządza lista konfiguracji systemu
    /// </summary>
    public static class ConfigList
    {
        /// <summary>
        /// log4net logger used by every member. Static initialisers run in textual order, and this
        /// field is declared before _mainList, so it is already assigned when the spoolerDir and
        /// tempDir getters log failures while the list is being built.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(ConfigList));

        /// <summary>
        /// Running counter for Position. It is 0 when _mainList is built, and each pos++ hands out
        /// the current value and then increments it. Traced: version gets 0, new_version 1,
        /// db_version 2, and so on up to message_check at 13. fr_license_month sets Position = 0
        /// without touching the counter, so license_time gets 14. Entries in _modules set Position
        /// = 0 directly. Nothing in this class reads the counter after initialisation.
        /// </summary>
        private static short pos = 0; 
        /// <summary>
        /// Spooler path: the environment variable's directory plus bin\spooler. The getter runs
        /// again on every read, so building the catalogue evaluates it twice (once for Value, once
        /// for ValueDefault) and reads the variable each time.
        /// </summary>
        private static string spoolerDir { get
            {
                // If the variable is not defined, GetEnvironmentVariable returns null and
                // Path.Combine throws ArgumentNullException. This block turns that into a logged
                // fallback instead of an exception escaping from static initialisation, which
                // would surface as a TypeInitializationException.
                try
                {
                    // The second argument is a relative segment, so it is appended. For example, a
                    // variable value of C:\Dp yields C:\Dp\bin\spooler.
                    return Path.Combine(Environment.GetEnvironmentVariable("DocuProfessional"), "bin\\spooler");
                }
                catch(Exception e)
                {
                    // The exception is logged first, and the variable's raw value follows on a
                    // separate line for diagnosis.
                    log.Error(e);
                    // The variable is read again only for this message. A null value concatenates
                    // as nothing, so an unset variable shows as empty brackets.
                    log.Error("Envar: [" + Environment.GetEnvironmentVariable("DocuProfessional") +"]");
                }
                // Fallback under the per-user roaming application data folder. It is reached only
                // after the try block threw, because the try returns on success.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"DocuProfessional\spooler");
            } }
        /// <summary>
        /// Same pattern as spoolerDir, except the tmp segment sits directly under the variable's
        /// directory rather than under bin. It is likewise re-evaluated on every read.
        /// </summary>
        private static string tempDir { get {
                // An unset variable again makes Path.Combine throw, which lands in the catch
                // below.
                try
                {
                    // For a variable value of C:\Dp this returns C:\Dp\tmp.
                    return Path.Combine(Environment.GetEnvironmentVariable("DocuProfessional"), @"tmp");
                }
                catch (Exception e)
                {
                    // With the variable unset, both getters fail during catalogue construction,
                    // each once for Value and once for ValueDefault, so four exception and
                    // variable pairs reach the log.
                    log.Error(e);
                    // An unset variable prints as empty brackets here as well.
                    log.Error("Envar: [" + Environment.GetEnvironmentVariable("DocuProfessional") + "]");
                }
                // Fallback becomes the application data folder plus a tmp subfolder, parallel to
                // the spooler fallback.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"DocuProfessional\tmp");
        } }
        /// <summary>
        /// Main catalogue, built once when the class initialises. Each entry sets Value and
        /// ValueDefault from the same expression, so a newly created row starts at its default.
        /// AdditionalSetting is either empty or JSON with a type key (checkbox, textarea, password
        /// or dropdownlist); dropdownlist also carries an options object mapping stored value to
        /// shown label. LDAP entries come in three blocks: unsuffixed, ending in 2, and ending in
        /// 3, so ldap_map_param1 becomes ldap_map_param12. Entries from spooler_directory through
        /// ldap_sync_status set no Type and keep AdConfig's initial value.
        /// </summary>
        private static readonly List<AdConfig> _mainList = new List<AdConfig>() {
            new AdConfig()
            {
                // Name is the only key the CheckAndUpdate overloads match stored rows on. Renaming
                // an entry therefore makes it look missing: a new row is created and the old row
                // is left untouched. The version and new_version entries start empty and hidden.
                // db_version instead takes NHelper.GetVersion once at type initialisation, and
                // because it is Readonly, CheckAndUpdate rewrites the stored value to match on
                // every run.
                Name = "version",
                Label = "System version",
                Description = "The current version of the system",
                Value = "",
                ValueDefault = "",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "new_version",
                Label = "Newest version",
                Description = "The newest available version of the system",
                Value = "",
                ValueDefault = "",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "db_version",
                Label = "Database version",
                Description = "The current version of the database",
                Value = NHelper.GetVersion.ToString(),
                ValueDefault = NHelper.GetVersion.ToString(),
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "ip_server",
                Label = "Server IP",
                Description = "The IP address of the server on which the application is running",
                Value = "",
                ValueDefault = "",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "port_server",
                Label = "Server port",
                Description = "The port number on which the application is running, the default 8181",
                Value = "8181",
                ValueDefault = "8181",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "ssl_checkbox",
                Label = "Force SSL",
                Description = "Force secure connection to administrator panel",
                Value = "0",
                ValueDefault = "0",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""type"":""checkbox""}",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "ssl_port",
                Label = "SSL port",
                Description = "The port number on which the application is running with SSL, the default 444",
                Value = "444",
                ValueDefault = "444",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "currency",
                Label = "Currency",
                Description = "Accounting currency",
                Value = "PLN",
                ValueDefault = "PLN",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "rule_a3_multiplier",
                Label = "A4 page multiplier",
                Description = "When you check the rules page A3 counts as multiple pages A4",
                Value = "1",
                ValueDefault = "1",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "puk_enable_checkbox",
                Label = "Card assigment",
                Description = "Assigning a card to the user by the PUK or Active Directory Credentials",
                Value = "0",
                ValueDefault = "0",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""options"":{""0"":""Disabled"",""1"":""PUK"",""2"":""LDAP""},""type"":""dropdownlist""}",
                Visible = true,
                Readonly = false
            }
            ,
            new AdConfig()
            {
                Name = "puk_at_first_print",
                Label = "PUK at the first job",
                Description = "User receive PUK when he print his first job",
                Value = "0",
                ValueDefault = "0",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""type"":""checkbox""}",
                Visible = true,
                Readonly = false
            },new AdConfig()
            {
                Name = "single_signon",
                Label = "Single sign-on",
                Description = "User can login to system via SSO",
                Value = "0",
                ValueDefault = "0",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""type"":""checkbox""}",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "default_lang",
                Label = "Default language",
                Description = "The default display language",
                Value = "pl",
                ValueDefault = "pl",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""options"":{""pl"":""Polski"",""en"":""English""},""type"":""dropdownlist""}",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "message_check",
                Label = "Messages",
                Description = "Enable update notificiations and messages",
                Value = "1",
                ValueDefault = "1",
                Type = 0,
                Position = pos++,
                AdditionalSetting=@"{""type"":""checkbox""}",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "fr_license_month",
                Label = "Miesiąc licencji FineReader",
                Description = "Misiac rozliczeniowy",
                Value = "2000-01",
                ValueDefault = "2000-01",
                Type = 0,
                Position = 0,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "license_time",
                Label = "Last license check time",
                Description = "Last license check time in Windows File Time UTC format",
                Value = "0",
                ValueDefault = "0",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "def_group",
                Label = "Default group",
                Description = "Domyślna grupa użytkowników aplikacji",
                Value = "1",
                ValueDefault = "1",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "def_dv_group",
                Label = "Domyślna grupa",
                Description = "Domyślna grupa urządzeń aplikacji",
                Value = "1",
                ValueDefault = "1",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "updAddr",
                Label = "Adres pliku aktualizacji",
                Description = "Adres pliku aktualizacji",
                Value = "https://updates.example/Update/ver.txt",
                ValueDefault = "https://updates.example/Update/ver.txt",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "updStatus",
                Label = "Status aktualizacji",
                Description = "Status aktualizacji",
                Value = "160",
                ValueDefault = "160",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "generator_email_status",
                Label = "Status wysyłania email",
                Description = "Status wysyłania email",
                Value = "160",
                ValueDefault = "160",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "generator_email_logs",
                Label = "Logi ostatniego wysyłania email",
                Description = "Logi ostatniego wysyłania email",
                Value = "brak",
                ValueDefault = "brak",
                Type = 0,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "spooler_directory",
                Label = "Ścieżka do spoolera",
                Description = "Ścieżka do spoolera",
                Value = spoolerDir,
                ValueDefault = spoolerDir,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "temp_directory",
                Label = "Ścieżka do plików tymczasowych",
                Description = "Ścieżka do plików tymczasowych",
                Value = tempDir,
                ValueDefault = tempDir,
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = true
            },
            new AdConfig()
            {
                Name = "selfhost_port",
                Label = "Port dla webservice",
                Description = "Port dla webservice",
                Value = "58181",
                ValueDefault = "58181",
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "selfhost_port_ssl",
                Label = "Port SSL dla webservice",
                Description = "Port SSL dla webservice",
                Value = "50444",
                ValueDefault = "50444",
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "selfhost_cmd_unsecure",
                Label = "Włącz nieszyfrowany CmdService",
                Description = "Uruchamia nieszyfrowany CmdService",
                Value = "0",
                ValueDefault = "0",
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "computeridcc_checksum",
                Label = "",
                Description = "",
                Value = "",
                ValueDefault = "",
                Position = pos++,
                AdditionalSetting="",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "last_snmp_oid",
                Label = "Last save report",
                Description = "OID of last save report",
                Value = string.Empty,
                ValueDefault = string.Empty,
                Position = pos++,
                AdditionalSetting = "",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "ldap_sync_status",
                Label = "Ldap synchronization status",
                Description = "Check if ldap synchronization is finish",
                Value = "0",
                ValueDefault = "0",
                Position = pos++,
                AdditionalSetting = "",
                Visible = false,
                Readonly = false
            },
            new AdConfig()
            {
                Name="device_auth_title",
                Label="Authentication title",
                Description="Title on authentication screen.",
                Value=@"Autoryzacja maszyny",
                ValueDefault=@"Autoryzacja maszyny",
                Type=1,
                Position=pos++,
                AdditionalSetting=@"{""type"":""textarea""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="device_auth_text",
                Label="Authentication text",
                Description="Text on authentication screen.",
                Value=@"Prosimy przesunac karte po czytniku",
                ValueDefault=@"Prosimy przesunac karte po czytniku",
                Type=1,
                Position=pos++,
                AdditionalSetting=@"{""type"":""textarea""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="snmp_get_password",
                Label="SNMP password",
                Description=@"Enter SNMP Comunnity name.",
                Value="public",
                ValueDefault="public",
                Type=1,
                Position=pos++,
                AdditionalSetting=@"{""type"":""password""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name = "supply_timeout",
                Label = "Timeout between status updates",
                Description = "Timeout between status updates in minutes",
                Value = "30",
                ValueDefault = "30",
                Type = 1,
                Position = pos++,
                AdditionalSetting = "",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "supply_warning_level",
                Label = "Supply warning level (yellow)",
                Description = "Below this point set status to warning",
                Value = "20",
                ValueDefault = "20",
                Type = 1,
                Position = pos++,
                AdditionalSetting = "",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name = "supply_error_level",
                Label = "Supply error level (red)",
                Description = "Below this point set status to error",
                Value = "5",
                ValueDefault = "5",
                Type = 1,
                Position = pos++,
                AdditionalSetting = "",
                Visible = true,
                Readonly = false
            },
            new AdConfig()
            {
                Name="ldap_server",
                Label="LDAP server",
                Description="Server IP Address",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="base_dn",
                Label="Search directory",
                Description=@"e.g OU=MyBusiness,DC=MyDomain,DC=local",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="filter",
                Label="Filter",
                Description=@"Filter search users",
                Value=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                ValueDefault=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""textarea""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="port",
                Label="LDAP Port",
                Description=@"Port LDAP",
                Value=@"389",
                ValueDefault=@"389",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_username",
                Label="Login",
                Description=@"Enter the login user with access to AD",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_password",
                Label="Password",
                Description=@"Type the password for the specified user.",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""password""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_login",
                Label="Map Login",
                Description="Mapping user login from LDAP",
                Value=@"samaccountname",
                ValueDefault=@"samaccountname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_firstname",
                Label="Map Firstname",
                Description="Mapping user firstname from LDAP",
                Value=@"givenname",
                ValueDefault=@"givenname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_lastname",
                Label="Map Lastname",
                Description="Mapping user lastname from LDAP",
                Value=@"sn",
                ValueDefault=@"sn",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_mail",
                Label="Map E-mail",
                Description="Mapping user e-mail from LDAP",
                Value=@"mail",
                ValueDefault=@"mail",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_homedir",
                Label="Map Home directory",
                Description="Mapping user home directory from LDAP",
                Value="homedirectory",
                ValueDefault="homedirectory",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname",
                Label="Map Group",
                Description="Mapping user group from LDAP",
                Value="memberof",
                ValueDefault="memberof",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_filter",
                Label="Filter group name",
                Description="Group name regex filter",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"type\":\"textarea\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_level",
                Label="Nested deep",
                Description="Group level in contener",
                Value="1",
                ValueDefault="1",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"1\":\"1\",\"2\":\"2\",\"3\":\"3\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name = "ldap_map_pin",
                Label="Map PIN",
                Description="Mapping user PIN from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_puk",
                Label="Map PUK",
                Description="Mapping user PUK from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_cardid",
                Label="Map Card ID",
                Description="Mapping card ID from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_param1",
                Label="Map additional field 1",
                Description="Mapping user additional field from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_server2",
                Label="LDAP server",
                Description="Server IP Address",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="base_dn2",
                Label="Search directory",
                Description=@"e.g OU=MyBusiness,DC=MyDomain,DC=local",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="filter2",
                Label="Filter",
                Description=@"Filter search users",
                Value=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                ValueDefault=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""textarea""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="port2",
                Label="LDAP Port",
                Description=@"Port LDAP",
                Value=@"389",
                ValueDefault=@"389",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_username2",
                Label="Login",
                Description=@"Enter the login user with access to AD",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_password2",
                Label="Password",
                Description=@"Type the password for the specified user.",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""password""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_login2",
                Label="Map Login",
                Description="Mapping user login from LDAP",
                Value=@"samaccountname",
                ValueDefault=@"samaccountname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_firstname2",
                Label="Map Firstname",
                Description="Mapping user firstname from LDAP",
                Value=@"givenname",
                ValueDefault=@"givenname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_lastname2",
                Label="Map Lastname",
                Description="Mapping user lastname from LDAP",
                Value=@"sn",
                ValueDefault=@"sn",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_mail2",
                Label="Map E-mail",
                Description="Mapping user e-mail from LDAP",
                Value=@"mail",
                ValueDefault=@"mail",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_homedir2",
                Label="Map Home directory",
                Description="Mapping user home directory from LDAP",
                Value="homedirectory",
                ValueDefault="homedirectory",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname2",
                Label="Map Group",
                Description="Mapping user group from LDAP",
                Value="memberof",
                ValueDefault="memberof",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_filter2",
                Label="Filter group name",
                Description="Group name regex filter",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"type\":\"textarea\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_level2",
                Label="Nested deep",
                Description="Group level in contener",
                Value="1",
                ValueDefault="1",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"1\":\"1\",\"2\":\"2\",\"3\":\"3\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name = "ldap_map_pin2",
                Label="Map PIN",
                Description="Mapping user PIN from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_puk2",
                Label="Map PUK",
                Description="Mapping user PUK from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_cardid2",
                Label="Map Card ID",
                Description="Mapping card ID from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_param12",
                Label="Map additional field 1",
                Description="Mapping user additional field from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_server3",
                Label="LDAP server",
                Description="Server IP Address",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="base_dn3",
                Label="Search directory",
                Description=@"e.g OU=MyBusiness,DC=MyDomain,DC=local",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="filter3",
                Label="Filter",
                Description=@"Filter search users",
                Value=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                ValueDefault=@"(&(objectclass=user)(objectcategory=person)(!(objectClass=computer))(memberOf=*))",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""textarea""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="port3",
                Label="LDAP Port",
                Description=@"Port LDAP",
                Value=@"389",
                ValueDefault=@"389",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_username3",
                Label="Login",
                Description=@"Enter the login user with access to AD",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_password3",
                Label="Password",
                Description=@"Type the password for the specified user.",
                Value=@"",
                ValueDefault=@"",
                Type=2,
                Position=pos++,
                AdditionalSetting=@"{""type"":""password""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_login3",
                Label="Map Login",
                Description="Mapping user login from LDAP",
                Value=@"samaccountname",
                ValueDefault=@"samaccountname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_firstname3",
                Label="Map Firstname",
                Description="Mapping user firstname from LDAP",
                Value=@"givenname",
                ValueDefault=@"givenname",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_lastname3",
                Label="Map Lastname",
                Description="Mapping user lastname from LDAP",
                Value=@"sn",
                ValueDefault=@"sn",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_mail3",
                Label="Map E-mail",
                Description="Mapping user e-mail from LDAP",
                Value=@"mail",
                ValueDefault=@"mail",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_homedir3",
                Label="Map Home directory",
                Description="Mapping user home directory from LDAP",
                Value="homedirectory",
                ValueDefault="homedirectory",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname3",
                Label="Map Group",
                Description="Mapping user group from LDAP",
                Value="memberof",
                ValueDefault="memberof",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_filter3",
                Label="Filter group name",
                Description="Group name regex filter",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"type\":\"textarea\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_groupname_level3",
                Label="Nested deep",
                Description="Group level in contener",
                Value="1",
                ValueDefault="1",
                Type=102,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"1\":\"1\",\"2\":\"2\",\"3\":\"3\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name = "ldap_map_pin3",
                Label="Map PIN",
                Description="Mapping user PIN from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_puk3",
                Label="Map PUK",
                Description="Mapping user PUK from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_cardid3",
                Label="Map Card ID",
                Description="Mapping card ID from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ldap_map_param13",
                Label="Map additional field 1",
                Description="Mapping user additional field from LDAP",
                Value="",
                ValueDefault="",
                Type=102,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="print_app_name",
                Label="Application name",
                Description="Displayed application name on devices",
                Value="DocuProfessional",
                ValueDefault="DocuProfessional",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="xp_page_count",
                Label="Number of images",
                Description="The number of images in the preview",
                Value="3",
                ValueDefault="3",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="xp_ps_parser",
                Label="PostScript parser",
                Description="Full path to GhostScript",
                Value="",
                ValueDefault="",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="xp_pcl_parser",
                Label="PCL parser",
                Description="Full path to GhostScript PCL",
                Value="",
                ValueDefault="",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="new_job_timeout",
                Label="New jobs",
                Description="Keep new unprinted jobs for specified number of days",
                Value="0",
                ValueDefault="0",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="xp_history_timeout",
                Label="History",
                Description="Specifies the number of days after which the files will be deleted",
                Value="7",
                ValueDefault="7",
                Type=3,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="encrypt_file",
                Label="File encryption",
                Description="Encrypt all files in spooler",
                Value="0",
                ValueDefault="0",
                Type=3,
                Position=pos++,
                AdditionalSetting="{\"type\":\"checkbox\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="login_print",
                Label="Print on login",
                Description="Ask user whether to print new files on login",
                Value="1",
                ValueDefault="1",
                Type=3,
                Position=pos++,
                AdditionalSetting="{\"type\":\"checkbox\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_from",
                Label="Sender Address",
                Description="The address from which system send e-mail",
                Value="",
                ValueDefault="",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_host",
                Label="Server",
                Description="The server from which system send e-mail",
                Value="",
                ValueDefault="",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_port",
                Label="Port",
                Description="The server port",
                Value="587",
                ValueDefault="587",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_ssl_droplist",
                Label="Encryption",
                Description="Message encryption",
                Value="brak",
                ValueDefault="brak",
                Type=4,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"brak\":\"None\",\"tls\":\"TLS\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_username",
                Label="Username",
                Description="Username for authentication",
                Value="",
                ValueDefault="",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_password",
                Label="Username password",
                Description="Username password",
                Value="",
                ValueDefault="",
                Type=4,
                Position=pos++,
                AdditionalSetting="{\"type\":\"password\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_subject",
                Label="Subject",
                Description="Subject",
                Value="DocuProfessional",
                ValueDefault="DocuProfessional",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_limit",
                Label="Limit (MB)",
                Description="Limit messages, files that exceed the limit will not be sent",
                Value="10",
                ValueDefault="10",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_admin",
                Label="Administrator",
                Description="Address for sending system messages, warnings and errors.",
                Value="",
                ValueDefault="",
                Type=4,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_direct_error",
                Label="Direct Print",
                Description="Sending errors from direct print",
                Value="1",
                ValueDefault="1",
                Type=104,
                Position=pos++,
                AdditionalSetting="{\"type\":\"checkbox\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_pinpuk",
                Label="PIN/PUK change",
                Description="Sending e-mail to user when PIN/PUK changed",
                Value="1",
                ValueDefault="1",
                Type=104,
                Position=pos++,
                AdditionalSetting="{\"type\":\"checkbox\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="smtp_reset",
                Label="Reset password",
                Description="Allow to reset password via e-mail",
                Value="0",
                ValueDefault="0",
                Type=104,
                Position=pos++,
                AdditionalSetting="{\"type\":\"checkbox\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="scan_app_name",
                Label="Application name",
                Description="Displayed application name on devices",
                Value="DocuScan",
                ValueDefault="DocuScan",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="scan_authentication",
                Label="Authentication",
                Description="Method of authentication on device",
                Value="session",
                ValueDefault="session",
                Type=5,
                Position=pos++,
                AdditionalSetting=@"{""options"":{""session"":""Embedded"",""pin"":""PIN"",""list"":""List""},""type"":""dropdownlist""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="scan_timeout",
                Label="Scan timeout",
                Description="System keeps scans for the selected number of days",
                Value="1",
                ValueDefault="1",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="protocol",
                Label="Default protocol",
                Description="Method of sending scan files to server",
                Value="HTTPS",
                ValueDefault="HTTPS",
                Type=5,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"SMB\":\"SMB\",\"HTTPS\":\"HTTPS\",\"FTP\":\"FTP\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="share_port",
                Label="SMB port",
                Description="SMB port at which documents will be sent from a printer to server",
                Value="445",
                ValueDefault="445",
                Type=5,
                Position=pos++,
                AdditionalSetting="{\"options\":{\"445\":\"445\",\"139\":\"139\"},\"type\":\"dropdownlist\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="ftp_port",
                Label="FTP port",
                Description="FTP port at which documents will be sent from a printer to server",
                Value="21",
                ValueDefault="21",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="user_client",
                Label="User login",
                Description="Enter the login user, the account must have administrator privileges.",
                Value="",
                ValueDefault="",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="user_password",
                Label="User password",
                Description="Type the password for the specified user.",
                Value="",
                ValueDefault="",
                Type=5,
                Position=pos++,
                AdditionalSetting="{\"type\":\"password\"}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="share_name",
                Label="Share",
                Description="Share \"<install>/www/docupro/protected/skany\" folder\n and enter this folder share name e.g \"skany\".",
                Value="skany",
                ValueDefault="skany",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="obrefen_project_enable",
                Label="Enable projects",
                Description="Enable projects feature",
                Value="0",
                ValueDefault="0",
                Type=6,
                Position=pos++,
                AdditionalSetting=@"{""options"":{""0"":""Off"",""1"":""On"",""2"":""On, allow only active projects""},""type"":""dropdownlist""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="obrefen_project_printonly",
                Label="Print only",
                Description="Hide ask for project ID on login",
                Value="1",
                ValueDefault="1",
                Type=6,
                Position=pos++,
                AdditionalSetting=@"{""options"":{""0"":""Off"",""1"":""On""},""type"":""dropdownlist""}",
                Visible=true,
                Readonly=false
            },
            new AdConfig()
            {
                Name="onedrive_client_id",
                Label="Client Id",
                Description="",
                Value="",
                ValueDefault="",
                Type=7,
                Position=pos++,
                AdditionalSetting="",
                Visible=false,
                Readonly=false
            },
            new AdConfig()
            {
                Name="onedrive_client_secret",
                Label="Client Secret",
                Description="",
                Value="",
                ValueDefault="",
                Type=7,
                Position=pos++,
                AdditionalSetting="",
                Visible=false,
                Readonly=false
            },
            new AdConfig()
            {
                Name="scan_error_timeout",
                Label="Scan errors timeout",
                Description="The system keeps unsent scans for the selected number of days",
                Value="1",
                ValueDefault="1",
                Type=5,
                Position=pos++,
                AdditionalSetting="",
                Visible=false,
                Readonly=true
            }
            };
        /// <summary>
        /// Extra catalogues keyed by module name, with xpressoffice as the only key. The dictionary
        /// uses the default string comparer, so keys match exactly and case-sensitively. These
        /// entries are reconciled only through CheckAndUpdate(string): the parameterless overload
        /// never visits them, and ResetToDefault does not recreate them.
        /// </summary>
        private static Dictionary<string, List<AdConfig>> _modules = new Dictionary<string, List<AdConfig>>() {
            {
                "xpressoffice", new List<AdConfig>()
                {
                    new AdConfig()
                    {
                        // Four of the five entries use Type 201, while fr_license_count uses Type
                        // 0. All five are marked Readonly, but the module overload of
                        // CheckAndUpdate keeps stored values regardless of that flag. So, for
                        // example, a stored xo_status that differs from 1.2 stays as it is while
                        // its label and other metadata are refreshed.
                        Name = "xo_db_version",
                        Label = "DocuOffice - database version",
                        Description = "DocuScan Office wersja bazy danych",
                        Value = "1.2",
                        ValueDefault = "1.2",
                        Type = 201,
                        Position = 0,
                        AdditionalSetting = "",
                        Visible = false,
                        Readonly = true
                    },
                    new AdConfig()
                    {
                        Name = "xo_status",
                        Label = "DocuOffice - status modułu",
                        Description = "DocuOffice - status modułu",
                        Value = "1.2",
                        ValueDefault = "1.2",
                        Type = 201,
                        Position = 0,
                        AdditionalSetting = "",
                        Visible = false,
                        Readonly = true
                    },
                    new AdConfig()
                    {
                        Name = "fr_license_count",
                        Label = "Licencja FineReader",
                        Description = "Liczba strong w licencji FineReader",
                        Value = "0",
                        ValueDefault = "0",
                        Type = 0,
                        Position = 0,
                        AdditionalSetting = "",
                        Visible = false,
                        Readonly = true
                    },
                    new AdConfig()
                    {
                        Name = "xo_authentication",
                        Label = "Sposób logowania do system",
                        Description = "Logowanie do systemu",
                        Value = "1.2",
                        ValueDefault = "1.2",
                        Type = 201,
                        Position = 0,
                        AdditionalSetting = "",
                        Visible = false,
                        Readonly = true
                    },
                    new AdConfig()
                    {
                        Name = "xo_default_destination",
                        Label = "Domyślna destynacja",
                        Description = "Domyślna destynacja",
                        Value = "1.2",
                        ValueDefault = "1.2",
                        Type = 201,
                        Position = 0,
                        AdditionalSetting = "",
                        Visible = false,
                        Readonly = true
                    }
                }
            }
        };
        /// <summary>
        /// Returns the _mainList instance itself. Any addition or change made through it alters the
        /// catalogue that CheckAndUpdate and ResetToDefault read afterwards.
        /// </summary>
        private static List<AdConfig> MainList { get { return _mainList; } }

        /// <summary>
        /// Looks up a module catalogue by exact, case-sensitive key. An unknown name such as
        /// XpressOffice yields a new empty list, so the module overload of CheckAndUpdate does
        /// nothing for it. A null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        private static List<AdConfig> GetModuleList(string module)
        {
            // The empty list is freshly allocated on each miss, so callers can never modify
            // _modules through it.
            if(!_modules.ContainsKey(module))
                return new List<AdConfig>();

            // Returns the stored list itself, so the objects the module overload saves are the
            // catalogue's own instances.
            return _modules[module];
        }

        /// <summary>
        /// sprawdza aktualnosc zmiennych w bazie
        /// </summary>
        internal static void CheckAndUpdate()
        {
            // Model logging is switched off for the whole sweep. Nothing in this method sets it
            // back, so it remains false after the method returns.
            Model.LogEnabled = false;
            // Entries are processed in catalogue order, each with its own lookup and write, and
            // there is no try here. An exception partway through propagates after earlier entries
            // have already been written.
            foreach(AdConfig conf in _mainList)
            {
                // Matching is on Name only. A null result means no stored row carries this name
                // yet.
                AdConfig _c = Model.TryFindUnique(x => x.Name == conf.Name, CacheMode.Refresh);
                // There are three outcomes. A missing row is created. An existing row whose
                // catalogue entry is Readonly gets a full reset, including Value. Any other row
                // gets its metadata refreshed with its stored Value kept. The Readonly flag tested
                // is the catalogue entry's, not the stored row's.
                if(_c==null)
                {
                    // Passes the shared catalogue object itself to Create, the same instance that
                    // ResetToDefault later copies from.
                    Model.Create(conf);
                }
                else if (conf.Readonly)
                {
                    // Every property except Id and Name is forced back to the catalogue. For
                    // example, a stored updStatus changed away from 160 returns to 160 on the next
                    // run. Save is issued only when at least one property actually differed, so an
                    // unchanged row costs just the lookup.
                    if(ResetReadonlyParams(conf, _c))
                        _c.Save();
                }
                else if (UpdateParams(conf, _c))
                    _c.Save();  
            }
        }

        /// <summary>
        /// Replaces every stored configuration row with fresh copies of the main catalogue and
        /// reports whether that happened. An empty table returns false without creating anything,
        /// so first-time seeding is left to CheckAndUpdate. Rows from module catalogues are deleted
        /// along with the rest and are not recreated here; only a later CheckAndUpdate(string)
        /// brings them back.
        /// </summary>
        public static bool ResetToDefault()
        {
            // All rows are loaded into a list first, so the count check and the Delete call work
            // on the same snapshot.
            List<AdConfig> conflist = Model.TryFindAll(CacheMode.Normal).ToList();

            // Zero rows means there is nothing to reset; control falls through to the false at the
            // end.
            if (conflist.Count > 0)
            {
                // Delete and Create share one try, so a failure in either is logged and turned
                // into false instead of propagating to the caller.
                try
                {
                    // Deleting first means the recreated rows never coexist with old rows of the
                    // same Name.
                    Model.Delete(conflist);

                    // Copies of the catalogue entries with Id 0 are passed to Create, so they are
                    // inserted as new rows; the shared instances may carry the Ids (and sessions)
                    // of rows created earlier, which Create would only try to update.
                    Model.Create(_mainList.Select(x => { var c = new AdConfig(); Model.CopyProperties(x, c); c.Id = 0; return c; }).ToList());
                }
                catch(Exception e)
                {
                    // The exception is logged here and not rethrown.
                    log.Error(e);
                    // The caller sees only false; the log is the sole record of which step failed.
                    return false;
                }
                // Reached only when both Delete and Create returned without throwing.
                return true;
            }
            // Reached only for an empty table, in which case nothing was deleted or created.
            return false;
        }

        /// <summary>
        /// Module counterpart of CheckAndUpdate. For each entry of the named catalogue it inserts
        /// missing rows and otherwise refreshes metadata through UpdateParams, so stored Values are
        /// kept even for entries marked Readonly. Unlike the parameterless overload, it leaves
        /// Model.LogEnabled as it is.
        /// </summary>
        internal static void CheckAndUpdate(string module)
        {
            // An unknown or differently cased module name gives an empty list, and the loop body
            // never runs.
            foreach (AdConfig conf in GetModuleList(module))
            {
                // The lookup runs by Name over all stored rows, so a module entry whose name
                // equalled a main-catalogue name would be treated as already present.
                AdConfig _c = Model.TryFindUnique(x => x.Name == conf.Name, CacheMode.Refresh);
                // A null result means this module option has no stored row yet.
                if (_c == null)
                {
                    // Missing rows are written by calling Save on the catalogue object itself, not
                    // through Model.Create as the main overload does.
                    conf.Save();
                }
                else if (UpdateParams(conf, _c))
                    _c.Save();
            }
        }

        /// <summary>
        /// Uzupełnia atrybuty danego rekordu konfiguracji wartościami z zmiennej globalnej
        /// </summary>
        /// <returns>true - jesli zaktualizowano</returns>
        private static bool UpdateParams(AdConfig conf1, AdConfig conf2)
        {
            // Set to true at the first differing property and never reset. The caller uses the
            // result only to decide whether to Save.
            bool update = false;

            // Id keeps the stored row's identity, Name is the lookup key and already equal, and
            // Value is left out so edited values survive. Traced: catalogue port_server (Label
            // Server port, Value 8181) against a row with Label Port and Value 9090 updates Label
            // only, keeps 9090, and returns true.
            string[] skipParams = new string[]
            {
                "Id", "Name", "Value"
            };

            // Properties come from conf2's runtime type and are read from both objects by
            // reflection. Any property outside the skip list whose values differ must have a
            // public setter, or SetValue throws.
            PropertyInfo[] pis = conf2.GetType().GetProperties();

            // Every public property not skipped is compared, whatever AdConfig declares, so a
            // property added to AdConfig is picked up here without changes.
            foreach (PropertyInfo pi in pis)
            {

                // The skip test is an exact, case-sensitive match against the names listed above.
                if (skipParams.Contains(pi.Name))
                    continue;

                // The catalogue value, boxed if it is a value type.
                object val1 = pi.GetValue(conf1, null);
                // The stored row's current value for the same property.
                object val2 = pi.GetValue(conf2, null);
                // object.Equals compares boxed value types and strings by content and treats two
                // nulls as equal. For example, a Position of 4 on both sides counts as unchanged.
                if (!object.Equals(val1, val2))
                {
                    // One Info line per changed property, so a single option can log several lines
                    // in one run.
                    log.Info(String.Format("Aktualizacja {0} opcji {1}", pi.Name, conf1.Name));
                    // Copies from the catalogue object onto the stored one; conf1 is only read,
                    // never written.
                    pi.SetValue(conf2, pi.GetValue(conf1, null), null);
                    // Stays true for the rest of the loop even if later properties match.
                    update = true;                    
                }
            }
            // False means the stored row already matched the catalogue in every compared property,
            // so the caller issues no Save.
            return update;
        }

        /// <summary>
        /// Same comparison loop as UpdateParams, but Value is not skipped, so the stored row is
        /// brought fully back to the catalogue apart from Id and Name. Traced: a stored
        /// generator_email_logs with Value x and a matching label comes back with Value brak, and
        /// the method returns true.
        /// </summary>
        private static bool ResetReadonlyParams(AdConfig conf1, AdConfig conf2)
        {
            // True once any non-skipped property had to be overwritten.
            bool update = false;

            // Only Id and Name are protected. Removing Id from this list would copy the catalogue
            // object's Id onto the stored row whenever the two differ.
            string[] skipParams = new string[]
            {
                "Id", "Name"
            };

            // Properties are again taken from conf2's runtime type and applied to both objects.
            PropertyInfo[] pis = conf2.GetType().GetProperties();

            // The loop covers the same properties as UpdateParams, plus Value.
            foreach (PropertyInfo pi in pis)
            {
                // The same exact, case-sensitive skip test as in UpdateParams.
                if (skipParams.Contains(pi.Name))
                    continue;

                // The catalogue's value; for db_version this is the version string computed at
                // type initialisation.
                object val1 = pi.GetValue(conf1, null);
                // The stored value, which an earlier edit or run may have changed.
                object val2 = pi.GetValue(conf2, null);
                // The same equality rule as in UpdateParams: content comparison for strings and
                // boxed values, and null equals null.
                if (!object.Equals(val1, val2))
                {
                    // The log line uses the same wording as UpdateParams, so it does not show
                    // which of the two methods made the change.
                    log.Info(String.Format("Aktualizacja {0} opcji {1}", pi.Name, conf1.Name));
                    // Overwrites the stored property, Value included, with the catalogue's.
                    pi.SetValue(conf2, pi.GetValue(conf1, null), null);
                    // Marks the row for saving by the caller.
                    update = true;
                }
            }
            // The result decides whether the parameterless CheckAndUpdate calls Save on the stored
            // row.
            return update;
        }
    }
}
