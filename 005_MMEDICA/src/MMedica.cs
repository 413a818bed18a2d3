/*
 * Runs license operations in a native library that is loaded at run time from the assembly's
 * folder. Each public operation loads the library, looks up one exported function by name, wraps
 * its address in a matching delegate, calls it, and then unloads the library in a finally block,
 * so no handle stays open between calls. Failures to load, find or call the function are caught,
 * written to the console and turned into the status byte 255. CRole can also fail earlier, while
 * reading its XML file before its try block, and that exception reaches the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;

namespace MMEDICA
{
    internal class MMedica : IDisposable
    {
        /// <summary>
        /// Checks a license through the native CheckLicense export and returns its status byte,
        /// with number set by the native side. If the call never happens, number stays 0 and the
        /// result is 255.
        /// </summary>
        public byte CLicense(string dbAlias, string login, string password, string modul, out int number)
        {
            number = 0;
            // LoadLibrary returns IntPtr.Zero on failure, and the try block turns that into an
            // exception so the catch maps it to 255.
            this.dllHandle = MMedica.LoadLibrary(Path.Combine(MMedica.AssemblyDirectory, "mmPartners.dll"));
            byte result;
            try
            {
                if (this.dllHandle == IntPtr.Zero)
                {
                    throw new Exception("Can't load mmPartners");
                }
                IntPtr procAddress = MMedica.GetProcAddress(this.dllHandle, "CheckLicense");
                if (procAddress == IntPtr.Zero)
                {
                    throw new Exception("Can't find CheckLicense function");
                }
                // The delegate type fixes the calling convention and string marshaling, so it must
                // match the native export's signature exactly.
                this.checkLicense = (Marshal.GetDelegateForFunctionPointer(procAddress, typeof(MMedica.CheckLicense)) as MMedica.CheckLicense);
                result = this.checkLicense(dbAlias, login, password, modul, out number);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                result = byte.MaxValue;
            }
            finally
            {
                // The finally runs on success and on failure alike. It forces a collection, waits
                // for finalizers, then unloads the library and clears the handle, so the next call
                // starts with the library unloaded.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                MMedica.FreeLibrary(this.dllHandle);
                this.dllHandle = IntPtr.Zero;
                this.createRole = null;
            }
            return result;
        }

        /// <summary>
        /// Reads an XML license file from the assembly's folder and packs it, with the alias and
        /// password, into TServiceData. That struct goes to the native CreateRole export, which
        /// fills login. Returns the native status, or 255 if loading, lookup or the call fails.
        /// </summary>
        public byte CRole(string dbAlias, string licenseFile, string password, out string login)
        {
            login = "";
            // This runs before the try, so a missing or malformed file throws out of this method
            // instead of producing 255.
            string licenseXml = MMedica.GetXMLAsString(Path.Combine(MMedica.AssemblyDirectory, licenseFile));
            MMedica.TServiceData serviceData = default(MMedica.TServiceData);
            serviceData.DBAlias = dbAlias;
            serviceData.LicKey = licenseXml;
            serviceData.Pass = password;
            this.dllHandle = MMedica.LoadLibrary(Path.Combine(MMedica.AssemblyDirectory, "mmPartners.dll"));
            byte result;
            try
            {
                if (this.dllHandle == IntPtr.Zero)
                {
                    throw new Exception("Can't load mmPartners");
                }
                IntPtr procAddress = MMedica.GetProcAddress(this.dllHandle, "CreateRole");
                if (procAddress == IntPtr.Zero)
                {
                    throw new Exception("Can't find CreateRole function");
                }
                this.createRole = (Marshal.GetDelegateForFunctionPointer(procAddress, typeof(MMedica.CreateRole)) as MMedica.CreateRole);
                // serviceData is passed by reference, so the native side receives a pointer to the
                // three packed string pointers.
                result = this.createRole(ref serviceData, out login);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                result = byte.MaxValue;
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                MMedica.FreeLibrary(this.dllHandle);
                this.dllHandle = IntPtr.Zero;
                this.createRole = null;
            }
            return result;
        }

        /// <summary>
        /// Loads the file into an XmlDocument and writes it back out as a single string, so the
        /// native side gets the XML text rather than a path. Throws if the file is absent, and Load
        /// throws on malformed XML.
        /// </summary>
        private static string GetXMLAsString(string xmlFile)
        {
            XmlDocument xmlDocument = new XmlDocument();
            if (!File.Exists(xmlFile))
            {
                throw new Exception("Plik nie istnieje");
            }
            xmlDocument.Load(xmlFile);
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            xmlDocument.WriteTo(xmlWriter);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Directory of the calling assembly, derived from its CodeBase URI. The path is unescaped,
        /// so %20 becomes a space, and then only the directory part is kept.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder uriBuilder = new UriBuilder(Assembly.GetCallingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes repeated calls do nothing. The stream is disposed only when
        /// disposing is true, but the field is cleared in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    if (this._resource != null)
                    {
                        this._resource.Dispose();
                    }
                    Console.WriteLine("Object disposed.");
                }
                this._resource = null;
                this._disposed = true;
            }
        }

        ~MMedica()
        {
            this.Dispose();
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Handle of the loaded library. It is set during a CLicense or CRole call and reset to
        /// zero in their finally blocks.
        /// </summary>
        private IntPtr dllHandle = IntPtr.Zero;

        private MMedica.CreateRole createRole;

        private MMedica.CheckLicense checkLicense;

        private Stream _resource;

        private bool _disposed;

        /// <summary>
        /// Each parameter's LPStr attribute overrides the delegate's Unicode CharSet, so the
        /// strings are marshaled as null-terminated ANSI strings. The byte return is the status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate byte CheckLicense([MarshalAs(UnmanagedType.LPStr)] string dbAlias, [MarshalAs(UnmanagedType.LPStr)] string login, [MarshalAs(UnmanagedType.LPStr)] string password, [MarshalAs(UnmanagedType.LPStr)] string modul, out int number);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate byte CreateRole(ref MMedica.TServiceData serviceData, [MarshalAs(UnmanagedType.LPStr)] out string login);

        /// <summary>
        /// Sequential layout with Pack = 1 gives three string pointers in declaration order. The
        /// native side reads this as a fixed layout, so the fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TServiceData
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string DBAlias;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LicKey;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Pass;
        }
    }
}
