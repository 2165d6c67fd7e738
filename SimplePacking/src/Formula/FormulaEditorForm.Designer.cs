namespace SimplePacking.Formula
{
	partial class FormulaEditorForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormulaEditorForm));
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_Ok = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_formula = new System.Windows.Forms.TextBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage_Functions = new System.Windows.Forms.TabPage();
			this.listView_Functions = new System.Windows.Forms.ListView();
			this.columnHeader_FunctionName = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_FunctionDescription = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_FunctionExamples = new System.Windows.Forms.ColumnHeader();
			this.tabPage_Variables = new System.Windows.Forms.TabPage();
			this.listView_Variables = new System.Windows.Forms.ListView();
			this.columnHeader_VariableName = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_VariableType = new System.Windows.Forms.ColumnHeader();
			this.tabPage_Counters = new System.Windows.Forms.TabPage();
			this.listView_Counters = new System.Windows.Forms.ListView();
			this.columnHeader_CounterName = new System.Windows.Forms.ColumnHeader();
			this.tabPage_Fields = new System.Windows.Forms.TabPage();
			this.listView_Fields = new System.Windows.Forms.ListView();
			this.columnHeader_FieldName = new System.Windows.Forms.ColumnHeader();
			this.columnHeader_FieldType = new System.Windows.Forms.ColumnHeader();
			this.label_Error = new System.Windows.Forms.Label();
			this.panel_Border = new System.Windows.Forms.Panel();
			this.tabPage_DynamicVariables = new System.Windows.Forms.TabPage();
			this.listView_DynamicVariables = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.tabControl.SuspendLayout();
			this.tabPage_Functions.SuspendLayout();
			this.tabPage_Variables.SuspendLayout();
			this.tabPage_Counters.SuspendLayout();
			this.tabPage_Fields.SuspendLayout();
			this.panel_Border.SuspendLayout();
			this.tabPage_DynamicVariables.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Cancel
			// 
			this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Cancel.Location = new System.Drawing.Point(1081, 716);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(87, 27);
			this.button_Cancel.TabIndex = 3;
			this.button_Cancel.Text = "Отмена";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// button_Ok
			// 
			this.button_Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Ok.Location = new System.Drawing.Point(988, 716);
			this.button_Ok.Name = "button_Ok";
			this.button_Ok.Size = new System.Drawing.Size(87, 27);
			this.button_Ok.TabIndex = 2;
			this.button_Ok.Text = "ОК";
			this.button_Ok.UseVisualStyleBackColor = true;
			this.button_Ok.Click += new System.EventHandler(this.button_Ok_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Формула:";
			// 
			// textBox_formula
			// 
			this.textBox_formula.AcceptsReturn = true;
			this.textBox_formula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_formula.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox_formula.Font = new System.Drawing.Font("Lucida Console", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBox_formula.Location = new System.Drawing.Point(3, 3);
			this.textBox_formula.Multiline = true;
			this.textBox_formula.Name = "textBox_formula";
			this.textBox_formula.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_formula.Size = new System.Drawing.Size(1142, 147);
			this.textBox_formula.TabIndex = 1;
			this.textBox_formula.TextChanged += new System.EventHandler(this.textBox_formula_TextChanged);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabPage_Functions);
			this.tabControl.Controls.Add(this.tabPage_Variables);
			this.tabControl.Controls.Add(this.tabPage_Counters);
			this.tabControl.Controls.Add(this.tabPage_DynamicVariables);
			this.tabControl.Controls.Add(this.tabPage_Fields);
			this.tabControl.Location = new System.Drawing.Point(17, 259);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(1151, 409);
			this.tabControl.TabIndex = 1;
			// 
			// tabPage_Functions
			// 
			this.tabPage_Functions.Controls.Add(this.listView_Functions);
			this.tabPage_Functions.Location = new System.Drawing.Point(4, 29);
			this.tabPage_Functions.Name = "tabPage_Functions";
			this.tabPage_Functions.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Functions.Size = new System.Drawing.Size(1143, 376);
			this.tabPage_Functions.TabIndex = 0;
			this.tabPage_Functions.Text = "Функции";
			this.tabPage_Functions.UseVisualStyleBackColor = true;
			// 
			// listView_Functions
			// 
			this.listView_Functions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader_FunctionName,
			this.columnHeader_FunctionDescription,
			this.columnHeader_FunctionExamples});
			this.listView_Functions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Functions.FullRowSelect = true;
			this.listView_Functions.GridLines = true;
			this.listView_Functions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_Functions.HideSelection = false;
			this.listView_Functions.Location = new System.Drawing.Point(3, 3);
			this.listView_Functions.Name = "listView_Functions";
			this.listView_Functions.ShowItemToolTips = true;
			this.listView_Functions.Size = new System.Drawing.Size(1137, 370);
			this.listView_Functions.TabIndex = 0;
			this.listView_Functions.UseCompatibleStateImageBehavior = false;
			this.listView_Functions.View = System.Windows.Forms.View.Details;
			this.listView_Functions.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Functions_MouseDoubleClick);
			// 
			// columnHeader_FunctionName
			// 
			this.columnHeader_FunctionName.Text = "Функция";
			this.columnHeader_FunctionName.Width = 116;
			// 
			// columnHeader_FunctionDescription
			// 
			this.columnHeader_FunctionDescription.Text = "Описание";
			this.columnHeader_FunctionDescription.Width = 284;
			// 
			// columnHeader_FunctionExamples
			// 
			this.columnHeader_FunctionExamples.Text = "Пример";
			// 
			// tabPage_Variables
			// 
			this.tabPage_Variables.Controls.Add(this.listView_Variables);
			this.tabPage_Variables.Location = new System.Drawing.Point(4, 29);
			this.tabPage_Variables.Name = "tabPage_Variables";
			this.tabPage_Variables.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Variables.Size = new System.Drawing.Size(1143, 376);
			this.tabPage_Variables.TabIndex = 1;
			this.tabPage_Variables.Text = "Переменные";
			this.tabPage_Variables.UseVisualStyleBackColor = true;
			// 
			// listView_Variables
			// 
			this.listView_Variables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader_VariableName,
			this.columnHeader_VariableType});
			this.listView_Variables.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Variables.FullRowSelect = true;
			this.listView_Variables.GridLines = true;
			this.listView_Variables.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_Variables.HideSelection = false;
			this.listView_Variables.Location = new System.Drawing.Point(3, 3);
			this.listView_Variables.MultiSelect = false;
			this.listView_Variables.Name = "listView_Variables";
			this.listView_Variables.Size = new System.Drawing.Size(1137, 370);
			this.listView_Variables.TabIndex = 0;
			this.listView_Variables.UseCompatibleStateImageBehavior = false;
			this.listView_Variables.View = System.Windows.Forms.View.Details;
			this.listView_Variables.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Variables_MouseDoubleClick);
			// 
			// columnHeader_VariableName
			// 
			this.columnHeader_VariableName.Text = "Переменная";
			this.columnHeader_VariableName.Width = 162;
			// 
			// columnHeader_VariableType
			// 
			this.columnHeader_VariableType.Text = "Тип";
			this.columnHeader_VariableType.Width = 298;
			// 
			// tabPage_Counters
			// 
			this.tabPage_Counters.Controls.Add(this.listView_Counters);
			this.tabPage_Counters.Location = new System.Drawing.Point(4, 29);
			this.tabPage_Counters.Name = "tabPage_Counters";
			this.tabPage_Counters.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Counters.Size = new System.Drawing.Size(1143, 376);
			this.tabPage_Counters.TabIndex = 3;
			this.tabPage_Counters.Text = "Счетчики";
			this.tabPage_Counters.UseVisualStyleBackColor = true;
			// 
			// listView_Counters
			// 
			this.listView_Counters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader_CounterName});
			this.listView_Counters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Counters.FullRowSelect = true;
			this.listView_Counters.GridLines = true;
			this.listView_Counters.HideSelection = false;
			this.listView_Counters.Location = new System.Drawing.Point(3, 3);
			this.listView_Counters.Name = "listView_Counters";
			this.listView_Counters.Size = new System.Drawing.Size(1137, 370);
			this.listView_Counters.TabIndex = 0;
			this.listView_Counters.UseCompatibleStateImageBehavior = false;
			this.listView_Counters.View = System.Windows.Forms.View.Details;
			this.listView_Counters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Counters_MouseDoubleClick);
			// 
			// columnHeader_CounterName
			// 
			this.columnHeader_CounterName.Text = "Имя";
			this.columnHeader_CounterName.Width = 825;
			// 
			// tabPage_Fields
			// 
			this.tabPage_Fields.Controls.Add(this.listView_Fields);
			this.tabPage_Fields.Location = new System.Drawing.Point(4, 29);
			this.tabPage_Fields.Name = "tabPage_Fields";
			this.tabPage_Fields.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Fields.Size = new System.Drawing.Size(1143, 376);
			this.tabPage_Fields.TabIndex = 2;
			this.tabPage_Fields.Text = "База данных";
			this.tabPage_Fields.UseVisualStyleBackColor = true;
			// 
			// listView_Fields
			// 
			this.listView_Fields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader_FieldName,
			this.columnHeader_FieldType});
			this.listView_Fields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_Fields.FullRowSelect = true;
			this.listView_Fields.GridLines = true;
			this.listView_Fields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView_Fields.HideSelection = false;
			this.listView_Fields.Location = new System.Drawing.Point(3, 3);
			this.listView_Fields.Name = "listView_Fields";
			this.listView_Fields.Size = new System.Drawing.Size(1137, 370);
			this.listView_Fields.TabIndex = 0;
			this.listView_Fields.UseCompatibleStateImageBehavior = false;
			this.listView_Fields.View = System.Windows.Forms.View.Details;
			this.listView_Fields.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_Fields_MouseDoubleClick);
			// 
			// columnHeader_FieldName
			// 
			this.columnHeader_FieldName.Text = "Поле";
			// 
			// columnHeader_FieldType
			// 
			this.columnHeader_FieldType.Text = "Тип";
			// 
			// label_Error
			// 
			this.label_Error.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label_Error.BackColor = System.Drawing.SystemColors.Control;
			this.label_Error.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.label_Error.ForeColor = System.Drawing.Color.Red;
			this.label_Error.Location = new System.Drawing.Point(17, 209);
			this.label_Error.Name = "label_Error";
			this.label_Error.Size = new System.Drawing.Size(1151, 37);
			this.label_Error.TabIndex = 5;
			// 
			// panel_Border
			// 
			this.panel_Border.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_Border.BackColor = System.Drawing.Color.SeaGreen;
			this.panel_Border.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_Border.Controls.Add(this.textBox_formula);
			this.panel_Border.Location = new System.Drawing.Point(17, 41);
			this.panel_Border.Name = "panel_Border";
			this.panel_Border.Size = new System.Drawing.Size(1151, 155);
			this.panel_Border.TabIndex = 0;
			this.panel_Border.TabStop = true;
			// 
			// tabPage_DynamicVariables
			// 
			this.tabPage_DynamicVariables.Controls.Add(this.listView_DynamicVariables);
			this.tabPage_DynamicVariables.Location = new System.Drawing.Point(4, 29);
			this.tabPage_DynamicVariables.Name = "tabPage_DynamicVariables";
			this.tabPage_DynamicVariables.Size = new System.Drawing.Size(1143, 376);
			this.tabPage_DynamicVariables.TabIndex = 4;
			this.tabPage_DynamicVariables.Text = "Динамические переменные";
			this.tabPage_DynamicVariables.UseVisualStyleBackColor = true;
			// 
			// listView_DynamicVariables
			// 
			this.listView_DynamicVariables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.listView_DynamicVariables.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_DynamicVariables.FullRowSelect = true;
			this.listView_DynamicVariables.GridLines = true;
			this.listView_DynamicVariables.HideSelection = false;
			this.listView_DynamicVariables.Location = new System.Drawing.Point(0, 0);
			this.listView_DynamicVariables.Name = "listView_DynamicVariables";
			this.listView_DynamicVariables.Size = new System.Drawing.Size(1143, 376);
			this.listView_DynamicVariables.TabIndex = 1;
			this.listView_DynamicVariables.UseCompatibleStateImageBehavior = false;
			this.listView_DynamicVariables.View = System.Windows.Forms.View.Details;
			this.listView_DynamicVariables.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_DynamicVariables_MouseDoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Имя";
			this.columnHeader1.Width = 825;
			// 
			// FormulaEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1182, 753);
			this.Controls.Add(this.panel_Border);
			this.Controls.Add(this.label_Error);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button_Ok);
			this.Controls.Add(this.button_Cancel);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormulaEditorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Редактор формул";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormulaEditorForm_FormClosing);
			this.tabControl.ResumeLayout(false);
			this.tabPage_Functions.ResumeLayout(false);
			this.tabPage_Variables.ResumeLayout(false);
			this.tabPage_Counters.ResumeLayout(false);
			this.tabPage_Fields.ResumeLayout(false);
			this.panel_Border.ResumeLayout(false);
			this.panel_Border.PerformLayout();
			this.tabPage_DynamicVariables.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.Button button_Ok;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_formula;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage_Functions;
		private System.Windows.Forms.ListView listView_Functions;
		private System.Windows.Forms.ColumnHeader columnHeader_FunctionName;
		private System.Windows.Forms.ColumnHeader columnHeader_FunctionDescription;
		private System.Windows.Forms.TabPage tabPage_Variables;
		private System.Windows.Forms.ListView listView_Variables;
		private System.Windows.Forms.TabPage tabPage_Fields;
		private System.Windows.Forms.Label label_Error;
		private System.Windows.Forms.ColumnHeader columnHeader_VariableName;
		private System.Windows.Forms.ColumnHeader columnHeader_VariableType;
		private System.Windows.Forms.ListView listView_Fields;
		private System.Windows.Forms.ColumnHeader columnHeader_FieldName;
		private System.Windows.Forms.ColumnHeader columnHeader_FieldType;
		private System.Windows.Forms.ColumnHeader columnHeader_FunctionExamples;
		private System.Windows.Forms.Panel panel_Border;
		private System.Windows.Forms.TabPage tabPage_Counters;
		private System.Windows.Forms.ListView listView_Counters;
		private System.Windows.Forms.ColumnHeader columnHeader_CounterName;
		private System.Windows.Forms.TabPage tabPage_DynamicVariables;
		private System.Windows.Forms.ListView listView_DynamicVariables;
		private System.Windows.Forms.ColumnHeader columnHeader1;
	}
}
