namespace MeltaVex.Domain {
	/// <summary>
	/// Typ účtované úlohy.
	/// </summary>
	public enum BillingType : int {
		/// <summary>
		/// Nepatří do oficiálních Print, Copy, Scan, Fax.
		/// </summary>
		Other = 0,

		/// <summary>
		/// Tisk dokumentu.
		/// </summary>
		Print,

		/// <summary>
		/// Kopírování.
		/// </summary>
		Copy,

		/// <summary>
		/// Naskenování dokumentu.
		/// </summary>
		Scan,

		/// <summary>
		/// Faxování.
		/// </summary>
		Fax,

		/// <summary>
		/// Vlastní, pouze k DocuOfficu, modul 4 importuje - definuje se v AD_JOB.BILLING_COUNT.
		/// </summary>
		PrintExt = 99
	}
}
