/*
 * Finds the folder of the running assembly and hands back the temporary directory that
 * SpoolerHelper provides.
 */
using MeltaVex.Helper;
using System;
using System.IO;
using System.Reflection;

namespace MeltaVex.Utils
{
    public static class IO
    {
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI whose path is percent-escaped, so it is unescaped before
                // the folder is taken; this keeps spaces and other escaped characters intact.
                UriBuilder uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
            }
        }

        public static string GetTempDirectory()
        {
            return SpoolerHelper.TempDirectory;
        }
    }
}
