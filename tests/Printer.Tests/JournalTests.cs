/*
 * Checks the CSV journal written through JournalWriter and the state that StateSaver writes and
 * reads back, both on projects built by Package.Create.
 */
using System.IO;
using System.Linq;
using Common;
using SimplePackingPrinter;
using Xunit;

namespace Printer.Tests
{
    public class JournalTests
    {
        [Fact]
        public void RecordsGoToTheCsvWhileTheWriterLives()
        {
            var project = Package.Create(operators: false);
            project.SelectedProduct = project.DataSet.Tables["Products"].Rows[0];
            // A semicolon and quotes in the name exercise the CSV quoting.
            project.SelectedProduct["Name"] = "Гауда; \"молодая\"";
            var file = Path.Combine(Path.GetTempPath(), "journal.csv");
            // Deleted first so that only this run's lines are counted.
            File.Delete(file);
            var journal = new Journal(project);

            using (new JournalWriter(file, journal))
            {
                project.BoxWeight.Value = 1.5m;
                journal.AddRecord(JournalRecordStatus.Portion);
            }
            // Added after the writer is disposed, so it must not reach the file: the file holds
            // the header and one record.
            journal.AddRecord(JournalRecordStatus.Box);

            var lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.Equal("Дата;Событие;Номенклатура;Оператор;Порций в ящике;Вес ящика;Ящиков в палете;Вес палеты;Палет", lines[0]);
            // The name is quoted with its inner quotes doubled, the missing operator leaves an
            // empty field, and the weight 1.5 is written with a point.
            Assert.EndsWith(";Portion;\"Гауда; \"\"молодая\"\"\";;0;1.5;0;0;0", lines[1]);
        }

        [Fact]
        public void StateSavedIsLoadedBackIntoTheProjectOnTheNextStart()
        {
            var file = Path.Combine(Path.GetTempPath(), "state.xml");
            var project = Package.Create(operators: true);
            project.SelectedProduct = project.DataSet.Tables["Products"].Rows[1];
            project.SelectedOperator = project.DataSet.Tables["Operators"].Rows[1];
            project.UserRequestVariables.Single().Value = 42m;
            // One portion of 2.5 counts the portion, the box weight, and the box and product
            // counters once each.
            new Registrator(project).RegisterPortion(2.5m);
            new StateSaver(project, file).SaveState();

            var next = Package.Create(operators: true);
            new StateSaver(next, file).LoadState();

            Assert.Equal(new object[] { 1m, 2.5m, 42m }, new[] { next.PortionCount.Value, next.BoxWeight.Value, next.UserRequestVariables.Single().Value });
            Assert.Equal(1m, next.BoxCounters.Single().Value);
            // The key 2 here is also the id of the product selected from row 1.
            Assert.Equal(1m, next.RuntimeProductCounters[2].Single().Value);
            Assert.Equal("Петров", next.SelectedOperator["Name"]);
        }
    }
}
