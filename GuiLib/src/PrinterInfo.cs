/*
 * Reads printer identity from a native support library. Init opens a config handle and shared
 * memory, copies the serial number, configuration number and product name out through fixed-size
 * unmanaged buffers, then releases the shared memory and the handle. The three properties stay
 * null until Init has run, and afterwards they hold the strings it read.
 */
using System;
using System.Runtime.InteropServices;

namespace GuiLib
{
    public static class PrinterInfo
    {
        /// <summary>
        /// Every import binds to this absolute library path on the device.
        /// </summary>
        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern int wsCfgInit( string userName, string password );

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern void wsShmInit();

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern int wsCfgCleanup( int handle, string userName, string password );

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern void wsShmCleanup();

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern int wsShmGetPrinterConfigNum( int handle, IntPtr buf, int bufSize );

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern int wsShmGetPrinterSerialNum( int handle, IntPtr buf, int bufSize );

        [DllImport("/system/usr/lib/libwebsupport.so")]
        private static extern int wsGetProductName( int handle, IntPtr buf, int bufSize );

        public static string SerialNumber
        {
            get;
            private set;
        }

        public static string ConfigurationNumber
        {
            get;
            private set;
        }

        public static string ProductName
        {
            get;
            private set;
        }

        public static void Init()
        {
            // The handle from this call is passed to each query and to wsCfgCleanup at the end.
            int handle = wsCfgInit( "user", null );
            wsShmInit();

            // Each query fills a caller-allocated buffer of the given size; the managed string is
            // a copy, so the buffer can be freed right after.
            IntPtr ptr = Marshal.AllocHGlobal( 128 );

            wsShmGetPrinterSerialNum( handle, ptr, 128 );
            String serialNumber = Marshal.PtrToStringAuto( ptr );
            Marshal.FreeHGlobal( ptr );

            SerialNumber = serialNumber;

            ptr = Marshal.AllocHGlobal( 128 );

            wsShmGetPrinterConfigNum( handle, ptr, 128 );
            String configNumber = Marshal.PtrToStringAuto( ptr );
            Marshal.FreeHGlobal( ptr );

            ConfigurationNumber = configNumber;


            // The product name gets a larger 1024-byte buffer.
            ptr = Marshal.AllocHGlobal( 1024 );

            wsGetProductName( handle, ptr, 1024 );
            String productName = Marshal.PtrToStringAuto( ptr );
            Marshal.FreeHGlobal( ptr );

            ProductName = productName;

            wsShmCleanup();
            wsCfgCleanup( handle, "user", null );
        }
    }
}
