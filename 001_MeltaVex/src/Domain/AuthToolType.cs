/*
 * Authentication tool kinds; UNKNOWN at 0 is the default of an uninitialized value.
 */
namespace MeltaVex.Domain {
	public enum AuthToolType {
		UNKNOWN = 0,
		PIN = 1,
		CARD = 2,
		PUK = 3,
		LDAP = 4
	}
}
