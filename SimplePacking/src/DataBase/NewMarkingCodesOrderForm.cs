/*
 * Dialog that orders marking codes for one chosen GTIN and quantity through Program.HonestSign and
 * records the new order locally. The constructor fills the combo box from the caller's list. The
 * button handler checks the selection and quantity, builds a request with fixed product group and
 * attributes, awaits the server call, and adds a MarkingCodesOrder to the shared
 * Program.HonestSign.MarkingCodesOrders list. Once both checks pass, the handler ends by closing
 * the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using HonestSign;

namespace SimplePacking.DataBase
{
    public partial class NewMarkingCodesOrderForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The gtins list must not be null; its items are shown as given, and the first is
        /// preselected when any exist, so SelectedItem starts non-null.
        /// </summary>
        public NewMarkingCodesOrderForm(List<GtinComboBoxItem> gtins)
        {
            InitializeComponent();

            this.cbeGtin.Properties.Items.AddRange(gtins);
            if (gtins.Count > 0)
            {
                this.cbeGtin.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// An async void event handler, so exceptions from the awaited call are caught inside it
        /// and shown as a message.
        /// </summary>
        private async void sbCreateNewOrder_Click(object sender, EventArgs e)
        {
            if (this.cbeGtin.SelectedItem == null)
            {
                MessageBox.Show(this, "Не выбран GTIN", "Заказ КМ из ЧЗ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                string gtin = ((GtinComboBoxItem)this.cbeGtin.SelectedItem).GTIN;
                string name = ((GtinComboBoxItem)this.cbeGtin.SelectedItem).Name;

                int qty = 0;
                // Empty or non-numeric text leaves qty at 0, so the zero check below rejects it
                // too; the "d" mask on teQty limits typing to integers.
                int.TryParse(this.teQty.Text, out qty);
                if (qty == 0)
                {
                    MessageBox.Show(this, "Нужно указать количество заказываемых КМ отличное от 0", "Заказ КМ из ЧЗ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                this.UseWaitCursor = true;
                // The request holds one product line; only gtin and quantity come from the form,
                // the other fields are fixed.
                MarkingCodesOrderReques markingCodesOrderReques = new MarkingCodesOrderReques();
                markingCodesOrderReques.productGroup = "milk";

                markingCodesOrderReques.products = new List<OrderProduct>();
                markingCodesOrderReques.products.Add(new OrderProduct()
                {
                    gtin = gtin,
                    cisType = "UNIT",
                    quantity = qty,
                    serialNumberType = "OPERATOR",
                    templateId = 20
                });

                markingCodesOrderReques.attributes = new Dictionary<string, string>();
                markingCodesOrderReques.attributes.Add("releaseMethodType", "PRODUCTION");
                markingCodesOrderReques.attributes.Add("createMethodType", "SELF_MADE");

                MarkingCodesOrderResponse markingCodesOrderResponse = await Program.HonestSign.CreateAnOrderForTheIssueOfMarkingCodesAsync(Program.HonestSign.Settings.Token, markingCodesOrderReques);

                // Expected completion is the response's ExpectedCompleteTimestamp, taken as
                // milliseconds from now, plus one more minute. For example, 120000 gives a time
                // three minutes from now. The server has the order now, so it is Sent; the
                // orders dialog makes it Ready once that time has passed.
                MarkingCodesOrder markingCodesOrder = new MarkingCodesOrder() 
                { OrderId = markingCodesOrderResponse.OrderId,
                    DateTime1 = DateTime.Now,
                    Product = name,
                    GTIN = gtin,
                    Qty = qty,
                    Status = OrderStatus.Sent,
                    DateTime2 = DateTime.Now.AddMilliseconds(markingCodesOrderResponse.ExpectedCompleteTimestamp).AddMinutes(1)
                };
                // The form keeps no copy of the order; other code reads it from this shared list.
                Program.HonestSign.MarkingCodesOrders.Add(markingCodesOrder);

                this.UseWaitCursor = false;
            }
            catch (Exception ex)
            {
                // Only the exception's text is shown, and execution then goes on to close the
                // dialog.
                MessageBox.Show(this, ex.Message, "Заказ КМ из ЧЗ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
