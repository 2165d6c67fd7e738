/*
 * Feeds sequences of WeightInfo readings to each IWeightProcessor and compares, reading by
 * reading, whether it raised Print, WasNull or nothing. Stable and Unstable build readings with a
 * stability state; the revision test uses readings that differ only in Revision. The last test
 * reads the emulator scale twice at once and again after a pause on the real clock.
 */
using System.Collections.Generic;
using System.Threading;
using BSScaleLib;
using Common.WeightProcessors;
using Xunit;

namespace Common.Tests
{
    public class WeightProcessorTests
    {
        private static WeightInfo Stable(decimal weight) => new WeightInfo(weight, StableState.Stable);
        private static WeightInfo Unstable(decimal weight) => new WeightInfo(weight, StableState.Unstable);

        /// <summary>
        /// Feeds the readings and returns what happened after each: "print", "null" or "".
        /// </summary>
        private static List<string> Feed(IWeightProcessor processor, params WeightInfo[] readings)
        {
            var events = new List<string>();
            var last = "";
            // If both events fire for one reading, the one raised later overwrites the earlier, so
            // each entry shows a single outcome.
            processor.Print += (s, e) => last = "print " + e.Weight.Weight;
            if (processor is IWasNullNotifier notifier)
                notifier.WasNull += (s, e) => last = "null";
            foreach (var reading in readings)
            {
                // Cleared before each reading, so each entry only records events raised during
                // that AddWeigth call.
                last = "";
                processor.AddWeigth(reading);
                events.Add(last);
            }
            return events;
        }

        [Fact]
        public void BizerbaPrintsOncePerStableReadingAboveMinimum()
        {
            // Minimum 1, tolerance 0.01: the unstable 0 does nothing, the first stable 2 prints,
            // the repeated 2 and 2.005 (within 0.01) do not, 3 prints, 0.5 is below the minimum
            // and the unstable 3 is ignored.
            Assert.Equal(new[] { "", "print 2", "", "", "print 3", "", "" },
                Feed(new BizerbaLikeWeightProcessor(1m, 0.01m),
                    Unstable(0), Stable(2), Stable(2), Stable(2.005m), Stable(3), Stable(0.5m), Unstable(3)));
            // Without a tolerance (the printer's one-argument call) only equal readings are skipped.
            Assert.Equal(new[] { "", "print 2", "", "print 2.005" },
                Feed(new BizerbaLikeWeightProcessor(1m), Unstable(0), Stable(2), Stable(2), Stable(2.005m)));
            // The first reading, and the first after a null one, prints when it is already stable.
            Assert.Equal(new[] { "print 2", "", "", "print 2" },
                Feed(new BizerbaLikeWeightProcessor(1m, 0.01m), Stable(2), Stable(2), null, Stable(2)));
        }

        [Fact]
        public void LessThanMinimumNeedsTheLoadRemovedBetweenPortions()
        {
            // Minimum 1: the first stable 2 does not print until the load has gone below the
            // minimum (0.3, reported as null). Then a stable 2 prints once, a stable 0 reports
            // null again, and a stable 1, exactly the minimum, prints.
            Assert.Equal(new[] { "", "null", "", "print 2", "", "null", "print 1" },
                Feed(new LessThanMinimumWeightProcessor(1m),
                    Stable(2), Unstable(0.3m), Unstable(2), Stable(2), Stable(2), Stable(0), Stable(1)));
            // A zero minimum counts as 1.
            Assert.Equal(new[] { "null", "" }, Feed(new LessThanMinimumWeightProcessor(0m), Stable(0.5m), Stable(0.8m)));
        }

        [Fact]
        public void ZeroWeightRequiredNeedsAStableZeroBetweenPortions()
        {
            // Threshold 0.1: an unstable 0 does not count as emptied, a stable 0 does (null), and
            // the next stable 2 prints. The 3 that follows does not print, and the stable 0.1
            // counts as zero, so the bound is inclusive.
            Assert.Equal(new[] { "", "", "null", "", "print 2", "", "null" },
                Feed(new ZeroWeightRequiredProcessor(0.1m),
                    Stable(2), Unstable(0), Stable(0), Unstable(2), Stable(2), Stable(3), Stable(0.1m)));
        }

        [Fact]
        public void RevisionBasedPrintsOncePerNewRevision()
        {
            WeightInfo Revision(ulong revision) => new WeightInfo(1m) { Revision = revision };
            // Revision 0 does not print, and each new revision prints once however equal the
            // weight.
            Assert.Equal(new[] { "", "print 1", "", "print 1" },
                Feed(new RevisionBasedWeightProcessor(), Revision(0), Revision(1), Revision(1), Revision(2)));
        }

        [Fact]
        public void EmulatorScaleRisesAlongASineWave()
        {
            // The emulator is timed by the real clock; only the 550 ms pause moves its reading
            // from 0 to the expected 0.175, so a much slower or faster run changes the result.
            var scale = new BSScaleLib.ScalePlugins.Emulator.Scale();
            var first = scale.GetWeightInfo();
            var cached = scale.GetWeightInfo();
            Thread.Sleep(550);
            var next = scale.GetWeightInfo();

            Assert.Equal(0m, first.Weight);
            // Each call returns a new WeightInfo that compares equal to the previous one while the
            // time has not moved on.
            Assert.NotSame(first, cached);
            Assert.Equal(first, cached);
            Assert.Equal(0.175m, next.Weight);
        }
    }
}
