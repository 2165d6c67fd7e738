using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common.Extensions;
using SimplePacking;
using Xunit;

// The tests work windows on one display, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Designer.Tests
{
    /// <summary>
    /// Works the designer's windows as a user would: runs their message loop until something
    /// holds, clicks their commands and answers the modal dialogs they open.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        public static readonly string Sample = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../SimplePacking/samples/project.xml"));

        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> m_seen = new HashSet<Form>();

        /// <summary>
        /// Each dialog that opens goes to answer; one it does not take (returns false), such as a
        /// message box, is closed and its text kept in Messages.
        /// </summary>
        public Ui(Func<Form, bool> answer = null)
        {
            // The designer's handlers await; they go on in this thread's message loop (the windows made later keep the
            // context as it is).
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new ThisThreadContext());
            m_timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && m_seen.Add(f)).ToList())
                {
                    if (answer != null && answer(form))
                        continue;
                    Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) ?? form.Text);
                    form.Close();
                }
            };
            m_timer.Start();
        }

        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Posts to the message loop of the thread that made it: Mono's WindowsFormsSynchronizationContext posts to
        /// the thread that first made one, and the tests do not all run on one thread.
        /// </summary>
        private sealed class ThisThreadContext : SynchronizationContext
        {
            private readonly Control m_control = new Control();

            public ThisThreadContext() => m_control.CreateControl();

            public override void Post(SendOrPostCallback d, object state) => m_control.BeginInvoke(d, state);

            public override void Send(SendOrPostCallback d, object state) => m_control.Invoke(d, state);
        }

        public void Dispose() => m_timer.Dispose();

        public static void RunUntil(Func<bool> done, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>A 127.0.0.1 port nothing listens on.</summary>
        public static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static T Find<T>(Control parent, string name) where T : class => parent.Controls.Find(name, true).FirstOrDefault() as T;

        /// <summary>Answers a save-file dialog (Mono's) with the path.</summary>
        public static bool SaveAs(Form dialog, string path)
        {
            if (!(dialog.AcceptButton is Button save) || save.Text != "Save")
                return false;
            dialog.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            save.PerformClick();
            return true;
        }

        /// <summary>Clicks the main window's menu command.</summary>
        public static void Menu(Form form, string menu, string command)
            => form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(item => item.Text == menu).DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == command).PerformClick();

        /// <summary>Clicks the tool-strip command of that name (or text) on the form.</summary>
        public static void Click(Form form, string name)
            => form.Controls.OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).Single(item => item.Name == name || item.Text == name).PerformClick();
    }

    public class MainWindowTests
    {
        /// <summary>
        /// The start opens a project.xml in the label editor: its first template is shown and its
        /// items are drawn in printer dots at the editor's scale (the sample's EAN-13 starts at
        /// dot 40 with a bar of one 3-dot module, then a space).
        /// </summary>
        [Fact]
        public void MainWindow_OpensTheProjectAndDrawsItsFirstTemplateInDots()
        {
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                var editor = form.LabelEditor;
                Assert.Equal("1_portion", editor.LabelTemplate.Name);
                Assert.Equal(58, editor.LabelTemplate.StickerModel.WidthMM);

                var sticker = editor.Sticker;
                sticker.Size = sticker.GetPreferredSize(Size.Empty);
                using (var bitmap = new Bitmap(sticker.Width, sticker.Height))
                {
                    sticker.DrawToBitmap(bitmap, new Rectangle(Point.Empty, sticker.Size));
                    Func<float, float, Color> dot = (x, y) => bitmap.GetPixel(sticker.GetStickerLeftTop().X + (int)(x * sticker.ScaleVal), sticker.GetStickerLeftTop().Y + (int)(y * sticker.ScaleVal));
                    Assert.Equal(Color.Black.ToArgb(), dot(41.5f, 150).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), dot(44.5f, 150).ToArgb());
                }
            }
        }
    }
}
