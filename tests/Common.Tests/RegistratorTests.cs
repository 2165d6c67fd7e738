/*
 * Drives a Registrator over the TestProject fixture: portions go into a box, boxes into a pallet,
 * and each step can be cancelled. After every step the test checks the counts, the weights and the
 * box, product and operator counters, all of which start at 100 with formula "1". A second test
 * checks that a portion whose user counter formula fails leaves the counts, weights, counters and
 * last registration untouched.
 */
using System.Linq;
using Xunit;

namespace Common.Tests
{
    public class RegistratorTests
    {
        [Fact]
        public void PortionsBoxesAndPalletsAreCountedAndCancelled()
        {
            var project = TestProject.Create();
            var boxCounter = TestProject.Counter("Ящики");
            var operatorCounter = TestProject.Counter("Оператор");
            project.BoxCounters.Add(boxCounter);
            project.OperatorCounters.Add(operatorCounter);
            project.ProductCounters.Add(TestProject.Counter("Порции"));
            var registrator = new Registrator(project);
            // Per-product counters for product 7 are built from ProductCounters; the registrator
            // increments them alongside the box and operator counters.
            var productCounter = project.GetOrCreateCountersForProduct(7).Single();

            var first = registrator.RegisterPortion(0.5m);
            var second = registrator.RegisterPortion(0.7m);
            // Two portions: count 2, and both the box and container weights are 0.5 + 0.7 = 1.2.
            // Each counter has gone 100 → 101 → 102.
            Assert.Equal(new[] { 2m, 1.2m, 1.2m }, new[] { registrator.PortionCount, registrator.BoxWeight, registrator.ContainerWeight });
            Assert.Equal(new[] { 102m, 102m, 102m }, new[] { boxCounter.Value, productCounter.Value, operatorCounter.Value });

            registrator.Cancel(second);
            Assert.Same(first, registrator.Last());
            // Cancelling the second portion takes back its weight and one step of each counter,
            // and the first portion becomes Last again.
            Assert.Equal(new[] { 1m, 0.5m, 101m, 101m }, new[] { registrator.PortionCount, registrator.BoxWeight, boxCounter.Value, productCounter.Value });

            // The product's box tare (0.2) goes into the box and the pallet.
            registrator.CommitCloseBox(registrator.BeginCloseBox());
            // Closing the box leaves container weight 0.5 + 0.2 tare = 0.7, clears the portion
            // count and box weight, and the test expects the box counter back at its start value
            // of 100.
            Assert.Equal(new[] { 1m, 0m, 0m, 0.7m, 100m }, new[] { registrator.BoxCount, registrator.PortionCount, registrator.BoxWeight, registrator.ContainerWeight, boxCounter.Value });

            // A pallet close that is begun and then cancelled changes nothing: no container is
            // counted and the weight stays at 0.7.
            registrator.Cancel(registrator.BeginClosePallet());
            Assert.Equal(new[] { 0m, 0.7m }, new[] { registrator.ContainerCount, registrator.ContainerWeight });
            var pallet = registrator.BeginClosePallet();
            // BeginClosePallet already adds the pallet tare: 0.7 + 10 = 10.7, before the commit.
            Assert.Equal(10.7m, registrator.ContainerWeight);
            registrator.CommitCloseContainter(pallet);
            Assert.Equal(new[] { 1m, 0m, 0m }, new[] { registrator.ContainerCount, registrator.ContainerWeight, registrator.BoxCount });

            project.SelectedOperator = project.DataSet.Tables["Operators"].Rows.Add(1, "Иванов", "O1");
            // Selecting an operator is expected to reset the operator counter from 102 to its
            // start value.
            Assert.Equal(100m, operatorCounter.Value);
        }

        [Fact]
        public void APortionWhoseCounterFormulaFailsLeavesNothingRegistered()
        {
            var project = TestProject.Create();
            var boxCounter = TestProject.Counter("Ящики");
            project.BoxCounters.Add(boxCounter);
            // The test expects this formula to throw when the portion is registered.
            project.UserCounters.Add(TestProject.Counter("Смена", "[COUNTER]+1"));
            var registrator = new Registrator(project);

            Assert.ThrowsAny<System.Exception>(() => registrator.RegisterPortion(0.5m));
            // After the failure the box counter, incremented with the same portion, must still be
            // at 100.
            Assert.Equal(new[] { 0m, 0m, 0m, 100m }, new[] { registrator.PortionCount, registrator.BoxWeight, registrator.ContainerWeight, boxCounter.Value });
            Assert.Null(registrator.Last());
        }
    }
}
