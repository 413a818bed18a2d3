using System;
using System.Runtime.InteropServices;
using FREngine;

namespace OcrService
{
    /// <summary>
    /// The base class for engine loader classes
    /// </summary>
    public class EngineLoader : IDisposable
    {
        /// <summary>
        /// Loads the engine module by path, resolves its three exports and initializes the engine;
        /// any failure in between frees the module again before rethrowing.
        /// </summary>
        public EngineLoader(string enginePath)
        {
            string customerProjectId = @"YOUR_CUSTOMER_PROJECT_ID";
            string licensePath = @"";
            string licensePassword = @"";

            // The altered search path makes dependent DLLs resolve from the engine's own folder
            // rather than the process folder.
            dllHandle = LoadLibraryEx(enginePath, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            try
            {
                // A zero handle means the load failed; the catch block still runs FreeLibrary on
                // it before rethrowing.
                if (dllHandle == IntPtr.Zero)
                    throw new Exception("Can't load " + enginePath);

                // All three exports are checked before any is used, so a partly matching DLL is
                // rejected up front.
                IntPtr initializeEngineAddress = GetProcAddress(dllHandle, "InitializeEngine");
                if (initializeEngineAddress == IntPtr.Zero)
                    throw new Exception("Can't find InitializeEngine function");

                IntPtr deinitializeEngineAddress = GetProcAddress(dllHandle, "DeinitializeEngine");
                if (deinitializeEngineAddress == IntPtr.Zero)
                    throw new Exception("Can't find DeinitializeEngine function");

                IntPtr dllCanUnloadNowAddress = GetProcAddress(dllHandle, "DllCanUnloadNow");
                if (dllCanUnloadNowAddress == IntPtr.Zero)
                    throw new Exception("Can't find DllCanUnloadNow function");

                initializeEngine = (InitializeEngine)Marshal.GetDelegateForFunctionPointer(initializeEngineAddress, typeof(InitializeEngine));
                deinitializeEngine = (DeinitializeEngine)Marshal.GetDelegateForFunctionPointer(deinitializeEngineAddress, typeof(DeinitializeEngine));
                dllCanUnloadNow = (DllCanUnloadNow)Marshal.GetDelegateForFunctionPointer(dllCanUnloadNowAddress, typeof(DllCanUnloadNow));

                // The empty data and temp folder strings and the false shared-cores flag are
                // passed as is; on success the engine's interface pointer is written through the
                // ref argument and wrapped here (a ref IEngine comes back null under Mono).
                IntPtr enginePtr = IntPtr.Zero;
                int hr = initializeEngine(customerProjectId, licensePath, licensePassword, "", "", false, ref enginePtr);
                // A failing HRESULT becomes an exception here, so the catch below unloads the
                // module.
                Marshal.ThrowExceptionForHR(hr);
                this.engine = (IEngine)Marshal.GetObjectForIUnknown(enginePtr);
                Marshal.Release(enginePtr);
            }
            catch (Exception)
            {
                // The engine reference is dropped and the collector run twice around pending
                // finalizers, so COM wrappers are released before the module holding their code is
                // freed.
                engine = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                FreeLibrary(dllHandle);
                dllHandle = IntPtr.Zero;
                initializeEngine = null;
                deinitializeEngine = null;
                dllCanUnloadNow = null;

                throw;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the unmanaged resources, which are used by the engine, and then unloads the engine.
        /// </summary>
        public void Dispose()
        {
            // A second call returns here because the engine is already null, so Dispose is safe to
            // repeat.
            if (engine == null)
                return;

            // Same order as in the constructor: release every managed COM wrapper before
            // deinitializing, or wrappers finalized later would call into an unloaded module.
            engine = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // Only the DllCanUnloadNow result is checked below.
            deinitializeEngine();

            int hr = dllCanUnloadNow();
            // The module is freed only when DllCanUnloadNow returns zero; otherwise it stays
            // loaded and only the handle is forgotten.
            if (hr == 0)
                 FreeLibrary(dllHandle);

            dllHandle = IntPtr.Zero;
            initializeEngine    = null;
            deinitializeEngine  = null;
            dllCanUnloadNow     = null;

            // A nonzero result from DllCanUnloadNow throws here, after all fields have already
            // been cleared.
            Marshal.ThrowExceptionForHR(hr);
        }

        #endregion

        /// <summary>
        /// A reference to the engine
        /// </summary>
        public IEngine Engine
        {
            get 
            {
                return engine;
            }
        }
        
        /// <summary>
        /// The engine instance
        /// </summary>
        private IEngine engine = null;

        /// <summary>
        /// Handle of the engine module
        /// </summary>
        private IntPtr dllHandle = IntPtr.Zero;

        #region Engine functions
        
        //! Initialize engine function
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int InitializeEngine(string customerProjectId, string licensePath, string licensePassword, string dataFolder, string tempFolder, bool isSharedCPUCoresMode, ref IntPtr engine);

        //! Deinitialize engine function
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DeinitializeEngine();

        //! Can unload engine function
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllCanUnloadNow();
        
        /// <summary>
        /// Set only after a fully successful load and nulled again on any failure or on Dispose.
        /// </summary>
        private InitializeEngine initializeEngine = null;
        private DeinitializeEngine deinitializeEngine = null;
        private DllCanUnloadNow dllCanUnloadNow = null;

        #endregion
        
        #region Kernel32 Imports
        /// <summary>
        /// Kernel32.LoadLibraryEx is used to load the engine DLL into memory.
        /// </summary>
        /// <param name="dllToLoad">Path to file to load</param>
        /// <param name="reserved">A reserved parameter. Must be NULL.</param>
        /// <param name="flags">Action to take when loading the module. If no flags are specified, the behavior of this function is identical to that of LoadLibrary.</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibraryEx(string dllToLoad, IntPtr reserved, uint flags);

        /// <summary>
        /// Kernel32.GetProcAddress is used to find the address of a function in a loaded DLL. 
        /// </summary>
        /// <param name="hModule">Handle to a module</param>
        /// <param name="procedureName">Name of the procedure whose address is required</param>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
        
        /// <summary>
        /// Kernel32.FreeLibrary is used to release a DLL handle.
        /// </summary>
        /// <param name="hModule">Handle to a module returned by LoadLibraryEx</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Load all symbols of the engine DLL to the current process' memory 
        /// and resolve all inter-module references as if the DLL is being loaded for the first time. 
        /// </summary>
        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008; 
        #endregion
    }
}
