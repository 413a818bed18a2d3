/*
 * Five byte-sized cache modes, numbered implicitly from Ignore at 0 to Refresh at 4.
 */
namespace MeltaVex {
	public enum CacheMode : byte {
		Ignore, Put, Get, Normal, Refresh
	}
}
