namespace MeltaVex.Domain {

	/// <summary>
	/// Stav úlohu ke zpracování. Příchozí a odchozí soubory.
	/// </summary>
	public enum StatusError : int {
		/// <summary>
		/// The values rise with severity, from 0 for OK to 2 for Error.
		/// </summary>
		OK = 0,
		Warning = 1,
		Error = 2
	}
}
