/*
 * Supply parameter groups: supplies are 0, trays are 1 and errors are 2.
 */
namespace MeltaVex.Domain {
	public enum SupplyParamType : int {
		Supply = 0,
		Tray = 1,
		Errors = 2
	}
}
