/*
 * Drives the formula editor as the property grid would: it finds the grid entry named "Формула"
 * for the item clicked at label point 20,20, then calls that property's UITypeEditor directly.
 * While that modal call runs, the Ui callback works the editor dialog through a posted action.
 * Insert types nothing itself; it raises a double click on a list entry and returns what the
 * formula box then holds. Message boxes that appear are answered from a queue: No first, then Yes.
 * An exception inside the dialog is stored and the dialog closed, so the assertions after the
 * modal call report it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using Common.Label;
using SimplePacking;
using SimplePacking.Formula;
using Xunit;

namespace Designer.Tests
{
    public class FormulaEditorTests
    {
        /// <summary>
        /// Flattens the grid tree depth-first, each item before its children, so an entry at any
        /// depth can be found by label.
        /// </summary>
        private static IEnumerable<GridItem> Items(GridItem item) => new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(Items));

        /// <summary>Double-clicks the entry of that text in a list of the formula editor.</summary>
        private static string Insert(Form dialog, string tab, string list, string entry)
        {
            var text = Ui.Find<TextBox>(dialog, "textBox_formula");
            // Cleared first, so the returned text is only what this one double click inserted.
            text.Text = string.Empty;
            Ui.Find<TabControl>(dialog, "tabControl").SelectedTab = Ui.Find<TabPage>(dialog, tab);
            // Lets the tab change be processed before the list's item bounds are read.
            Application.DoEvents();
            var view = Ui.Find<ListView>(dialog, list);
            var bounds = view.Items.Cast<ListViewItem>().First(item => item.Text == entry).Bounds;
            // OnMouseDoubleClick is protected, so it is reached through reflection; the point is 5
            // px into the item at its vertical middle, e.g. bounds (0,20,100,16) give (5,28).
            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 2, bounds.X + 5, bounds.Y + bounds.Height / 2, 0) });
            return text.Text;
        }

        /// <summary>
        /// The "..." of a text's formula in the property grid opens the editor over the project: a
        /// double click inserts a function, variable, counter, dynamic variable or database field;
        /// a wrong formula shows its error, and OK keeps it only once the user confirms.
        /// </summary>
        [Fact]
        public void FormulaEditor_FromTheGrid_InsertsNamesAndConfirmsAWrongFormula()
        {
            using (var form = Program.CreateMainForm(Ui.Sample))
            {
                form.Show();
                var editor = form.LabelEditor;
                editor.Project.PortionVariables.Add(new StringVariable { Name = "Сорт" });
                editor.Project.BoxCounters.Add(new Counter { Name = "Ящики" });
                editor.Project.DynamicVariables.Add(new DynamicVariable { Name = "Партия" });
                LabelEditorTests.Drag(editor.Sticker, 20, 20, 0, 0);
                var root = editor.PropertyGrid.SelectedGridItem;
                // The selected entry may be nested, so climb to the root before searching the
                // whole tree.
                while (root.Parent != null)
                    root = root.Parent;
                var entry = Items(root).First(item => item.Label == "Формула");
                var context = (ITypeDescriptorContext)entry;
                var formulaEditor = (UITypeEditor)context.PropertyDescriptor.GetEditor(typeof(UITypeEditor));

                var inserted = new List<string>();
                var keptOpen = false;
                Exception failure = null;
                var answers = new Queue<string>(new[] { "No", "Yes" });
                using (var ui = new Ui(dialog =>
                {
                    if (!(dialog is FormulaEditorForm))
                    {
                        // Peek chooses the button, and Dequeue after the click moves on to the
                        // next answer, so the second box gets Yes.
                        dialog.Controls.OfType<Button>().First(button => button.Text == answers.Peek()).PerformClick();
                        return answers.Dequeue() != null;
                    }
                    // Worked after the timer's turn, so that the message box it opens is answered.
                    dialog.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            inserted.Add(Insert(dialog, "tabPage_Functions", "listView_Functions", "FORMAT"));
                            inserted.Add(Insert(dialog, "tabPage_Variables", "listView_Variables", "Сорт"));
                            inserted.Add(Insert(dialog, "tabPage_Counters", "listView_Counters", "Ящики"));
                            inserted.Add(Insert(dialog, "tabPage_DynamicVariables", "listView_DynamicVariables", "Партия"));
                            inserted.Add(Insert(dialog, "tabPage_Fields", "listView_Fields", "Name"));
                            Ui.Find<TextBox>(dialog, "textBox_formula").Text = "'Сыр'+";
                            var error = Ui.Find<Label>(dialog, "label_Error");
                            // The incomplete formula "'Сыр'+" must bring up the error label before
                            // OK is tried.
                            Ui.RunUntil(() => error.Visible);
                            var ok = Ui.Find<Button>(dialog, "button_Ok");
                            // The first OK on the wrong formula is answered No, so the dialog must
                            // still be visible; the second OK is answered Yes and closes it.
                            ok.PerformClick();
                            keptOpen = dialog.Visible;
                            ok.PerformClick();
                        }
                        catch (Exception e)
                        {
                            failure = e;
                            dialog.Close();
                        }
                    }));
                    return true;
                }))
                {
                    // EditValue blocks until the dialog closes; its result is written back through
                    // the descriptor, as the grid does.
                    context.PropertyDescriptor.SetValue(context.Instance, formulaEditor.EditValue(context, (IServiceProvider)entry, "'Сыр'"));
                }

                // Checked first, so an exception thrown inside the dialog surfaces instead of a
                // misleading later assertion.
                Assert.Null(failure);
                Assert.True(keptOpen);
                Assert.Equal(new[] { "FORMAT(,)", "VARIABLE('Product','Сорт')", "COUNTER('Box','Ящики')", "DVAR('Партия')", "FIELD('Name','НОМЕНКЛАТУРА')" }, inserted);
                // The wrong formula is kept on the template's first text item because the user
                // confirmed it.
                Assert.Equal("'Сыр'+", editor.LabelTemplate.Items.OfType<TextBoxLabelItem>().First().Formula);
            }
        }
    }
}
