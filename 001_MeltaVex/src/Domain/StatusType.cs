/*
 * Job status codes; values 0 to 3 and 99 equal those of FileType, and the rest fill 4 to 15 and
 * 98.
 */
namespace MeltaVex.Domain {
	public enum StatusType : int { //unikátní
		OTHER = 0,
		NEW = 1,
		HISTORY = 2,
		TEMPLATE = 3,
		PRINT = 4,
		COUNT_SUC = 5,
		COUNT_ERR = 6,
		DIRECT = 7,
		CHANGE_OPT = 8,
		REJECTED = 9,
		NOT_SUPPORTED = 10,
		COUNT_OFF = 11,
		PRINT_ERR = 12,
		ENCRYPT = 13,
		CANCEL = 14,
		INVALID_PROJECT = 15,
		UNKNOWN_USER = 98,
		DELETE = 99
	}
}
