/*
 * Job orientations; Unknown is 0 and DefaultOrientation is 3.
 */
namespace MeltaVex {
	public enum JobOrientation {
		Unknown = 0,
		Portrait,
		Landscape,
		DefaultOrientation
	}
}
