/*
 * Checks that a Project survives Save and Load to a temporary file, including settings, the data
 * tables filled by TestProject, label templates with their items, variables and counters. It also
 * checks that Load refuses a file that is not a project or has an incompatible version. The last
 * two tests cover the XmlSerializerHelper property round trip and the range check on barcode dot
 * adjustments.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Extensions;
using Common.Label;
using Xunit;

namespace Common.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void SavedProjectLoadsBack()
        {
            var project = TestProject.Create();
            project.Name = "Сыры";
            project.ProjectSettings.BoxRepeats = 2;
            project.IsWeightAndProductCodeFromBarcode = true;
            project.WeightPosition = 8;
            var template = new LabelTemplate { Name = "1_box" };
            // The test expects the TopRight alignment set here to load back as RightTop.
            template.Items.Add(new TextLabelItem { Formula = "'Вес'", X = 10, Y = 20, Alignment = LabelItem.AlignmentEnum.TopRight });
            template.Items.Add(new BarcodeLabelItem { Formula = "'4600001'", Type = "EAN13" });
            template.Items.Add(new ImageLabelItem { ImageFileName = "logo.png", Width = 30 });
            project.Labels.Add(template);
            project.BoxVariables.Add(new NumericVariable { Name = "Партия", Value = 5m, Scope = VariableScope.Input });
            project.NomenclatureVariables.Add(new StringVariable { Name = "Сорт", Value = "высший" });
            project.BoxCounters.Add(TestProject.Counter("Ящики"));
            project.ProductCounters.Add(TestProject.Counter("Порции", "2"));

            // GetTempFileName creates an empty file that Save overwrites. The file is deleted
            // before the asserts, so a failing assert does not leave it behind.
            var file = Path.GetTempFileName();
            project.Save(file);
            var loaded = new Project();
            loaded.Load(file);
            File.Delete(file);

            Assert.Equal("Сыры", loaded.Name);
            Assert.Equal(2, loaded.ProjectSettings.BoxRepeats);
            Assert.True(loaded.IsWeightAndProductCodeFromBarcode);
            Assert.Equal(8, loaded.WeightPosition);
            // The product row with id 7 and the pallet row (index 1, weight 10) come from
            // TestProject.Create and must be written with the project.
            var product = loaded.DataSet.Tables["Products"].Rows[0];
            Assert.Equal(7, product["Id"]);
            Assert.Equal("Гауда", product["Name"]);
            Assert.Equal(10m, loaded.DataSet.Tables["Containers"].Rows[1]["Weight"]);

            var labels = loaded.Labels.Single();
            // Only the name "1_box" is set, and the test expects it to make a box template and not
            // a pallet one.
            Assert.True(labels.IsBoxTemplate());
            Assert.False(labels.IsPalletTemplate());
            var text = labels.Items.OfType<TextLabelItem>().Single();
            Assert.Equal(new object[] { 10, 20, LabelItem.AlignmentEnum.RightTop }, new object[] { text.X, text.Y, text.Alignment });
            Assert.Equal("EAN13", labels.Items.OfType<BarcodeLabelItem>().Single().Type);
            Assert.Equal("logo.png", labels.Items.OfType<ImageLabelItem>().Single().ImageFileName);

            var variable = loaded.BoxVariables.Single();
            Assert.Equal(new object[] { "Партия", VariableScope.Input }, new object[] { variable.Name, variable.Scope });
            Assert.Equal("Сорт", loaded.NomenclatureVariables.Single().Name);
            var counter = loaded.BoxCounters.Single();
            // The loaded counter keeps its formula and has the value 100, the start value that
            // TestProject.Counter reset it to.
            Assert.Equal(new object[] { "Ящики", "1", 100m }, new object[] { counter.Name, counter.Formula, counter.Value });
            Assert.Equal("2", loaded.ProductCounters.Single().Formula);
        }

        [Fact]
        public void LoadRejectsAFileThatIsNoProject()
        {
            var file = Path.GetTempFileName();
            // A well-formed XML file with the wrong root; the error message is expected to name
            // Printer.xml.
            File.WriteAllText(file, "<Printer/>");
            var e = Assert.ThrowsAny<System.Exception>(() => new Project().Load(file));
            File.Delete(file);
            Assert.Contains("Printer.xml", e.Message);
        }

        [Fact]
        public void LoadRejectsAProjectOfAnotherMajorOrANewerMinorVersion()
        {
            // The replace depends on Save writing exactly Version="2.1". Each rewritten version
            // must be refused: 2.2 as a newer minor, 3.0 and 3.1 as another major.
            var file = Path.GetTempFileName();
            TestProject.Create().Save(file);
            var text = File.ReadAllText(file);
            foreach (var version in new[] { "2.2", "3.0", "3.1" })
            {
                File.WriteAllText(file, text.Replace("Version=\"2.1\"", "Version=\"" + version + "\""));
                Assert.Throws<IncompatibleVersionException>(() => new Project().Load(file));
            }
            File.Delete(file);
        }

        private class Stamp
        {
            public decimal Amount { get; set; }
            public DateTime? Made { get; set; }
        }

        [Fact]
        public void NegativeNumbersAndNullableDatesLoadBack()
        {
            var element = new XElement("Stamp");
            // A negative decimal and a nullable DateTime with a time of day, both of which must
            // come back unchanged from the XElement.
            XmlSerializerHelper.SerializeProperties(new Stamp { Amount = -1.5m, Made = new DateTime(2024, 3, 1, 8, 30, 0) }, element);
            var loaded = new Stamp();
            XmlSerializerHelper.DeserializeProperties(loaded, element);
            Assert.Equal(new object[] { -1.5m, new DateTime(2024, 3, 1, 8, 30, 0) }, new object[] { loaded.Amount, loaded.Made });
        }

        [Fact]
        public void BarcodeFaultyDotAdjustmentsStayInRange()
        {
            // Negative values must throw, and the values stay at their default of 0 afterwards.
            var barcode = new BarcodeLabelItem();
            Assert.ThrowsAny<Exception>(() => barcode.FaultyDotAdjustLeft = -1);
            Assert.ThrowsAny<Exception>(() => barcode.FaultyDotAdjustRight = -1);
            Assert.Equal(new[] { 0, 0 }, new[] { barcode.FaultyDotAdjustLeft, barcode.FaultyDotAdjustRight });
        }
    }
}
