/*
 * Loads native device libraries through libdl when the class is first used and exposes three of
 * their functions as delegates for installing images and auto-install packages. A delegate stays
 * null when its library or symbol is missing; the failure is only logged, so callers must check
 * for null before invoking.
 */
using BSLogs;
using System;
using System.Runtime.InteropServices;
using BusinessSolutions.Intermec.Gui.Controls;

namespace SimplePackingPrinter
{
	public static class FontManager
	{
		/// <summary>
		/// RTLD_NOW resolves every symbol during dlopen, so a library with unresolved dependencies
		/// fails here rather than later at call time.
		/// </summary>
		private const int RTLD_NOW = 2;

		[DllImport("/lib/libdl-2.10.1.so")]
		private static extern IntPtr dlopen(String filename, Int32 flags);

		[DllImport("/lib/libdl-2.10.1.so")]
		private static extern IntPtr dlclose(IntPtr handle);

		[DllImport("/lib/libdl-2.10.1.so")]
		private static extern IntPtr dlsym(IntPtr handle, String symbol);

		public delegate int imgInstallImageDelegate(string filePath);

		public delegate int wsAutoInstallDelegate(string filePath);

		public delegate int wsAutoUnInstallDelegate(string filePath);

		public static readonly imgInstallImageDelegate InstallImage;
		public static readonly wsAutoInstallDelegate AutoInstall;
		public static readonly wsAutoUnInstallDelegate AutoUninstall;

		static FontManager()
		{
			// The same handle pattern repeats for each library: open, look up symbols, log a
			// missing one. The libraries stay loaded: the delegates point into them.
			IntPtr handle = dlopen("/system/usr/lib/libimage.so.0.0.0", RTLD_NOW);
			if (handle != IntPtr.Zero)
			{
				Logger.Trace("libimage.so loaded");
				var ptr = dlsym(handle, "imgInstallImage");
				if (ptr != IntPtr.Zero)
				{
					// Wraps the native address in a managed delegate with the declared signature;
					// the handle is never closed, since the delegate points into the loaded
					// library.
					InstallImage = (imgInstallImageDelegate)
						Marshal.GetDelegateForFunctionPointer(
							ptr, typeof(imgInstallImageDelegate));

					Logger.Trace("imgInstallImage initialized");
				}
				else
				{
					Logger.Error("Can't find imgInstallImage in libimage.so");
				}

			}
			else
			{
				Logger.Error("Can't load libimage.so");
			}

			// The handle variable is reused; the first library's handle is no longer needed once
			// its symbol is resolved.
			handle = dlopen("/system/usr/lib/libwebsupport.so.0.0.0", RTLD_NOW);
			if (handle != IntPtr.Zero)
			{
				Logger.Trace("libwebsupport.so loaded");
				var ptr = dlsym(handle, "wsAutoInstall");
				if (ptr != IntPtr.Zero)
				{
					AutoInstall = (wsAutoInstallDelegate)
						Marshal.GetDelegateForFunctionPointer(
							ptr, typeof(wsAutoInstallDelegate));

					Logger.Trace("wsAutoInstall initialized");
				}
				else
				{
					Logger.Error("Can't find wsAutoInstall in libwebsupport.so");
				}

				// The uninstall symbol is looked up on its own, so one delegate can be set while
				// the other remains null.
				ptr = dlsym(handle, "wsAutoUnInstall");
				if (ptr != IntPtr.Zero)
				{
					AutoUninstall = (wsAutoUnInstallDelegate)
						Marshal.GetDelegateForFunctionPointer(
							ptr, typeof(wsAutoUnInstallDelegate));

					Logger.Trace("wsAutoUnInstall initialized");
				}
				else
				{
					Logger.Error("Can't find wsAutoUnInstall in libwebsupport.so");
				}

			}
			else
			{
				Logger.Error("Can't load libwebsupport.so");
			}
		}
	}
}
