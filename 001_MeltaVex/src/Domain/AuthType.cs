/*
 * Short-valued authentication modes; PIN is 0, so it is the default value.
 */
namespace MeltaVex.Domain {
	public enum AuthType : short {
		PIN = 0,
		AD = 1,
		OFF = 2
	}
}
