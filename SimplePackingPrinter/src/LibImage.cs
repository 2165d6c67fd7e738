/*
 * Loads the native image-manager library at runtime with dlopen and binds its install and
 * uninstall entry points to managed delegates through dlsym. The static constructor does this
 * binding once, before the first call to InstallImage or UninstallImage. Each wrapper then calls
 * its delegate and traces the int it returns.
 */
using System;
using System.Runtime.InteropServices;
namespace SimplePackingPrinter
{
    /// <summary>
    /// Wrapper for libimage.so library (Intermec Image Manager)
    /// </summary>
    internal static class LibImage
    {
        /// <summary>
        /// This dlopen flag resolves all of the library's symbols at load time, not on first call.
        /// </summary>
        const int RTLD_NOW = 2;
        [DllImport(@"/lib/libdl-2.10.1.so")]
        static extern IntPtr dlopen(string filename, int flags);
        [DllImport(@"/lib/libdl-2.10.1.so")]
        static extern IntPtr dlclose(IntPtr handle);
      
        [DllImport(@"/lib/libdl-2.10.1.so")]
        static extern IntPtr dlsym(IntPtr handle, string symbol);             

        /// <summary>
        /// Both native functions have this shape: a file path goes in and an int status comes out.
        /// </summary>
        delegate int imgManageImageDelegate(string filePath);

        static readonly imgManageImageDelegate uninstallImage;
        static readonly imgManageImageDelegate installImage;

        static LibImage()
        {
            IntPtr lib = dlopen("/system/usr/lib/libimage.so.0.0.0", RTLD_NOW);
            if (lib != IntPtr.Zero)
            {
                BSLogs.Logger.Trace("libimage.so loaded");

                // Each symbol is looked up on its own, so a missing install entry point still
                // leaves uninstall bound.
                IntPtr symbol = dlsym(lib, "imgInstallImage");
                if (symbol != IntPtr.Zero)
                {
                    LibImage.installImage = (imgManageImageDelegate)Marshal.GetDelegateForFunctionPointer(symbol, typeof(imgManageImageDelegate));
                    BSLogs.Logger.Trace("imgInstallImage initialized");
                }
                else BSLogs.Logger.Error("Can't find imgInstallImage in libimage.so");

                symbol = dlsym(lib, "imgUninstallImage");
                if (symbol != IntPtr.Zero)
                {
                    LibImage.uninstallImage = (imgManageImageDelegate)Marshal.GetDelegateForFunctionPointer(symbol, typeof(imgManageImageDelegate));
                    BSLogs.Logger.Trace("imgUninstallImage initialized");
                }
                else BSLogs.Logger.Error("Can't find imgUninstallImage in libimage.so");

                // The library stays loaded: the delegates point into it.
            }
            else BSLogs.Logger.Error("Can't load libimage.so");
        }        

        public static void UninstallImage(string fileName)
        {
            // The native result is only written to the trace log; the method returns nothing to
            // its caller.
            BSLogs.Logger.Trace(string.Format("Uninstalling image {0} result {1}", fileName, uninstallImage(fileName)));
        }

        public static void InstallImage(string fileName)
        {
            BSLogs.Logger.Trace(string.Format("Installing image {0} result {1}", fileName, installImage(fileName)));
        }        
    }
}
