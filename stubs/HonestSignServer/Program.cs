// Stands in for the marking-codes API servers: runs MarkingCodesServer on 127.0.0.1 until stopped.
// Usage: HonestSignServer.exe [port] [--configure-client]
//   --configure-client points HonestSign's saved settings at this server and names the test certificate (make-cert.sh).
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace HonestSignServer
{
    public static class Program
    {
        public const string CertificateSubject = "SimplePacking HonestSign test";

        public static void Main(string[] args)
        {
            var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 8780;
            var server = new MarkingCodesServer(port);
            server.Start();
            if (args.Contains("--configure-client"))
                ConfigureClient(server.Url);
            Console.WriteLine("Marking-codes API stand-in listening at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Saves HonestSign's settings pointing at url, signing with the test certificate.</summary>
        public static void ConfigureClient(string url)
        {
            var honestSign = new HonestSign.HonestSign();
            var settings = honestSign.Settings;
            settings.Server = url;
            settings.Token = null;
            settings.Certificate = FindTestCertificate()?.SerialNumber;
            settings.ConnIdentifier = settings.ConnIdentifier ?? "local-connection";
            settings.OMSId = settings.OMSId ?? "local-oms";
            settings.ProductGroup = settings.ProductGroup ?? honestSign.ProductGroupItems.First(x => x.ApiName == "milk");
            honestSign.SaveSettings();
        }

        public static X509Certificate2 FindTestCertificate()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            var found = store.Certificates.Find(X509FindType.FindBySubjectName, CertificateSubject, false);
            store.Close();
            return found.Count > 0 ? found[0] : null;
        }
    }
}
