/*
 * Device kinds with fixed integer codes from 0 to 7, with OTHER as the default.
 */
namespace MeltaVex.Domain {
	public enum DeviceType : int { //unikátní
		OTHER = 0,
		OBREFEN_NETWORK_ACCOUNTING = 1,
		OBREFEN_NORMAL = 2,
		CANON = 3,
		SNMP = 4,
		OBREFEN_FIERY = 5,
		HP = 6,
		EPSON = 7
	}
}
