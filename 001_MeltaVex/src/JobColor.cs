namespace MeltaVex {
	/// <summary>
	/// Vlastnost úlohy - barva.
	/// </summary>
	public enum JobColor {
		/// <summary>
		/// Zero is Unknown, so a field that was never set reads as Unknown.
		/// </summary>
		Unknown = 0,
		Grayscale,
		Color
	}
}
