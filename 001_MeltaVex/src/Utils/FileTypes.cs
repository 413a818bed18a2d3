/*
 * Translates file extensions into the MIME types that may be reported for them, using a fixed
 * table keyed by the Extension enum. The string overload normalises an extension and parses it
 * into the enum. TranslateTypes flattens the results for a list of extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaVex.Utils
{
    public class FileTypes
    {
        public enum Extension
        {
            PDF,
            TXT,
            RTF,
            DOCX,
            XLSX,
            PPTX,
            JPG,
            TIFF
        }

        public static readonly Dictionary<Extension, string[]> MimeTypes = new Dictionary<Extension, string[]>()
        {
            {Extension.PDF, new[] {"application/pdf", "application/x-pdf"}},
            {Extension.TXT, new[] {"text/plain"}},
            {Extension.RTF, new[] {"application/rtf", "text/richtext", "text/rtf"}},
            {Extension.DOCX, new[] {"application/vnd.openxmlformats-officedocument.wordprocessingml.document"}},
            {Extension.XLSX, new[] {"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"}},
            {Extension.PPTX, new[] {"application/vnd.openxmlformats-officedocument.presentationml.presentation"}},
            {Extension.JPG, new[] {"image/jpeg", "image/jpg", "application/jpg", "application/x-jpg"}},
            {Extension.TIFF,new [] {"image/tiff"}}

         
        };

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its elements changes the
        /// table. Returns null when the type has no entry.
        /// </summary>
        public static string[] GetMimeType(Extension type)
        {
            if (MimeTypes.ContainsKey(type))
                return MimeTypes[type];

            return null;
        }

        /// <summary>
        /// Strips one leading dot and upper-cases the rest, so ".pdf" and "pdf" both give the two
        /// PDF types. Names outside the enum, such as "jpeg", give null. Enum.TryParse also accepts
        /// numeric text, so "0" maps to PDF.
        /// </summary>
        public static string[] GetMimeType(string extension)
        {
            if (extension.StartsWith("."))
                extension = extension.Substring(1);

            Extension ext;
            if (Enum.TryParse(extension.ToUpper(), out ext))
                return GetMimeType(ext);

            return null;
        }

        /// <summary>
        /// Keeps input order, skips unknown extensions and keeps duplicates, so ["pdf", ".PDF",
        /// "doc"] gives the two PDF types twice.
        /// </summary>
        public static string[] TranslateTypes(string[] extensions)
        {
            var result = new List<string>();

            foreach (var ext in extensions)
            {
                var mimeTypes = GetMimeType(ext);
                if (mimeTypes != null)
                    result.AddRange(mimeTypes);
            }

            return result.ToArray();
        }
    }
}
