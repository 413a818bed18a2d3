namespace MeltaVex.Domain {
	/// <summary>
	/// Druh úlohy. Různé aplikace (zámek, email...)
	/// </summary>
	public enum AdJobType : int {
		/// <summary>
		/// Values are explicit and there is no zero member, so a default instance matches no named
		/// type.
		/// </summary>
		Share = 1,
		Mail = 2,
		Pearson = 3,
		Green = 4,
		DocuFaktury = 5,
		Barcode = 6,
		DocuOffice_hotfolder = 7,
		Email = 8,
		Barcode_hotfolder = 9,
		OneDrive = 10,
		Smb = 11,
		DocuOfficeHotFolderEmail = 12,
		DocuOfficeHotEmailEmail = 13
	}
}
