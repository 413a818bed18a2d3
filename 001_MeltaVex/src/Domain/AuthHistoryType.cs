namespace MeltaVex.Domain {
	/// <summary>
	/// Historie přihlášení do hotfolderu scan2xerox.
	/// </summary>
	public enum AuthHistoryType : int {
		/// <summary>
		/// The numbers are stored in login history; keep the existing values stable.
		/// </summary>
		NEW = 0,
		ACCESSDENIED = 1,
		LOGIN_CARD = 2,
		LOGIN_PIN = 3,
		LOGIN_AD = 4
	}
}
