namespace SimplePacking.DataBase
{
    partial class NewMarkingCodesOrderForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewMarkingCodesOrderForm));
            this.cbeGtin = new DevExpress.XtraEditors.ComboBoxEdit();
            this.teQty = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.sbCreateNewOrder = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.cbeGtin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teQty.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cbeGtin
            // 
            this.cbeGtin.EditValue = "";
            this.cbeGtin.Location = new System.Drawing.Point(96, 15);
            this.cbeGtin.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cbeGtin.Name = "cbeGtin";
            this.cbeGtin.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbeGtin.Size = new System.Drawing.Size(320, 22);
            this.cbeGtin.TabIndex = 0;
            // 
            // teQty
            // 
            this.teQty.EditValue = "0";
            this.teQty.Location = new System.Drawing.Point(96, 47);
            this.teQty.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.teQty.Name = "teQty";
            this.teQty.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
            this.teQty.Properties.MaskSettings.Set("mask", "d");
            this.teQty.Size = new System.Drawing.Size(320, 22);
            this.teQty.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(14, 55);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(73, 16);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Количество:";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(14, 23);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(33, 16);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "GTIN:";
            // 
            // sbCreateNewOrder
            // 
            this.sbCreateNewOrder.Location = new System.Drawing.Point(317, 79);
            this.sbCreateNewOrder.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.sbCreateNewOrder.Name = "sbCreateNewOrder";
            this.sbCreateNewOrder.Size = new System.Drawing.Size(98, 32);
            this.sbCreateNewOrder.TabIndex = 4;
            this.sbCreateNewOrder.Text = "Создать";
            this.sbCreateNewOrder.Click += new System.EventHandler(this.sbCreateNewOrder_Click);
            // 
            // NewMarkingCodesOrderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 119);
            this.Controls.Add(this.sbCreateNewOrder);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.teQty);
            this.Controls.Add(this.cbeGtin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("NewMarkingCodesOrderForm.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewMarkingCodesOrderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Новый заказ кодов маркировки";
            ((System.ComponentModel.ISupportInitialize)(this.cbeGtin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teQty.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.ComboBoxEdit cbeGtin;
        private DevExpress.XtraEditors.TextEdit teQty;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton sbCreateNewOrder;
    }
}
