// Stands in for the licence server: runs RefusingLicenseServer on 127.0.0.1 until stopped.
// Usage: LicenseServer.exe [port, default 8790]
using System;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 8790;
            var server = new RefusingLicenseServer(port);
            server.Start();
            Console.WriteLine("Licence server stand-in listening at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
