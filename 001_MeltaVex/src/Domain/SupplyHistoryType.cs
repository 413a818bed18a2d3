/*
 * Supply history record kinds: toner entries are 0 and device entries are 1.
 */
namespace MeltaVex.Domain {
	public enum SupplyHistoryType : int {
		Toner = 0,
		Device = 1
	}
}
