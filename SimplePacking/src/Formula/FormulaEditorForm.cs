/*
 * Lets a user type a formula, checks it while they type, and lists functions, table fields,
 * variables, counters and dynamic variables that a double-click inserts at the caret. Each text
 * change starts a background NCalc evaluation through the static Functions handlers. The result is
 * passed back to the UI thread, which sets m_hasError, the error label and the border colour, and
 * drops results for text that has since changed. The constructor points the Functions resolvers at
 * this project before the first check runs. OK and closing both wait for every started check, and
 * OK asks for confirmation when the latest check failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Common;
using Common.Formula;
using NCalc;
using SimplePacking.Properties;
using SimplePacking.Utils;

namespace SimplePacking.Formula
{
	/// <summary>
	/// Предоставляет пользователю возможность ввести или отредактировать формулу
	/// </summary>
	public partial class FormulaEditorForm : Form
	{
		/// <summary>
		/// Source of the tables, variables, counters and dynamic variables shown in the lists, and
		/// of the resolver used by the checks.
		/// </summary>
		private readonly Project m_project;
		/// <summary>
		/// Флаг, определяющий, есть ли ошибки в формуле
		/// </summary>
		private bool m_hasError;
		/// <summary>
		/// Every check started since the form opened; it is never cleared, so OK and closing wait
		/// on all of them, though most are long finished.
		/// </summary>
		private readonly List<Task> m_tasks;
		/// <summary>
		/// Passed to every NCalc Expression the checks build.
		/// </summary>
		private readonly CompileOptions m_compileOptions;

		/// <summary>
		/// Формула
		/// </summary>
		public string Formula
		{
			get
			{
				// Returns the text as it stands, including a formula with errors if the user
				// confirmed it on OK.
				return textBox_formula.Text;
			}
		}

		/// <summary>
		/// Checks formulas with CompileOptions.None.
		/// </summary>
		public FormulaEditorForm(Project project, string formula)
			: this(project, formula, CompileOptions.None)
		{ }

		public FormulaEditorForm(Project project, string formula, CompileOptions compileOptions)
		{
			InitializeComponent();

			m_compileOptions = compileOptions;
			m_tasks = new List<Task>();
			m_project = project;
			// One Resolver for this project serves field, weight, variable and CRPT lookups; the
			// setters are static on Functions, so this runs before any check is started.
			Resolver resolver = new Resolver(m_project);
			Functions.SetFieldResolver(resolver);
			Functions.SetWeightResolver(resolver);
			Functions.SetVariableResolver(resolver);
			Functions.SetCRPTResolver(resolver);
			// Assigning Text raises TextChanged, which starts a check and adds it to m_tasks, so
			// this comes after m_tasks and the resolvers are set up.
			textBox_formula.Text = formula;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// The list views can still be null if a resize arrives before InitializeComponent has
			// created them.
			if (listView_Functions != null)
			{
				// Widths are fractions of the list width minus one pixel; for a 1137 px list: 0.2
				// gives 227 - 1 = 226, 0.4 gives 454 - 1 = 453.
				this.columnHeader_FunctionName.Width = (int)(listView_Functions.Width * 0.2) - 1;
				this.columnHeader_FunctionDescription.Width = (int)(listView_Functions.Width * 0.4) - 1;
				this.columnHeader_FunctionExamples.Width = (int)(listView_Functions.Width * 0.4) - 1;
			}

			if (listView_Fields != null)
			{
				this.columnHeader_FieldName.Width = (int)(listView_Fields.Width * 0.7) - 1;
				this.columnHeader_FieldType.Width = (int)(listView_Fields.Width * 0.3) - 1;
			}

			if (listView_Variables != null)
			{
				this.columnHeader_VariableName.Width = (int)(listView_Variables.Width * 0.7) - 1;
				this.columnHeader_VariableType.Width = (int)(listView_Variables.Width * 0.3) - 1;
			}

			if (listView_Counters != null)
			{
				this.columnHeader_CounterName.Width = listView_Counters.Width - 1;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			foreach (var functionInfo in Functions.AllFunctions)
			{
				// The empty seed puts a line break before every example, so examples "A" and "B"
				// become "\r\nA\r\nB"; no examples give an empty string.
				string allExamples = functionInfo.Examples.Aggregate("", (all, current) => all + "\r\n" + current);
				var listViewItem = new ListViewItem(new string[] { functionInfo.Name, functionInfo.Description, allExamples })
				{
					// The FunctionInfo in Tag is what the double-click handler reads the name and
					// parameter count from.
					Tag = functionInfo,
					ToolTipText = string.Format("{0} - {1}\r\n\r\n{2}", functionInfo.Name, functionInfo.Description, allExamples)
				};
				listView_Functions.Items.Add(listViewItem);
			}

			// Tables are looked up by DataSet name; the group key, the second argument, becomes
			// the table name inside inserted FIELD calls, while the header is only displayed.
			LoadTable(m_project.DataSet.Tables["Products"], "НОМЕНКЛАТУРА", "Номенклатура");
			LoadTable(m_project.DataSet.Tables["OZON"], "OZON", "OZON");
			LoadTable(m_project.DataSet.Tables["WB"], "WB", "WB");
            LoadTable(m_project.DataSet.Tables["ProductTypes"], "ТИПЫ_НОМЕНКЛАТУРЫ", "Тип номенклатуры");
			LoadTable(m_project.DataSet.Tables["Containers"], "ТАРА", "Тара");
			LoadTable(m_project.DataSet.Tables["Operators"], "ОПЕРАТОРЫ", "Оператор");

			// Each group key becomes the first argument of the inserted VARIABLE call.
			AddVariable(m_project.PortionVariables, "Product", "Порция");
			AddVariable(m_project.BoxVariables, "Box", "Ящик");
			AddVariable(m_project.ContainterVariables, "Container", "Паллет");
			AddVariable(m_project.OperatorVariables, "Operator", "Оператор");
			AddVariable(m_project.UserRequestVariables, "UserRequest", "По запросу");
			AddVariable(m_project.SystemVariables, "System", "Встроенные");
			AddVariable(m_project.NomenclatureVariables, Project.NomenclatureSetName, "Номенклатура");

			// Each group key becomes the first argument of the inserted COUNTER call.
			AddCounter(m_project.ProductCounters, "Product", "Порция");
			AddCounter(m_project.BoxCounters, "Box", "Ящик");
			AddCounter(m_project.ContainterCounters, "Container", "Паллет");
			AddCounter(m_project.OperatorCounters, "Operator", "Оператор");
			AddCounter(m_project.UserCounters, "UserRequest", "По запросу");

			// Dynamic variables share one group with empty key and header, since DVAR takes only
			// the variable name.
			AddDynamicVariables(m_project.DynamicVariables, "", "");
		}

		private void AddDynamicVariables(System.Collections.ObjectModel.ObservableCollection<DynamicVariable> dynamicVariables, string groupKey, string groupName)
		{
			ListViewGroup lvg = new ListViewGroup(groupKey, groupName);
			listView_DynamicVariables.Groups.Add(lvg);

			ListViewItem[] items = dynamicVariables.Select(dv => new ListViewItem(new string[] { dv.Name }, lvg) { Tag = dv }).ToArray();
            listView_DynamicVariables.Items.AddRange(items);
		}

		private void AddCounter(IEnumerable<Counter> collection, string groupKey, string groupName)
		{
			ListViewGroup lvg = new ListViewGroup(groupKey, groupName);
			listView_Counters.Groups.Add(lvg);
			ListViewItem[] items = collection.Select(counter => new ListViewItem(new string[] { counter.Name }, lvg) { Tag = counter }).ToArray();
			listView_Counters.Items.AddRange(items);
		}

		private void AddVariable(IEnumerable<Variable> collection, string groupKey, string groupName)
		{
			ListViewGroup lvg = new ListViewGroup(groupKey, groupName);
			listView_Variables.Groups.Add(lvg);
			// GetTypeFriendlyName throws ArgumentException for any ValueType outside its four
			// types, which would stop OnLoad.
			var items = collection.Select(variable => new ListViewItem(new string[] { variable.Name, GetTypeFriendlyName(variable.ValueType) }, lvg) { Tag = variable }).ToArray();
			listView_Variables.Items.AddRange(items);
		}

		private void LoadTable(DataTable dataTable, string tableName, string header)
		{
			ListViewGroup lvg = new ListViewGroup(tableName, header);
			listView_Fields.Groups.Add(lvg);
			// Only columns with a caption and one of the four types GetTypeFriendlyName knows are
			// listed, so it cannot throw here; the caption, not the column name, is shown and
			// later inserted.
			foreach (DataColumn dataColumn in dataTable.Columns.OfType<DataColumn>()
				.Where(d => !string.IsNullOrEmpty(d.Caption))
				.Where(d => d.DataType == typeof(DateTime) || d.DataType == typeof(decimal) || d.DataType == typeof(string) || d.DataType == typeof(byte[])))
			{
				var listViewItem = new ListViewItem(new string[] { dataColumn.Caption, GetTypeFriendlyName(dataColumn.DataType) })
				{
					Tag = dataColumn
				};
				listViewItem.Group = lvg;
				listView_Fields.Items.Add(listViewItem);
			}
		}

		/// <summary>
		/// Maps DateTime, decimal, string and byte[] to display names; any other type throws
		/// ArgumentException.
		/// </summary>
		private static string GetTypeFriendlyName(Type t)
		{
			if (t == typeof(DateTime))
			{
				return "Дата";
			}
			else if (t == typeof(decimal))
			{
				return "Число";
			}
			else if (t == typeof(string))
			{
				return "Строка";
			}
			else if (t == typeof(byte[]))
			{
				return "Массив байтов";
			}
			else
			{
				throw new ArgumentException();
			}
		}

		private void textBox_formula_TextChanged(object sender, EventArgs e)
		{
			// Empty text hides the label but starts no check, so m_hasError and the border colour
			// keep the result of the last check.
			if (string.IsNullOrEmpty(textBox_formula.Text))
			{
				label_Error.Visible = false;
				return;
			}

			// Captured so the continuation can tell whether the box still holds the text it
			// checked.
			string formula = textBox_formula.Text;
			Task task = Task.Factory.StartNew(() =>
			{
				Expression expression = new Expression(formula, m_compileOptions);
				expression.EvaluateFunction += Functions.EvaluateFunction;
				// An exception thrown while evaluating faults the task and is read in the
				// continuation through t.Exception.
				expression.Evaluate();
				return expression;
			}).ContinueWith(t =>
			{
				// The continuation runs on a pool thread, so the UI update is marshalled to the
				// form's thread with Invoke, which blocks until it has run.
				this.Invoke(new Action(() =>
				{
					// The checks can end in any order; only the one of the text as it stands now tells.
					if (formula != textBox_formula.Text)
						return;
					// The exception is tested first because reading Result of a faulted task would
					// throw again; GetBaseException unwraps the AggregateException to the original
					// message.
					if (t.Exception != null || t.Result.HasErrors())
					{
						m_hasError = true;
						label_Error.Text = t.Exception != null ? t.Exception.GetBaseException().Message : t.Result.Error;
						label_Error.Visible = true;
						panel_Border.BackColor = Color.OrangeRed;
					}
					else
					{
						m_hasError = false;
						label_Error.Visible = false;
						panel_Border.BackColor = Color.SeaGreen;
					}
				}));
			});
			// Storing the continuation rather than the evaluation means waiting on it also covers
			// the UI update.
			m_tasks.Add(task);
		}

		private void button_Ok_Click(object sender, EventArgs e)
		{
			using (UnderWaitCursor.Do(this, true))
			{
				try
				{
					// Failures of the checks are ignored here. Their outcome reaches this handler
					// only through m_hasError. The checks report through Invoke, so this thread
					// keeps handling messages while it waits.
					while (!Task.WaitAll(m_tasks.ToArray(), 10))
						Application.DoEvents();
				}
				catch { }
			}
			// The flag holds the result of the latest check whose text matched the box when it
			// finished.
			if (m_hasError)
			{
				if (MessageBox.Show(this, global::SimplePacking.Properties.Resources.FormulaEditorForm_Confirm, global::SimplePacking.Properties.Resources.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return;
				}
			}
			// OK as the result lets the caller read Formula.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void listView_Functions_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ListViewItem listViewItem = listView_Functions.GetItemAt(e.X, e.Y);
			if (listViewItem == null)
				return;
			FunctionInfo functionInfo = listViewItem.Tag as FunctionInfo;
			// One comma fewer than the parameter count: 3 parameters give "NAME(,,)", 0 or 1 give
			// "NAME()"; the caret then goes right after the opening bracket.
			string placeholder = string.Format("{0}({1})", functionInfo.Name, new string(',', functionInfo.ParametersCount == 0 ? 0 : functionInfo.ParametersCount - 1));
			int selectionStart = textBox_formula.SelectionStart;
			string text = textBox_formula.Text;
			text = text.Insert(selectionStart, placeholder);
			// Replacing Text starts a new check of the edited formula.
			textBox_formula.Text = text;
			selectionStart += placeholder.IndexOf('(') + 1;
			textBox_formula.SelectionStart = selectionStart;
			textBox_formula.SelectionLength = 0;
			textBox_formula.Focus();
		}

		private void listView_Fields_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ListViewItem listViewItem = listView_Fields.GetItemAt(e.X, e.Y);
			if (listViewItem == null)
				return;
			// The group key from LoadTable plus the column caption give, for example,
			// FIELD('caption','OZON'); the caret goes after the inserted call.
			string tableName = listViewItem.Group.Name;
			string fieldName = listViewItem.SubItems[0].Text;
			string placeholder = @"FIELD('" + fieldName + @"','" + tableName + @"')";
			int selectionStart = textBox_formula.SelectionStart;
			string text = textBox_formula.Text;
			text = text.Insert(selectionStart, placeholder);
			textBox_formula.Text = text;
			selectionStart += placeholder.Length;
			textBox_formula.SelectionStart = selectionStart;
			textBox_formula.SelectionLength = 0;
			textBox_formula.Focus();
		}

		private void listView_Variables_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ListViewItem listViewItem = listView_Variables.GetItemAt(e.X, e.Y);
			if (listViewItem == null)
				return;
			ListViewGroup group = listViewItem.Group;
			Variable dataVariable = listViewItem.Tag as Variable;
			// The group key comes first, then the variable name, matching the grouping built in
			// OnLoad.
			string placeholder = @"VARIABLE('" + group.Name + @"','" + dataVariable.Name + @"')";
			int selectionStart = textBox_formula.SelectionStart;
			string text = textBox_formula.Text;
			text = text.Insert(selectionStart, placeholder);
			textBox_formula.Text = text;
			selectionStart += placeholder.Length;
			textBox_formula.SelectionStart = selectionStart;
			textBox_formula.SelectionLength = 0;
			textBox_formula.Focus();
		}

		private void listView_Counters_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ListViewItem listViewItem = listView_Counters.GetItemAt(e.X, e.Y);
			if (listViewItem == null)
				return;
			ListViewGroup group = listViewItem.Group;
			Counter dataCounter = listViewItem.Tag as Counter;
			// Same layout as for variables: group key first, then the counter name.
			string placeholder = @"COUNTER('" + group.Name + @"','" + dataCounter.Name + @"')";
			int selectionStart = textBox_formula.SelectionStart;
			string text = textBox_formula.Text;
			text = text.Insert(selectionStart, placeholder);
			textBox_formula.Text = text;
			selectionStart += placeholder.Length;
			textBox_formula.SelectionStart = selectionStart;
			textBox_formula.SelectionLength = 0;
			textBox_formula.Focus();
		}

		private void FormulaEditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			using (UnderWaitCursor.Do(this, true))
			{
				try
				{
					// Same wait as on OK, so checks still running when the form closes finish
					// their Invoke calls first; their failures are ignored.
					while (!Task.WaitAll(m_tasks.ToArray(), 10))
						Application.DoEvents();
				}
				catch { }
			}
		}

        private void listView_DynamicVariables_MouseDoubleClick(object sender, MouseEventArgs e)
        {
			ListViewItem listViewItem = listView_DynamicVariables.GetItemAt(e.X, e.Y);
			if (listViewItem == null)
				return;
			DynamicVariable dynamicVariable = listViewItem.Tag as DynamicVariable;
			// Only the name is used; the single empty group plays no part in the inserted call.
			string placeholder = @"DVAR('" + dynamicVariable.Name + @"')";
			int selectionStart = textBox_formula.SelectionStart;
			string text = textBox_formula.Text;
			text = text.Insert(selectionStart, placeholder);
			textBox_formula.Text = text;
			selectionStart += placeholder.Length;
			textBox_formula.SelectionStart = selectionStart;
			textBox_formula.SelectionLength = 0;
			textBox_formula.Focus();
		}
    }
}
