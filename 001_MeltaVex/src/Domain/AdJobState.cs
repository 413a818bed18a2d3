using System;


namespace MeltaVex.Domain {
	/// <summary>
	/// Stav joby. Úspěšné stavy mají pozice 10-19, chybové 253-255. 
	/// </summary>
	public enum AdJobState : int {
		/// <summary>
		/// Job has been added to the database.
		/// It will be sent for conversions and data extractions in the next cycle.
		/// </summary>
		New = 0,

		/// <summary>
		/// Job is awaiting the result from odspooler. Either after PDF convertion or 
		/// after receiving module results (skenovací pole).
		/// </summary>
		Pending = 1,

		/// <summary>
		/// Job is being converted.
		/// </summary>
		Convert = 2,

		/// <summary>
		/// Job is being exported to file.
		/// </summary>
		Export = 3,

		/// <summary>
		/// Job processing has finished.
		/// </summary>
		Complete = 10,

		/// <summary>
		/// Job processing has finished, but there were some warnings (i.e. there
		/// were some documents that were not exported).
		/// </summary>
		CompleteWithError = 11,

		/// <summary>
		/// Job processing has finished, but there were some warnings (i.e. there
		/// were some documents that were not exported).
		/// </summary>
		CompleteExportError = 12,

		/// <summary>
		/// Job conversion has finished with error.
		/// </summary>
		ConvertError = 253,

		/// <summary>
		/// Job export has finished with error.
		/// </summary>
		ExportError = 254,

		/// <summary>
		/// Something went wrong.
		/// </summary>
		UnknownError = 255
	}
}
