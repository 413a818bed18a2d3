/*
 * File color modes; unknown uses -1, so 0 means grayscale rather than unset.
 */
namespace MeltaVex.Domain {
	public enum FileColorType : int {
		unknown = -1,
		Grayscale = 0,
		Color = 1
	}
}
