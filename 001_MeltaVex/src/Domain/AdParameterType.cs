namespace MeltaVex.Domain {
	/// <summary>
	/// Tabulka AD_PARAMETER obsahuje výchozí pole pro isc (Job Ticket) atributy.
	/// Přesněji pole odpovídající MFP rozhraní. Určuje které pole
	/// je definováno u dané šablony AD_TEMPLATE.
	/// <para>Pro naše potřeby nastavuje, které pole se v MFP na šabloně
	/// zobrazí (jakou hodnotu má atribut fieldEmulationMode). Z pole název
	/// se nic nepoužívá.</para>
	/// </summary>
	public enum AdParameterType : int {
		/// <summary>
		/// Device is 1 and ShareTemplate is 2; the stored number decides which kind of field is
		/// shown on the template.
		/// </summary>
		Device = 1,

		//Poskuj u šablony konkrétní hodnotu a ta se přenese do atributu isc
		ShareTemplate = 2
	}
}
