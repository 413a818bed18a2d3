namespace MeltaVex.Domain {
	/// <summary>
	/// Nastavení mazání tisknutých úloh.
	/// </summary>
	public enum DeleteType : short {

		/// <summary>
		/// Mazání službou po uplynutí nastaveného času.
		/// </summary>
		SERVICE = 0,

		/// <summary>
		/// Volá se PrintComplete (automaticky po tisku ze spooleru) a znovu, pokud se nepodaří smazat je vytvořen záznam v JOB_DELETE.
		/// </summary>
		LOGIN = 1,

		/// <summary>
		/// Mazání při odhlášení uživatele.
		/// </summary>
		LOGOUT = 2,

		/// <summary>
		/// Mazání při přihlášení i odhlášení.
		/// </summary>
		ALL = 3
	}
}
