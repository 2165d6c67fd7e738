using System.IO;
using System.Linq;
using Common;
using Ionic.Zip;
using RefusingLicenseServer = LicenseServer.RefusingLicenseServer;
using SimplePacking;
using SimplePacking.Properties;
using Xunit;

namespace Designer.Tests
{
    public class DeployTests
    {
        /// <summary>
        /// The package file holds the project as project.xml and each font of the project as
        /// "name.ttf", the entries the printer's Extractor installs (fonts by their .ttf ending).
        /// </summary>
        [Fact]
        public void PackageFile_HoldsTheProjectAndItsFonts()
        {
            var path = Path.Combine(Path.GetTempPath(), "Designer.Tests.spb");
            File.Delete(path);
            using (var ui = new Ui(dialog => Ui.SaveAs(dialog, path)))
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                form.Show();
                form.LabelEditor.Project.FontsDB["Univers Bold"] = new byte[] { 0, 1, 0, 0 };
                Ui.Menu(form, "Развертывание", "Файл пакета...");
                Assert.Equal(new[] { "Файл пакета успешно создан!" }, ui.Messages);
            }
            using (var zip = ZipFile.Read(path))
            {
                Assert.Equal(new[] { "project.xml", "Univers Bold.ttf" }, zip.Entries.Select(entry => entry.FileName));
                var project = new Project();
                var xml = Path.Combine(Path.GetTempPath(), "Designer.Tests.project.xml");
                using (var file = File.Create(xml))
                    zip["project.xml"].Extract(file);
                project.Load(xml);
                Assert.Equal("1_portion", project.Labels.Single().Name);
                using (var font = new MemoryStream())
                {
                    zip["Univers Bold.ttf"].Extract(font);
                    Assert.Equal(new byte[] { 0, 1, 0, 0 }, font.ToArray());
                }
            }
        }

        /// <summary>
        /// A signed data package is asked of the licence server (here the stand-in, which knows no
        /// account); the user is shown its refusal and no package is written.
        /// </summary>
        [Fact]
        public void SignedDataPackage_ShowsTheLicenceServersRefusal()
        {
            var path = Path.Combine(Path.GetTempPath(), "Designer.Tests.signed.spb");
            File.Delete(path);
            using (var server = new RefusingLicenseServer(Ui.FreePort()))
            using (var ui = new Ui(dialog => Ui.SaveAs(dialog, path)))
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                server.Start();
                Settings.Default.LicenseServer = server.Url;
                try
                {
                    form.Show();
                    Ui.Menu(form, "Развертывание", "Пакет данных с подписью...");
                    Ui.RunUntil(() => ui.Messages.Any());
                    Assert.Equal(new[] { "Неверный логин или пароль" }, ui.Messages);
                    Assert.False(File.Exists(path));
                }
                finally
                {
                    Settings.Default.LicenseServer = "";
                }
            }
        }
    }
}
