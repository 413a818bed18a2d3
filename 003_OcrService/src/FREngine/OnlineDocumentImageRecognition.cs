/*
 * Declares, for COM interop, the engine interfaces and enums that the OCR service calls. The
 * service gets an IEngine from EngineLoader and creates a document, processing parameters and PDF
 * export parameters from it. It configures those through the nested getters and passes them to the
 * document's Process and Export calls. Each interface carries ComImport, a Guid and
 * TypeIdentifier, so it matches the same-named type in another assembly by identity, not by the
 * assembly it was declared in. Each enum carries its numbers explicitly because its values cross
 * into native code as plain ints.
 */
using System;
using System.Runtime.InteropServices;
using FREngine;

namespace FREngine
{
	/// <summary>
	/// The DispId values are the member ids used when these methods are called through IDispatch.
	/// The interface lists only the four engine members the service uses.
	/// </summary>
	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001031-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface IEngine
	{
		[System.Runtime.InteropServices.DispId(19)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		DocumentProcessingParams CreateDocumentProcessingParams();

		[System.Runtime.InteropServices.DispId(34)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		PDFExportParams CreatePDFExportParams();

		[System.Runtime.InteropServices.DispId(56)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FRDocument CreateFRDocument();

		[System.Runtime.InteropServices.DispId(94)]
		void LoadPredefinedProfile([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ProfileName);
	}

	/// <summary>
	/// The interfaces below are declared the same way, again with only the members this service
	/// calls; their methods take the table slots in declaration order.
	/// </summary>
	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001101-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface FRDocument
	{
		/// <summary>
		/// The service passes null for both PrepareMode and PageIndices. They are typed as object
		/// and marshalled as interface pointers.
		/// </summary>
		void AddImageFile([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ImageFileName, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] object PrepareMode, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] object PageIndices);

		void Process([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] DocumentProcessingParams ProcessingParams);

		/// <summary>
		/// The export format travels as the enum's int value. ExportParams is untyped, and the
		/// service passes a PDFExportParams here.
		/// </summary>
		void Export([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, FileExportFormatEnum ExportFormat, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] object ExportParams);

		/// <summary>
		/// The service calls this in a finally block before unloading the engine.
		/// </summary>
		void Close();
	}

	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001102-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface DocumentProcessingParams
	{
		/// <summary>
		/// The service changes recognizer settings through this getter chain and then passes only
		/// the outer DocumentProcessingParams to Process. It therefore relies on the getters
		/// reaching the parameters that object holds.
		/// </summary>
		PageProcessingParams PageProcessingParams { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
	}

	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001103-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface PageProcessingParams
	{
		RecognizerParams RecognizerParams { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
	}

	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001104-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface RecognizerParams
	{
		/// <summary>
		/// Takes a comma-separated language list as one string. The service passes
		/// "Polish,English".
		/// </summary>
		void SetPredefinedTextLanguage([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string LanguageName);

		/// <summary>
		/// The service sets this to TSPV_No alongside its fixed language list.
		/// </summary>
		ThreeStatePropertyValueEnum LanguageDetectionMode { get; set; }
	}

	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001105-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface PDFExportParams
	{
		PDFFeatures PDFFeatures { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }

		/// <summary>
		/// The service sets MRC_Disable.
		/// </summary>
		PDFMRCModeEnum MRCMode { get; set; }
	}

	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("12001106-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeIdentifier]
	public interface PDFFeatures
	{
		/// <summary>
		/// The service sets PVN_Version14.
		/// </summary>
		PDFVersionEnum PDFVersion { get; set; }
	}

	/// <summary>
	/// These numbers reach the engine unchanged, so they must stay equal to the engine's own
	/// values. The service uses only FEF_PDF.
	/// </summary>
	[System.Runtime.InteropServices.TypeIdentifier("12000000-0000-1056-976e-008048d53ae3", "FREngine.FileExportFormatEnum")]
	public enum FileExportFormatEnum : int
	{
		FEF_RTF = 0,
		FEF_HTMLVersion10Defaults = 1,
		FEF_HTMLUnicodeDefaults = 2,
		FEF_XLS = 3,
		FEF_PDF = 4,
		FEF_TextVersion10Defaults = 5,
		FEF_TextUnicodeDefaults = 6,
		FEF_XML = 7,
		FEF_DOCX = 8,
		FEF_XLSX = 9,
		FEF_PPTX = 10,
		FEF_ALTO = 11,
		FEF_EPUB = 12,
		FEF_FB2 = 13,
		FEF_ODT = 14,
		FEF_XPS = 15,
	}

	/// <summary>
	/// TSPV_Yes is 0, so an unassigned variable of this enum reads as Yes, not Auto.
	/// </summary>
	[System.Runtime.InteropServices.TypeIdentifier("12000000-0000-1056-976e-008048d53ae3", "FREngine.ThreeStatePropertyValueEnum")]
	public enum ThreeStatePropertyValueEnum : int
	{
		TSPV_Yes = 0,
		TSPV_No = 1,
		TSPV_Auto = 2,
	}

	[System.Runtime.InteropServices.TypeIdentifier("12000000-0000-1056-976e-008048d53ae3", "FREngine.PDFMRCModeEnum")]
	public enum PDFMRCModeEnum : int
	{
		/// <summary>
		/// MRC_Auto is 0 and is therefore this enum's default value.
		/// </summary>
		MRC_Auto = 0,
		MRC_Always = 1,
		MRC_Disable = 2,
	}

	[System.Runtime.InteropServices.TypeIdentifier("12000000-0000-1056-976e-008048d53ae3", "FREngine.PDFVersionEnum")]
	public enum PDFVersionEnum : int
	{
		/// <summary>
		/// The numbering starts at 1 and skips 2. Keep these exact values and do not renumber the
		/// enum.
		/// </summary>
		PVN_Auto = 1,
		PVN_Version13 = 3,
		PVN_Version14 = 4,
		PVN_Version15 = 5,
		PVN_Version16 = 6,
		PVN_Version17 = 7,
		PVN_Version20 = 8,
	}
}
