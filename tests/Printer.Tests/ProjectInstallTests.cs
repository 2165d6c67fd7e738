using System.IO;
using System.Linq;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class ProjectInstallTests
    {
        [Fact]
        public void APackageInstallsItsProjectAndFontsAndLoads()
        {
            var project = Package.Installed(operators: false);

            Assert.True(Extractor.ProjectInstalled());
            Assert.True(File.Exists("/home/user/fonts/Test Font.ttf"));
            Assert.Equal("Сыры", project.Name);
            Assert.Equal(new[] { "1_portion", "1_box", "1_container" }, project.Labels.Select(x => x.Name));
            Assert.Equal("Эдам", project.DataSet.Tables["Products"].Rows[1]["Name"]);
        }

        [Fact]
        public void AnEntryInASubfolderIsInstalledInThatFolder()
        {
            var done = Package.Install(Package.Save(Package.Create(false), "images/logo.png"));

            Assert.True(done.IsOk, done.Exception?.ToString());
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes("/home/user/.sp/images/logo.png"));
        }

        [Fact]
        public void AnEntryOutsideTheDataFolderStopsTheInstall()
        {
            var done = Package.Install(Package.Save(Package.Create(false), "../outside.txt"));

            Assert.False(done.IsOk);
            Assert.Equal("Недопустимое имя файла\r\nв архиве проекта", done.Message);
            Assert.False(File.Exists("/home/user/outside.txt"));
        }
    }
}
