namespace SimplePacking.Label
{
    partial class ProjectObserver
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_Products;
        private System.Windows.Forms.ListView listView_products;
        private System.Windows.Forms.TabPage tabPage_Variables;
        private System.Windows.Forms.ColumnHeader columnHeader_Name;
        private VariableObserver variableObserver;
        private System.Windows.Forms.TabPage tabPage_Container;
        private System.Windows.Forms.ListView listView_containers;
        private System.Windows.Forms.TabPage tabPage_Operator;
        private System.Windows.Forms.ListView listView_operators;
        private System.Windows.Forms.ColumnHeader columnHeader_ContainterName;
        private System.Windows.Forms.ColumnHeader columnHeader_OperatorName;
        private System.Windows.Forms.TableLayoutPanel NomenclatureTableContainer;
        private System.Windows.Forms.TextBox SearchTextBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_Products = new System.Windows.Forms.TabPage();
            this.NomenclatureTableContainer = new System.Windows.Forms.TableLayoutPanel();
            this.listView_products = new System.Windows.Forms.ListView();
            this.columnHeader_Name = new System.Windows.Forms.ColumnHeader();
            this.SearchTextBox = new System.Windows.Forms.TextBox();
            this.tabPage_Container = new System.Windows.Forms.TabPage();
            this.listView_containers = new System.Windows.Forms.ListView();
            this.columnHeader_ContainterName = new System.Windows.Forms.ColumnHeader();
            this.tabPage_Operator = new System.Windows.Forms.TabPage();
            this.listView_operators = new System.Windows.Forms.ListView();
            this.columnHeader_OperatorName = new System.Windows.Forms.ColumnHeader();
            this.tabPage_Variables = new System.Windows.Forms.TabPage();
            this.variableObserver = new VariableObserver();
            this.tabControl.SuspendLayout();
            this.tabPage_Products.SuspendLayout();
            this.NomenclatureTableContainer.SuspendLayout();
            this.tabPage_Container.SuspendLayout();
            this.tabPage_Operator.SuspendLayout();
            this.tabPage_Variables.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage_Products);
            this.tabControl.Controls.Add(this.tabPage_Container);
            this.tabControl.Controls.Add(this.tabPage_Operator);
            this.tabControl.Controls.Add(this.tabPage_Variables);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(314, 317);
            this.tabControl.TabIndex = 0;
            // 
            // tabPage_Products
            // 
            this.tabPage_Products.Controls.Add(this.NomenclatureTableContainer);
            this.tabPage_Products.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Products.Name = "tabPage_Products";
            this.tabPage_Products.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Products.Size = new System.Drawing.Size(306, 291);
            this.tabPage_Products.TabIndex = 0;
            this.tabPage_Products.Text = "Номенклатура";
            this.tabPage_Products.UseVisualStyleBackColor = true;
            // 
            // NomenclatureTableContainer
            // 
            this.NomenclatureTableContainer.ColumnCount = 1;
            this.NomenclatureTableContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.NomenclatureTableContainer.Controls.Add(this.listView_products, 0, 1);
            this.NomenclatureTableContainer.Controls.Add(this.SearchTextBox, 0, 0);
            this.NomenclatureTableContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NomenclatureTableContainer.Location = new System.Drawing.Point(3, 3);
            this.NomenclatureTableContainer.Name = "NomenclatureTableContainer";
            this.NomenclatureTableContainer.RowCount = 2;
            this.NomenclatureTableContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.NomenclatureTableContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.NomenclatureTableContainer.Size = new System.Drawing.Size(300, 285);
            this.NomenclatureTableContainer.TabIndex = 1;
            // 
            // listView_products
            // 
            this.listView_products.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_Name});
            this.listView_products.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_products.FullRowSelect = true;
            this.listView_products.GridLines = true;
            this.listView_products.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_products.Location = new System.Drawing.Point(3, 29);
            this.listView_products.MultiSelect = false;
            this.listView_products.Name = "listView_products";
            this.listView_products.ShowItemToolTips = true;
            this.listView_products.Size = new System.Drawing.Size(294, 253);
            this.listView_products.TabIndex = 0;
            this.listView_products.UseCompatibleStateImageBehavior = false;
            this.listView_products.View = System.Windows.Forms.View.Details;
            this.listView_products.SelectedIndexChanged += new System.EventHandler(this.listView_products_SelectedIndexChanged);
            this.listView_products.Resize += new System.EventHandler(this.listView_products_Resize);
            // 
            // SearchTextBox
            // 
            this.SearchTextBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.SearchTextBox.ForeColor = System.Drawing.Color.Gray;
            this.SearchTextBox.Location = new System.Drawing.Point(3, 3);
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.Size = new System.Drawing.Size(294, 20);
            this.SearchTextBox.TabIndex = 1;
            this.SearchTextBox.Text = "Поиск по названию";
            this.SearchTextBox.TextChanged += new System.EventHandler(this.SearchTextBox_TextChanged);
            this.SearchTextBox.Enter += new System.EventHandler(this.SearchTextBox_Enter);
            this.SearchTextBox.Leave += new System.EventHandler(this.SearchTextBox_Leave);
            // 
            // tabPage_Container
            // 
            this.tabPage_Container.Controls.Add(this.listView_containers);
            this.tabPage_Container.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Container.Name = "tabPage_Container";
            this.tabPage_Container.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Container.Size = new System.Drawing.Size(306, 291);
            this.tabPage_Container.TabIndex = 2;
            this.tabPage_Container.Text = "Тара";
            this.tabPage_Container.UseVisualStyleBackColor = true;
            // 
            // listView_containers
            // 
            this.listView_containers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_ContainterName});
            this.listView_containers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_containers.FullRowSelect = true;
            this.listView_containers.GridLines = true;
            this.listView_containers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_containers.Location = new System.Drawing.Point(3, 3);
            this.listView_containers.MultiSelect = false;
            this.listView_containers.Name = "listView_containers";
            this.listView_containers.Size = new System.Drawing.Size(300, 285);
            this.listView_containers.TabIndex = 0;
            this.listView_containers.UseCompatibleStateImageBehavior = false;
            this.listView_containers.View = System.Windows.Forms.View.Details;
            this.listView_containers.SelectedIndexChanged += new System.EventHandler(this.listView_containers_SelectedIndexChanged);
            this.listView_containers.Resize += new System.EventHandler(this.listView_containers_Resize);
            // 
            // tabPage_Operator
            // 
            this.tabPage_Operator.Controls.Add(this.listView_operators);
            this.tabPage_Operator.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Operator.Name = "tabPage_Operator";
            this.tabPage_Operator.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Operator.Size = new System.Drawing.Size(306, 291);
            this.tabPage_Operator.TabIndex = 3;
            this.tabPage_Operator.Text = "Оператор";
            this.tabPage_Operator.UseVisualStyleBackColor = true;
            // 
            // listView_operators
            // 
            this.listView_operators.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_OperatorName});
            this.listView_operators.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_operators.FullRowSelect = true;
            this.listView_operators.GridLines = true;
            this.listView_operators.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_operators.Location = new System.Drawing.Point(3, 3);
            this.listView_operators.Name = "listView_operators";
            this.listView_operators.Size = new System.Drawing.Size(300, 285);
            this.listView_operators.TabIndex = 0;
            this.listView_operators.UseCompatibleStateImageBehavior = false;
            this.listView_operators.View = System.Windows.Forms.View.Details;
            this.listView_operators.SelectedIndexChanged += new System.EventHandler(this.listView_operators_SelectedIndexChanged);
            this.listView_operators.Resize += new System.EventHandler(this.listView_operators_Resize);
            // 
            // tabPage_Variables
            // 
            this.tabPage_Variables.Controls.Add(this.variableObserver);
            this.tabPage_Variables.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Variables.Name = "tabPage_Variables";
            this.tabPage_Variables.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Variables.Size = new System.Drawing.Size(306, 291);
            this.tabPage_Variables.TabIndex = 1;
            this.tabPage_Variables.Text = "Переменные";
            this.tabPage_Variables.UseVisualStyleBackColor = true;
            // 
            // variableObserver
            // 
            this.variableObserver.Dock = System.Windows.Forms.DockStyle.Fill;
            this.variableObserver.Location = new System.Drawing.Point(3, 3);
            this.variableObserver.Name = "variableObserver";
            this.variableObserver.Size = new System.Drawing.Size(300, 285);
            this.variableObserver.TabIndex = 0;
            // 
            // ProjectObserver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "ProjectObserver";
            this.Size = new System.Drawing.Size(314, 317);
            this.tabControl.ResumeLayout(false);
            this.tabPage_Products.ResumeLayout(false);
            this.NomenclatureTableContainer.ResumeLayout(false);
            this.NomenclatureTableContainer.PerformLayout();
            this.tabPage_Container.ResumeLayout(false);
            this.tabPage_Operator.ResumeLayout(false);
            this.tabPage_Variables.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
