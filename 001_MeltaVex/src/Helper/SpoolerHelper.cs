using MeltaVex.Domain;

namespace MeltaVex.Helper
{
    /// <summary>
    /// Spool and temp folder paths, read once from configuration when the type is first used.
    /// </summary>
    public class SpoolerHelper
    {
        public SpoolerHelper()
        {
        }

        /// <summary>
        /// директория, в которой будут лежать спул-файлы
        /// у нас всегда одна директория
        /// </summary>
        public static readonly string SpoolerDirectory = AdConfig.Get("spooler_directory");

        public static readonly string TempDirectory = AdConfig.Get("temp_directory");
    }
}
