namespace MeltaVex.Domain {
	/// <summary>
	/// V pole 'color' se zapisuje number_c, coverage_c, K_SCAN, oficiálně sem patří jen:
	/// number_c: S&amp;W=0, Color=1
	/// </summary>
	public enum BillingColor {
		/// <summary>
		/// These numbers differ from the number_c encoding described in the summary above.
		/// </summary>
		Unrecognized = 0,
		Black_and_White = 1,
		Color = 2
	}
}
