/*
 * Error kinds in two bands: codes 0 to 8, and a separate range starting at 200 for service and
 * engine errors.
 */
namespace MeltaVex.Domain {

	/// <summary>
	/// Error type. 
	/// </summary>
	public enum ERROR_TYPE : short {
		PING = 0,
		DORNENIA_CONNECTION = 1,
		DORNENIA_PARSER = 2,
		SUPPLY_CONNECTION = 3,
		SEND_FILE = 4,
		DELETE_JOB_SERVICE = 5,
		DEVICE_TIME = 6,
		DELETE_JOB = 7,
		DORNENIA_SNMP_MISMATCH = 8,
		LDAP_SERVICE = 200,
		MAIL_SERVICE = 201,
		FR_ENGINE = 202,
		FC_ENGINE = 203
	}
}
