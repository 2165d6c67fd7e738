/*
 * Starts Application2 once before the tests of the "GuiLib" collection and stops it after the last
 * of them. Probe is a control whose preferred size is fixed at construction and whose Focused
 * property follows the focus calls, so layout tests can read sizes and focus without drawing.
 */
using System;
using GuiLib;
using Xunit;
using static Intermec.Printer.UI.Keypad;

namespace GuiLib.Tests
{
    /// <summary>Starts GuiLib's application thread once for the tests that lay out or run controls.</summary>
    public sealed class GuiLibFixture : IDisposable
    {
        public GuiLibFixture()
        {
            Application2.Start();
        }

        public void Dispose()
        {
            Application2.Stop();
        }
    }

    /// <summary>
    /// The name "GuiLib" links the test classes that carry it to one shared GuiLibFixture instance.
    /// </summary>
    [CollectionDefinition("GuiLib")]
    public class GuiLibCollection : ICollectionFixture<GuiLibFixture>
    {
    }

    /// <summary>A control of a given preferred size that records its focus.</summary>
    public class Probe : Control, IFocusable
    {
        /// <summary>
        /// Returned unchanged by PreferredSize, so box layouts size the probe from its constructor
        /// arguments.
        /// </summary>
        private readonly Intermec.Printer.Size m_preferred;

        public Probe(int width = 0, int height = 0, int tabIndex = 0)
        {
            m_preferred = new Intermec.Printer.Size(width, height);
            TabIndex = tabIndex;
        }

        public bool Focused { get; private set; }

        public int TabIndex { get; set; }

        public override Intermec.Printer.Size PreferredSize()
        {
            return m_preferred;
        }

        public void OnGotFocus()
        {
            Focused = true;
        }

        public void OnLeaveFocus()
        {
            Focused = false;
        }

        /// <summary>
        /// Key handlers return false, so keys are left to the surrounding layout or form.
        /// </summary>
        public bool OnKeyDown(KeyEventArgs keyArgs)
        {
            return false;
        }

        public bool OnKeyUp(KeyEventArgs keyArgs)
        {
            return false;
        }
    }
}
