/*
 * Persisted administrator account holding contact details, login, password, account dates, an
 * active flag, pagination, role and a link to an AdUser. The static resetPassword finds the
 * account whose Login equals defaultLogin and sets its Password to the defaultPass constant,
 * saving through the Model base.
 */
using System;

namespace MeltaVex.Domain
{
    public class AdAdministrator : Model<AdAdministrator>
    {
        public const string defaultLogin = "admin";
        public const string defaultPass = "b59c67bf196a4758191e42f76670ceba";

        public virtual string Email { get; set; }

        public virtual string Lastname { get; set; }

        public virtual string Firstname { get; set; }

        public virtual string Login { get; set; }

        public virtual string Password { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime LastLoginTime { get; set; }

        public virtual DateTime PasswordExpiryDate { get; set; }

        public virtual short Active { get; set; }

        public virtual int Pagination { get; set; }

        public virtual short Role { get; set; }

        public virtual AdUser User { get; set; }

        public static void resetPassword()
        {
            AdAdministrator ad = AdAdministrator.FindUnique(x => x.Login == AdAdministrator.defaultLogin);
            // The constant is stored exactly as written; nothing here transforms it before Save.
            ad.Password = defaultPass;
            ad.Save();
        }
    }
}
