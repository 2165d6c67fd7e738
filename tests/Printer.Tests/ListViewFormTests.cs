/*
 * Runs ListViewForm on a host form and checks what Show returns: the item picked with Enter, null
 * when the list is left with Back, and an object the form sets itself when an event is posted.
 * Counting counts and swallows item clicks, which keeps the list open.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using Xunit;

namespace Printer.Tests
{
    public class ListViewFormTests
    {
        private static readonly List<object> Letters = new List<object> { "a", "b", "c" };

        /// <summary>Keeps item clicks to itself; a posted event picks "c" as a scan picks an operator.</summary>
        private class Counting : ListViewForm
        {
            public int Clicks;

            public Counting()
                : base("?", Letters, -1)
            {
            }

            protected override bool OnListViewItemClick(object obj)
            {
                Clicks++;
                // Returning true marks the click as handled, so the form stays open with nothing
                // picked.
                return true;
            }

            protected override bool OnEvent(IEvent evt)
            {
                if (evt is InputEvent)
                    return base.OnEvent(evt);
                // Any non-input event, such as the Posted one below, selects "c" and closes the
                // form, and Show then returns it.
                SelectedObject = Letters[2];
                Close();
                return true;
            }
        }

        private static object Show(ICanvasProvider host, ListViewForm form, params int[] keys)
        {
            var run = Task.Run(() => ListViewForm.Show(host, form));
            Host.Shown(form);
            foreach (var key in keys)
                Ui.Press(key, wait: key != Ui.Back);
            Assert.True(run.Wait(10000));
            return run.Result;
        }

        [Fact]
        public void Show_ReturnsTheObjectPickedOrNullWhenLeft()
        {
            Host.Run(host =>
            {
                // Starts with "b" selected, so Enter alone returns it.
                var picked = Task.Run(() => ListViewForm.Show(host, "?", Letters, "b"));
                Ui.Until(() => GuiLib.Application2.EventLoop?.Focusable as ListViewForm);
                Ui.Sync();
                Ui.Press(Ui.Enter, wait: false);
                Assert.True(picked.Wait(10000));
                Assert.Equal("b", picked.Result);
                Host.Shown(host);

                var counting = new Counting();
                // Both Enters reach OnListViewItemClick and leave the form open, so only Back ends
                // it, with null.
                Assert.Null(Show(host, counting, 16, Ui.Enter, Ui.Enter, Ui.Back));
                Assert.Equal(2, counting.Clicks);

                var scanned = new Counting();
                var run = Task.Run(() => ListViewForm.Show(host, scanned));
                Host.Shown(scanned);
                Application.PostEvent(new Posted());
                Assert.True(run.Wait(10000));
                Assert.Equal("c", run.Result);
            });
        }

        private class Posted : IEvent
        {
        }
    }
}
