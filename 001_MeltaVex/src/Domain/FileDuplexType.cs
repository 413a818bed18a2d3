/*
 * File duplex modes; unknown is -1, which leaves 0 for single-sided files.
 */
namespace MeltaVex.Domain {
	public enum FileDuplexType : int {
		unknown = -1,
		Oneside = 0,
		Longside = 1,
		Shortside = 2
	}
}
