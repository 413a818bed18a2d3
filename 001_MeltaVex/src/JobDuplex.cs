/*
 * Job duplex modes: Unknown 0, then Oneside 1, Longside 2 and Shortside 3.
 */
namespace MeltaVex {
	public enum JobDuplex {
		Unknown = 0,
		Oneside,
		Longside,
		Shortside
	}
}
