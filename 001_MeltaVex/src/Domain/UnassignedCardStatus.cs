/*
 * Status of an unassigned card: New at 0, then Assigned at 1.
 */
namespace MeltaVex.Domain {
	public enum UnassignedCardStatus : int {
		New = 0,
		Assigned = 1
	}
}
