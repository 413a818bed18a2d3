/*
 * Configuration groups; SYSTEM is 0 and the others count up to SMTP at 4.
 */
namespace MeltaVex.Domain {
	public enum ConfigType : int {
		SYSTEM = 0,
		DEVICES,
		LDAP,
		DOCUFLOW,
		SMTP
	}
}
