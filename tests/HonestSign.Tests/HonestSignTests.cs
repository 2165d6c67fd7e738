/*
 * Runs the HonestSign client against a MarkingCodesServer started on a free loopback port for each
 * test. It covers the key-and-token handshake, ordering and fetching codes, putting codes into
 * circulation, server error messages and the saving of orders. The static constructor points
 * XDG_CONFIG_HOME at a fresh temporary folder and runs make-cert.sh there once, before any test.
 * Each instance constructor then starts a server and points the client at it with
 * Program.ConfigureClient, and Dispose disposes that server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using HonestSign;
using HonestSign.Models;
using HonestSignServer;
using Xunit;

namespace HonestSign.Tests
{
    /// <summary>
    /// HonestSign against the marking-codes stand-in on a free 127.0.0.1 port. Settings, orders and the test certificate
    /// (made by make-cert.sh) live in a temporary config folder, so the user's own are not touched.
    /// </summary>
    public class HonestSignTests : IDisposable
    {
        /// <summary>
        /// Shared by every test in the class and emptied once per run, so saved orders from earlier
        /// runs do not carry over.
        /// </summary>
        private static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "HonestSign.Tests");
        private readonly MarkingCodesServer m_server;

        static HonestSignTests()
        {
            // Each run starts from an empty folder (and a new certificate).
            if (Directory.Exists(ConfigHome))
                Directory.Delete(ConfigHome, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the first folder holding the script; if none
            // holds it, dir becomes null at the root and the next check throws.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/HonestSignServer/make-cert.sh")))
                dir = dir.Parent;
            var start = new ProcessStartInfo("bash", "stubs/HonestSignServer/make-cert.sh")
            {
                WorkingDirectory = dir.FullName, UseShellExecute = false, RedirectStandardOutput = true
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = ConfigHome;
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit; a redirected pipe that filled up
                // would block the script, and WaitForExit would never return.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        public HonestSignTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the server
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_server = new MarkingCodesServer(port);
            m_server.Start();
            Program.ConfigureClient(m_server.Url);
        }

        public void Dispose() => m_server.Dispose();

        /// <summary>
        /// One UNIT product with the given GTIN and quantity. A quantity of 0 is what provokes the
        /// field-error answer in the error test.
        /// </summary>
        private static MarkingCodesOrderReques OrderRequest(string gtin, int quantity)
        {
            // As the designer's new-order dialog builds it.
            return new MarkingCodesOrderReques
            {
                productGroup = "milk",
                products = new List<OrderProduct>
                {
                    new OrderProduct { gtin = gtin, cisType = "UNIT", quantity = quantity, serialNumberType = "OPERATOR", templateId = 20 }
                },
                attributes = new Dictionary<string, string> { { "releaseMethodType", "PRODUCTION" }, { "createMethodType", "SELF_MADE" } }
            };
        }

        [Fact]
        public async Task KeyAndTokenForTheSignedChallenge()
        {
            var honestSign = new HonestSign();
            var key = await honestSign.GetUUIDAndDataAsync();
            // The key from GetUUIDAndDataAsync is turned into a token; the error test shows that
            // the same key cannot be used a second time.
            var token = await honestSign.GetTokenAsync(key);

            Assert.False(string.IsNullOrWhiteSpace(token));
        }

        [Fact]
        public async Task OrderIsCreatedAndItsCodesFetched()
        {
            var honestSign = new HonestSign();
            var token = await honestSign.GetTokenAsync(await honestSign.GetUUIDAndDataAsync());

            var order = await honestSign.CreateAnOrderForTheIssueOfMarkingCodesAsync(token, OrderRequest("04601234567893", 5));
            Assert.False(string.IsNullOrEmpty(order.OrderId));
            Assert.True(order.ExpectedCompleteTimestamp > 0);

            // ExpectedCompleteTimestamp is used as a delay in milliseconds before the codes are
            // asked for.
            await Task.Delay(TimeSpan.FromMilliseconds(order.ExpectedCompleteTimestamp));
            var codes = (await honestSign.GetMarkingCodesFromTheOrderAsync(orderId: order.OrderId, qty: 5, token: token, gtin: "04601234567893")).Codes;

            // Five codes, none repeated, each "01" followed by the 14-digit GTIN the order was
            // made for.
            Assert.Equal(5, codes.Distinct().Count());
            Assert.All(codes, code => Assert.StartsWith("0104601234567893", code));
        }

        [Fact]
        public async Task CodesArePutIntoCirculation()
        {
            var honestSign = new HonestSign();

            // Passes if the call throws nothing; the request uses the first of the client's
            // CertificateTypes.
            await honestSign.GotoPuttingIntoCirculationAsync(new PuttingIntoCirculation
            {
                ParticipantINN = "7700000000", ProducerINN = "7700000000", OwnerINN = "7700000000",
                ProductionDate = new DateTime(2026, 12, 1), TnvedCode = "0401", CertificateNumber = "1",
                CertificateType = honestSign.CertificateTypes[0], CertificateDate = new DateTime(2026, 11, 1),
                Codes = new List<string> { "0104601234567893215abcde" }
            });
        }

        [Fact]
        public async Task ServerErrorsBecomeHonestSignExceptionsWithTheServersMessage()
        {
            var honestSign = new HonestSign();
            var key = await honestSign.GetUUIDAndDataAsync();
            await honestSign.GetTokenAsync(key);

            // An answer with code and error_message: the challenge was used already.
            var reused = await Assert.ThrowsAnyAsync<Exception>(() => honestSign.GetTokenAsync(key));
            Assert.Equal("HonestSignException", reused.GetType().Name);
            Assert.Contains("Unknown or used uuid", reused.Message);

            // An answer with field errors.
            var empty = await Assert.ThrowsAnyAsync<Exception>(() => honestSign.CreateAnOrderForTheIssueOfMarkingCodesAsync(OrderRequest("04601234567893", 0)));
            Assert.Equal("HonestSignException", empty.GetType().Name);
            Assert.Contains("quantity must be greater than 0", empty.Message);

            // An answer with global errors.
            var unknown = await Assert.ThrowsAnyAsync<Exception>(() => honestSign.GetMarkingCodesFromTheOrderAsync("no-such-order", 1, "04601234567893"));
            Assert.Equal("HonestSignException", unknown.GetType().Name);
            Assert.Contains("Order not found: no-such-order", unknown.Message);
        }

        [Fact]
        public void OrdersAreSavedAndLoadedBack()
        {
            var orderId = Guid.NewGuid().ToString();
            var ready = new DateTime(2030, 1, 2, 3, 4, 5);
            // The order is added through one HonestSign instance and must be found by a second,
            // new instance, so adding it has to save it to the config folder. A new Guid keeps it
            // apart from orders saved by other tests.
            new HonestSign().MarkingCodesOrders.Add(new MarkingCodesOrder { OrderId = orderId, GTIN = "04601234567893", Qty = 7, Status = OrderStatus.Created, DateTime2 = ready });

            var loaded = new HonestSign().MarkingCodesOrders.Single(x => x.OrderId == orderId);

            Assert.Equal(7, loaded.Qty);
            Assert.Equal(OrderStatus.Created, loaded.Status);
            Assert.Equal(ready, loaded.DateTime2);
        }
    }
}
