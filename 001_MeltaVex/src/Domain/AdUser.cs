using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MeltaVex.Domain
{
    /// <summary>
    /// User account with login, alias and e-mail lookups, device print permission checks and
    /// deactivation of accounts from the directory.
    /// </summary>
    public class AdUser : Model<AdUser>
    {
        /// <summary>
        /// Only this constructor sets Language to "pl"; the login constructor leaves it null but
        /// sets Active to true.
        /// </summary>
        public AdUser()
        {
            FwFiles = new List<FwFile>();
            AdJobs = new List<AdJob>();
            AdAuthTool = new List<AdAuthTool>();
            Language = "pl";
        }

        public AdUser(String login)
        {
            Login = login;
            Active = true;
            FwFiles = new List<FwFile>();
            AdJobs = new List<AdJob>();
            AdAuthTool = new List<AdAuthTool>();
        }

        /// <summary>
        /// Identyfikator grupy
        /// </summary>
        public virtual int IdUserGroup { get; set; }

        /// <summary>
        /// Hasło użytkownika do Samby (pass)
        /// </summary>
        public virtual string SmbPass { get; set; }

        /// <summary>
        /// Hasło używane do wejścia w tryb administracji poprzez identyfikację użytkownika
        /// </summary>
        public virtual string Pin { get; set; }

        /// <summary>
        /// Status użytkownika w Samba
        /// </summary>
        public virtual short SmbStatus { get; set; }

        /// <summary>
        /// Adres email użytkownika
        /// </summary>
        public virtual string Email { get; set; }

        /// <summary>
        /// Imie użytkownika
        /// </summary>
        public virtual string Firstname { get; set; }

        /// <summary>
        /// Nazwisko użytkownika
        /// </summary>
        public virtual string Lastname { get; set; }

        /// <summary>
        /// Nazwa podzbioru rekordów w ramach Active Directory
        /// </summary>
        public virtual string Login { get; set; }

        /// <summary>
        /// Status LDAP Użytkownika (Obsługa Active Directory)
        /// </summary>
        public virtual short LdapStatus { get; set; }

        /// <summary>
        /// Login użytkownika do Samby (user)
        /// </summary>
        public virtual string SmbLogin { get; set; }

        /// <summary>
        /// Pole przypisujące katolog kożystanie serwera Samba
        /// </summary>
        public virtual string SmbHomedir { get; set; }

        /// <summary>
        /// Informuje czy użytkownik jest aktywny i wyświetlany w programie
        /// </summary>
        public virtual bool Active { get; set; }

        /// <summary>
        /// Numer karty do Autentykacji
        /// </summary>
        public virtual string Card { get; set; }

        public virtual string Param1 { get; set; }

        /// <summary>
        /// Rola administratora 1 Root; 2 Produkcja; 3 Obsługa/Odbiór; 4 Przyjmowanie; 5 SmartOffice2
        /// </summary>
        public virtual short Role { get; set; }

        /// <summary>
        /// Hasło 
        /// </summary>
        public virtual string Password { get; set; }

        /// <summary>
        /// Returns the shared placeholder user, creating it when the lookup throws; the new record
        /// is inactive, in group 1 with role 7.
        /// </summary>
        public static AdUser GetDefault()
        {
            AdUser user = new AdUser
            {
                Login = "unknown",
                Firstname = "unknown",
                Lastname = "unknown",
                Active = false,
                IdUserGroup = 1,
                Role = 7
            };

            try
            {
                // Any exception from FindFirst, not only a missing record, leads to creating
                // another placeholder user.
                return FindFirst(x => x.Login == "unknown" && x.Firstname == "unknown" && x.Lastname == "unknown", CacheMode.Refresh);
            }
            catch
            {
                log.Warn("Defualt user not found, creating new one!");
                return Create(user);
            }
        }

        /// <summary>
        /// sprawdza czy user pobierany jest z przekierowania
        /// </summary>
        /// <returns></returns>
        public virtual Boolean isFromAlias()
        {
            // Alias is set only by GetFromAlias, so a user loaded directly by login reports false
            // here.
            return !String.IsNullOrEmpty(Alias);
        }

        /// <summary>
        /// Token potrzebny w celu dostępu do API
        /// </summary>
        public virtual string Token { get; set; }

        /// <summary>
        /// Czas przedawnienia tokena api
        /// </summary>
        public virtual DateTime TokenExpire { get; set; }

        /// <summary>
        /// Czas logowania
        /// </summary>
        public virtual DateTime LastLoginTime { get; set; }

        /// <summary>
        /// Zwraca użytkownika o podanym loginie oraz aktywnym statusie
        /// </summary>
        /// <param name="Login">login użytkownika</param>
        /// <param name="cache">Czy używać cache'a</param>
        /// <returns></returns>
        public static AdUser Get(string Login, CacheMode cache = CacheMode.Normal)
        {
            // The login match ignores case because both the column and the parameter are
            // lowercased; Login must not be null.
            var session = NHelper.GetSession();
            AdUser row;
            var q = session.CreateSQLQuery(@"SELECT DISTINCT u.* FROM ad_user as u WHERE LOWER(u.login) = :login AND active = true")
                                   .AddEntity(typeof(AdUser))
                                   .SetParameter("login", Login.ToLowerInvariant());
            if (cache != CacheMode.Normal) q = SetCacheMode(q, cache);
            // The session is shared, so queries on it are serialized by locking the session
            // object.
            lock (session)
            {
                // UniqueResult throws if more than one active user has the same login in any
                // letter case.
                row = q.UniqueResult<AdUser>();
            }

            //sprawdzamy dodatkowo czy nie został przeanemowany obeclny użytkownik
            if (row == null)
            {
                // The alias fallback runs only when no active user has this login, and its result
                // is accepted only if that user is active.
                AdUser user = GetFromAlias(Login, cache);

                if (user != null && user.Active)
                {
                    row = user;
                }
            }

            return row;
        }


        /// <summary>
        /// Several active users may share an e-mail; SetMaxResults(1) and FirstOrDefault keep just
        /// one without defining which.
        /// </summary>
        public static AdUser GetByEmail(string email, CacheMode cache = CacheMode.Normal)
        {
            var session = NHelper.GetSession();
            AdUser row = null;
            var q = session.CreateSQLQuery(@"SELECT DISTINCT u.* FROM ad_user as u WHERE LOWER(u.email) = :email AND active = true")
                                   .AddEntity(typeof(AdUser))
                                   .SetParameter("email", email.ToLowerInvariant())
                                   .SetMaxResults(1);
            if (cache != CacheMode.Normal) q = SetCacheMode(q, cache);
            lock (session)
            {
                var rows = q.List<AdUser>();
                if (rows != null)
                {
                    row = rows.FirstOrDefault();
                }
            }
            return row;
        }


        /// <summary>
        /// Zwraca użytkownika na podstawie aliasu
        /// </summary>
        /// <param name="Login"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        private static AdUser GetFromAlias(string Login, CacheMode cache)
        {
            // Loads the alias row and returns the user it points to, with Alias set to the login
            // as typed, so callers keep what the user entered.
            var session = NHelper.GetSession();

            var q = session.CreateSQLQuery(@"SELECT DISTINCT u.* FROM ad_user_alias as u WHERE LOWER(u.login) = :login")
                    .AddEntity(typeof(AdUserAlias))
                    .SetParameter("login", Login.ToLowerInvariant());
            
            if (cache != CacheMode.Normal)
            {
                q = SetCacheMode(q, cache);
            }
            lock (session)
            {
                AdUserAlias aliasUser = q.UniqueResult<AdUserAlias>();

                if (aliasUser != null && aliasUser.User != null) {
                    //mimo aliasu zozstawiamy cały czas login podany przez użytkownika
                    aliasUser.User.Alias = Login;
                    return aliasUser.User;
                }
            }

            return null;
        }

        /// <summary>
        /// Zwraca użytkownika o podanym loginie oraz nieaktywnym statusie
        /// </summary>
        /// <param name="Login"></param>
        /// <param name="cache"></param>
        /// <returns>Zwraca nulla jeżeli nie znaleziono rekordu</returns>
        public static AdUser GetInactive(string Login, CacheMode cache = CacheMode.Normal)
        {
            // Several inactive rows with this login are tolerated; the first is taken. The cache
            // argument is passed only to the alias fallback.
            var session = NHelper.GetSession();

            AdUser row;
            var q = session.CreateSQLQuery(@"SELECT DISTINCT u.* FROM ad_user as u WHERE LOWER(u.login) = :login AND active = false")
                                   .AddEntity(typeof(AdUser))
                                   .SetParameter("login", Login.ToLowerInvariant());
            lock (session)
            {
                row = q.List<AdUser>().FirstOrDefault();
            }

            //sprawdzamy dodatkowo czy nie został przeanemowany obeclny użytkownik
            if ( row == null)
            {
                // The alias result is returned whether or not that user is active, unlike in Get.
                row = GetFromAlias(Login, cache);
            }

            return row;
        }

        /// <summary>
        /// Metoda potrzebna do pobierania użytkownika oprogamowania za webprint etc. 
        /// </summary>
        /// <returns></returns>
        public static AdUser GetServiceUser()
        {
            // Returns null when no active user with this login or alias exists.
            return AdUser.Get("DocuService");
        }

        /// <summary>
        /// Sprawdzanie czy użytkownik ma uprawnienia do wydruku na zadanej maszynie
        /// </summary>
        /// <param name="DeviceId"></param>
        /// <returns></returns>
        public virtual bool CanPrint(int DeviceId)
        {
            // True only if both user and device are active and the user's group is linked to the
            // device's group; the cache is bypassed so permission changes apply at once.
            var session = NHelper.GetSession();

            AdUser u;
            lock (session)
            {
                u=session.CreateSQLQuery(@"select DISTINCT u.* 
                from ad_user as u, ad_device as d, ad_device_group as dg, ad_user_group as ug, ad_user_device_group as udg 
                where u.active = true and u.id_user_group = ug.id and ug.id = udg.id_user_group and dg.id = udg.id_device_group and d.id_device_group = dg.id and d.active = 1 
                and d.id = :deviceId and u.id = :id and u.active = true")
                .AddEntity(typeof(AdUser))
                .SetParameter("deviceId", DeviceId)
                .SetParameter("id", this.Id)
                .SetCacheMode(NHibernate.CacheMode.Ignore)
                .List<AdUser>()
                .ToList()
                .FirstOrDefault();
            }



            return u != null;
        }

        /// <summary>
        /// ids is the list of accounts still present in the directory; every active
        /// directory-sourced user (ldap_status 1) outside it is deactivated, along with the
        /// matching administrator rows.
        /// </summary>
        public static void DeleteLdapUser(List<int> ids)
        {
            var session = NHelper.GetSession();

            int affected = 0;
            int adminAffected = 0;

            lock (session)
            {
                // An empty ids list expands to an invalid IN clause in most databases, so callers
                // need to pass at least one id.
                affected = session.CreateSQLQuery(@"UPDATE ad_user SET active=false WHERE id not in (:ids) and ldap_status = 1 and active = true;")
                .SetParameterList("ids", ids)
                .ExecuteUpdate();
                adminAffected = session.CreateSQLQuery(@"UPDATE ad_administrator as ad
                        SET active = 0
                        FROM ad_user as au
                        WHERE au.id = ad.id_user and au.id not in (:ids) and au.ldap_status = 1;")
            .SetParameterList("ids", ids)
            .ExecuteUpdate();
            }

            log.InfoFormat("Deactivated {0} users from ldap", affected);
            log.InfoFormat("Deactivated {0} administrators from ldap", adminAffected);
        }

        //dodałem zeby się obeszło bez joinowania
        public virtual AdUserGroup UserGroup { get; set; }
        public virtual IList<FwFile> FwFiles { get; set; }
        public virtual IList<AdJob> AdJobs { get; set; }
        public virtual IList<AdAuthTool> AdAuthTool { get; set; }

        public virtual IList<AdAdministrator> Administrator { get; set; }

        /// <summary>
        /// Default language of user
        /// </summary>
        public virtual string Language { get; set; }

        /// <summary>
        /// visible alias user has login by
        /// </summary>
        public virtual string Alias { get; set; }

        public override string ToString()
        {
            // Appends login and alias to the base text, using empty strings for null values.
            return String.Format("{0} {1} ({2})", base.ToString(), Login ?? String.Empty, Alias ?? String.Empty);
        }
    }
}
