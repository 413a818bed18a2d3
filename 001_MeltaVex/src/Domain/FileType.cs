/*
 * File kinds; codes 0 to 3 and DELETE at 99 equal the matching StatusType values.
 */
namespace MeltaVex.Domain {
	public enum FileType : int {
		Other = 0,
		NEW = 1,
		HISTORY = 2,
		TEMPLATE = 3,
		DELETE = 99
	}
}
