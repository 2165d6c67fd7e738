using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common;
using HonestSign;
using HonestSignServer;
using SimplePacking.DataBase;
using Xunit;

namespace Designer.Tests
{
    /// <summary>
    /// The marking-code orders dialog against the marking-codes stand-in on a free 127.0.0.1 port; the
    /// client's settings, orders and test certificate live in a temporary config folder.
    /// </summary>
    public class MarkingCodesTests : IDisposable
    {
        private static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "Designer.Tests.MarkingCodes");
        private readonly MarkingCodesServer m_server;

        public MarkingCodesTests()
        {
            // A fresh folder, made the config folder of this process and of the certificate script.
            if (Directory.Exists(ConfigHome))
                Directory.Delete(ConfigHome, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Process.Start(new ProcessStartInfo("bash", Path.Combine(Path.GetDirectoryName(Ui.Sample), "../../stubs/HonestSignServer/make-cert.sh")) { UseShellExecute = false }).WaitForExit();
            m_server = new MarkingCodesServer(Ui.FreePort());
            m_server.Start();
            HonestSignServer.Program.ConfigureClient(m_server.Url);
            SimplePacking.Program.HonestSign = new HonestSign.HonestSign();
        }

        public void Dispose() => m_server.Dispose();

        /// <summary>
        /// A new order for the product's GTIN is Sent; once its time has come, Refresh makes it
        /// Ready; its codes go into the project's HonestSigns tables (each led by FNC1, U+00E8) and
        /// the order is Received, and they survive saving and loading the project; a Received order
        /// is not fetched again; Delete takes it off the list.
        /// </summary>
        [Fact]
        public void Order_IsPlacedRefreshedFetchedIntoTheProjectSavedAndDeleted()
        {
            var project = new Project();
            project.Load(Ui.Sample);    // its product has a GTIN
            var orders = SimplePacking.Program.HonestSign.MarkingCodesOrders;
            using (var ui = new Ui(dialog =>
            {
                if (!(dialog is NewMarkingCodesOrderForm))
                    return false;
                Ui.Find<Control>(dialog, "teQty").Text = "3";
                Ui.Find<Button>(dialog, "sbCreateNewOrder").PerformClick();
                return true;
            }))
            using (var form = new MarkingCodesOrdersForm(project))
            {
                form.Show();
                Ui.Click(form, "tslNewOrder");
                Ui.RunUntil(() => orders.Count == 1);
                Assert.Equal(OrderStatus.Sent, orders[0].Status);

                // Not the minute the dialog adds to the server's time: the server's time itself.
                orders[0].DateTime2 = orders[0].DateTime2.AddMinutes(-1);
                Ui.RunUntil(() => DateTime.Now >= orders[0].DateTime2);
                Ui.Click(form, "tslRefresh");
                Assert.Equal(OrderStatus.Ready, orders[0].Status);

                Ui.Click(form, "tslGetMarkingCodes");
                Ui.RunUntil(() => orders[0].Status != OrderStatus.Ready);
                Assert.Equal(OrderStatus.Received, orders[0].Status);
                Assert.Equal(3, project.DataSet.Tables["HonestSigns"].Rows[0]["Count"]);
                var codes = project.DataSet.Tables["HonestSignCodes"].Rows.Cast<DataRow>().ToList();
                Assert.Equal(3, codes.Count);
                Assert.All(codes, code => Assert.StartsWith("\u00e8010460000000001721", (string)code["Code"]));
                Assert.All(codes, code => Assert.Equal(project.DataSet.Tables["HonestSigns"].Rows[0]["Id"], code["HonestSignId"]));

                // the codes hold the group separator (0x1D); saved and loaded, CRPTGET's lookup gives them unchanged
                var file = Path.Combine(ConfigHome, "project.xml");
                project.Save(file);
                var loaded = new Project();
                loaded.Load(file);
                var resolver = new Resolver(loaded);
                Assert.Equal(codes.Select(code => (string)code["Code"]), codes.Select((code, i) => resolver.GetCode((int)code["HonestSignId"], i + 1)));
                Assert.All(codes, code => Assert.Contains("\u001d93", (string)code["Code"]));

                Assert.Empty(ui.Messages);
                Ui.Click(form, "tslGetMarkingCodes");
                Ui.RunUntil(() => ui.Messages.Count == 1 || project.DataSet.Tables["HonestSigns"].Rows.Count > 1);
                Assert.Equal(new[] { "Коды заказа уже получены" }, ui.Messages);
                Assert.Single(project.DataSet.Tables["HonestSigns"].Rows.Cast<DataRow>());
                Assert.Equal(3, project.DataSet.Tables["HonestSignCodes"].Rows.Count);

                Ui.Click(form, "bindingNavigatorDeleteItem");
                Assert.Empty(orders);
            }
        }
    }
}
