/*
 * A window that lists marking-code orders from the HonestSign service and lets the user create an
 * order, download the codes of a finished order into the project's data set, and refresh order
 * statuses. The grid is bound through bindingSource to the shared
 * Program.HonestSign.MarkingCodesOrders collection, and every handler that changes an order saves
 * that collection and then resets the bindings. Network actions first pass through GettingToken,
 * which reuses the stored token or requests a new one. Downloaded codes are written as one header
 * row in the "HonestSigns" table plus one row per code in "HonestSignCodes", linked by the
 * header's Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Common;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using HonestSign;

using SimplePacking.Utils;

namespace SimplePacking.DataBase;

/// <summary>
/// The grid rows are MarkingCodesOrder objects, so each handler casts grid rows back to that type
/// and changes them in place.
/// </summary>
public class MarkingCodesOrdersForm : XtraForm
{
    /// <summary>
    /// The project whose DataSet supplies the "Products" table for new orders and receives the
    /// "HonestSigns" and "HonestSignCodes" tables for downloaded codes.
    /// </summary>
    Project m_project;

    public MarkingCodesOrdersForm (Project project)
    {
        // This must run first, because it creates bindingSource and gridView1, which the next
        // lines use.
        InitializeComponent ();
        m_project = project;
        // Replaces the design-time type placeholder set in InitializeComponent with the live order
        // collection, so the grid shows and edits the shared objects themselves.
        bindingSource.DataSource = Program.HonestSign.MarkingCodesOrders;
        // Promotes orders whose ready time has already passed as soon as the window opens, then
        // saves and redraws.
        OrdersRefresh ();
    }

    /// <summary>
    ///    Получить авторизационный токен
    /// </summary>
    /// <returns>
    ///    <see langword="true"/> - токен получен,
    ///    <see langword="false"/> - токен не получен
    /// </returns>
    private async Task<bool> GetTokenAsync ()
    {
        try
        {
            // Two service calls in sequence: the first result is passed whole to the second, which
            // returns the token string.
            UUIDAndDataResponse uuidAndData = await Program.HonestSign.GetUUIDAndDataAsync ();
            string token = await Program.HonestSign.GetTokenAsync (uuidAndData);
            // The token and its local creation time are stored together in the shared settings;
            // GettingToken later reads both to decide whether to renew.
            Program.HonestSign.Settings.Token = token;
            Program.HonestSign.Settings.TokenCreateDateTime = DateTime.Now;
            return true;
        }
        catch (Exception ex)
        {
            // A failed request is reported here rather than thrown, so callers only check the
            // false result and stop.
            MessageBox.Show (
                owner: this,
                text: ex.Message,
                caption: "Заказ КМ из ЧЗ",
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Warning);

            return false;
        }
    }

    /// <summary>
    /// Returns true when a usable token is already stored or a new one was obtained. It renews when
    /// the stored token is blank or whitespace, or is 10 hours old or older. It returns false only
    /// when renewal fails, after GetTokenAsync has shown the error.
    /// </summary>
    private async Task<bool> GettingToken ()
    {
        if (string.IsNullOrWhiteSpace (Program.HonestSign.Settings.Token))
        {
            return await GetTokenAsync ();
        }
        else
        {
            // Example: a token created at 09:00 is reused at 18:59 (9.98 hours), but at 19:00
            // TotalHours is exactly 10 and a new token is requested.
            TimeSpan timeSpan = DateTime.Now.Subtract (Program.HonestSign.Settings.TokenCreateDateTime);
            if (timeSpan.TotalHours >= 10)
            {
                return await GetTokenAsync ();
            }
        }
        return true;
    }

    /// <summary>
    /// Creates a new order. This handler is also attached to the navigator's "Add new" button, so
    /// both controls open the same dialog instead of adding a blank grid row.
    /// </summary>
    private async void tslNewOrder_Click (object sender, EventArgs e)
    {
        // Products must have a GTIN column, because the loop below reads row["GTIN"] on every row
        // and would throw without it.
        if (!m_project.DataSet.Tables ["Products"].Columns.Contains ("GTIN"))
        {
            MessageBox.Show (
                owner: this,
                text: "Нет поля с наименованием \"GTIN\"!\r\n " +
                      "Создайте новое поле \"GTIN\" (тип данных - текстовое) и заполните его.",
                caption: "Заказ КМ из ЧЗ",
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Warning);
            return;
        }

        // Builds the product choices for the dialog from Products rows where both Name and GTIN
        // are filled in.
        List<GtinComboBoxItem> gtins = [];
        foreach (DataRow row in m_project.DataSet.Tables ["Products"].Rows)
        {
            if (row ["Name"] != DBNull.Value && row ["GTIN"] != DBNull.Value)
            {
                string name = (string)row ["Name"];
                string gtin = string.Empty;
                // GTIN may be stored as text or as a decimal, for example 123m becomes "123". Any
                // other type leaves gtin empty, and the row is skipped by the next check.
                if (row ["GTIN"] is string)
                {
                    gtin = (string)row ["GTIN"];
                }
                else if (row ["GTIN"] is decimal)
                {
                    gtin = ((decimal)row ["GTIN"]).ToString ();
                }

                // Both values must contain non-whitespace text, so a product with a blank name or
                // GTIN never reaches the dialog.
                if (!string.IsNullOrWhiteSpace (name) && !string.IsNullOrWhiteSpace (gtin))
                {
                    GtinComboBoxItem gtinComboBoxItem = new (name, gtin);
                    gtins.Add (gtinComboBoxItem);
                }
            }
        }

        // The token is checked after the product list is built but before the dialog opens, so a
        // failed token request never shows the dialog.
        if (!await GettingToken ())
        {
            return;
        }

        using NewMarkingCodesOrderForm form = new (gtins);
        // The grid is redrawn only when the dialog closes with OK; the order collection it reads
        // from is the shared one set in the constructor.
        if (form.ShowDialog () == DialogResult.OK)
        {
            bindingSource.ResetBindings (false);
        }
    }

    /// <summary>
    /// Downloads the codes of the selected order into the project tables and marks the order
    /// Received. Any exception after the order is read marks it Error instead.
    /// </summary>
    private async void tslGetMarkingCodes_Click (object sender, EventArgs e)
    {
        // Only the first selected row is processed, even if several are selected.
        int[] selectedRows = gridView1.GetSelectedRows ();
        if (selectedRows.Length == 0)
        {
            MessageBox.Show (
                owner: this,
                text: "Нужно выбрать заказ",
                caption: "Заказ КМ из ЧЗ",
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Warning);

            return;
        }
        MarkingCodesOrder order = (MarkingCodesOrder)gridView1.GetRow (selectedRows [0]);

        try
        {
            // A Received order has had its codes added already, so it is not downloaded again.
            if (order.Status == OrderStatus.Received)
            {
                MessageBox.Show (
                    owner: this,
                    text: "Коды заказа уже получены",
                    caption: "Заказ КМ из ЧЗ",
                    buttons: MessageBoxButtons.OK,
                    icon: MessageBoxIcon.Warning);
                return;
            }

            // Readiness is judged by the clock against DateTime2. This check comes before the
            // token step, so an order that is not ready never triggers a renewal.
            if (DateTime.Now < order.DateTime2)
            {
                MessageBox.Show (
                    owner: this,
                    text: "Заказ еще не готов",
                    caption: "Заказ КМ из ЧЗ",
                    buttons: MessageBoxButtons.OK,
                    icon: MessageBoxIcon.Warning);
                return;
            }

            if (!await GettingToken ())
            {
                return;
            }

            // Requests the order's codes by id, quantity and GTIN using the token that
            // GettingToken has just checked or renewed.
            MarkingCodesFromOrderResponse markingCodesFromOrderResponse = await Program.HonestSign.GetMarkingCodesFromTheOrderAsync (
                orderId: order.OrderId,
                qty: order.Qty,
                token: Program.HonestSign.Settings.Token,
                gtin: order.GTIN);

            // The header table is created on first use, so the code below can always add a row to
            // it.
            DataTable table = m_project.DataSet.Tables ["HonestSigns"];
            if (table is null)
            {
                // Создание таблицы данных Честного знака
                table = Helpers.CreateHonestSignTable (m_project);
            }
            // One header row per download: the order id fills both Name and SourceFilePath, and
            // Count holds the number of codes received. The row is added to its table before the
            // codes are written.
            DataRow headerRow = table.NewRow ();
            headerRow ["Name"] = order.OrderId;
            headerRow ["SourceFilePath"] = order.OrderId;
            headerRow ["Count"] = markingCodesFromOrderResponse.Codes.Count;
            headerRow ["LoadDateTime"] = DateTime.Now;
            table.Rows.Add (headerRow);

            // The codes table is created only when the data set lacks it, and this happens after
            // the header row is added.
            if (!m_project.DataSet.Tables.Contains ("HonestSignCodes"))
            {
                // Создание таблицы кодов маркировки Честного знака
                // и связи между ними
                Helpers.CreateHonestSignCodesTable (m_project);
            }
            DataTable codesTable = m_project.DataSet.Tables ["HonestSignCodes"];
            // Each code row points to the header through its Id. When the header table is missing
            // a value there, the code rows get no link.
            markingCodesFromOrderResponse.Codes.ForEach (x =>
            {
                DataRow codeRow = codesTable.NewRow ();
                codeRow ["HonestSignId"] = headerRow ["Id"];
                // A code whose first character differs from '\x00e8' gets that character
                // prepended, and a code that already starts with it is stored unchanged, so the
                // prefix is never doubled. An empty code string throws on x[0], and the catch
                // block below handles it.
                if (x [0] != '\x00e8')
                {
                    codeRow ["Code"] = '\x00e8' + x;
                }
                else
                {
                    codeRow ["Code"] = x;
                }
                codesTable.Rows.Add (codeRow);
            });

            // Setting Received after all rows are written is what makes a second click stop at the
            // "already received" check.
            order.Status = OrderStatus.Received;
            Program.HonestSign.SaveMarkingCodesOrders ();
            bindingSource.ResetBindings (false);
        }
        catch (Exception ex)
        {
            MessageBox.Show (
                owner: this,
                text: ex.Message,
                caption: "Заказ КМ из ЧЗ",
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Exclamation);

            // The order is saved as Error even when rows were written before the exception, and a
            // later click can still try it again because only Received is refused.
            order.Status = OrderStatus.Error;
            Program.HonestSign.SaveMarkingCodesOrders ();
            bindingSource.ResetBindings (false);
        }
    }

    private void tslRefresh_Click (object sender, EventArgs e)
    {
        OrdersRefresh ();
    }

    /// <summary>
    /// Moves orders from Sent to Ready once the clock reaches their DateTime2. Other statuses are
    /// left unchanged, then the collection is saved and the grid redrawn.
    /// </summary>
    private void OrdersRefresh ()
    {
        // Walks grid row handles from 0 upward until the first invalid one. The handles follow the
        // view's current order, and every order visited is checked.
        for (int i = 0; gridView1.IsValidRowHandle (i); i++)
        {
            MarkingCodesOrder order = (MarkingCodesOrder)gridView1.GetRow (i);
            // Example: an order with DateTime2 at 12:00 and status Sent becomes Ready on a refresh
            // at 12:00 or later. An Error or Received order never changes here.
            if (DateTime.Now >= order.DateTime2 && order.Status == OrderStatus.Sent)
            {
                order.Status = OrderStatus.Ready;
            }
        }

        // Saves even when no status changed, so each refresh writes the collection.
        Program.HonestSign.SaveMarkingCodesOrders ();
        bindingSource.ResetBindings (false);
    }

    /// <summary>
    /// Releases the designer's component container, which owns the navigator and binding source
    /// created with it in InitializeComponent.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose ();
        }
        base.Dispose (disposing);
    }

    /// <summary>
    /// Builds the toolbar, grid and columns. Initialization and layout are suspended until every
    /// property is set, then resumed in reverse order at the end.
    /// </summary>
    private void InitializeComponent ()
    {
        components = new Container ();
        ComponentResourceManager resources = new (typeof (MarkingCodesOrdersForm));
        bindingNavigator = new BindingNavigator (components);
        bindingSource = new BindingSource (components);
        bindingNavigatorCountItem = new ToolStripLabel ();
        bindingNavigatorDeleteItem = new ToolStripButton ();
        bindingNavigatorMoveFirstItem = new ToolStripButton ();
        bindingNavigatorMovePreviousItem = new ToolStripButton ();
        bindingNavigatorSeparator = new ToolStripSeparator ();
        bindingNavigatorPositionItem = new ToolStripTextBox ();
        bindingNavigatorSeparator1 = new ToolStripSeparator ();
        bindingNavigatorMoveNextItem = new ToolStripButton ();
        bindingNavigatorMoveLastItem = new ToolStripButton ();
        bindingNavigatorSeparator2 = new ToolStripSeparator ();
        bindingNavigatorAddNewItem = new ToolStripButton ();
        toolStripSeparator2 = new ToolStripSeparator ();
        tslNewOrder = new ToolStripLabel ();
        toolStripSeparator1 = new ToolStripSeparator ();
        tslGetMarkingCodes = new ToolStripLabel ();
        toolStripSeparator3 = new ToolStripSeparator ();
        tslRefresh = new ToolStripLabel ();
        gridControl1 = new GridControl ();
        gridView1 = new GridView ();
        colOrderId = new GridColumn ();
        colProduct = new GridColumn ();
        colGTIN = new GridColumn ();
        colQty = new GridColumn ();
        colDateTime1 = new GridColumn ();
        colDateTime2 = new GridColumn ();
        colStatus = new GridColumn ();
        ((ISupportInitialize)bindingNavigator).BeginInit ();
        bindingNavigator.SuspendLayout ();
        ((ISupportInitialize)bindingSource).BeginInit ();
        ((ISupportInitialize)gridControl1).BeginInit ();
        ((ISupportInitialize)gridView1).BeginInit ();
        // The form's own layout stays suspended until ResumeLayout at the end, so adding both
        // controls does not trigger repeated layout passes.
        SuspendLayout ();
        //
        // bindingNavigator
        //
        bindingNavigator.AddNewItem = null;
        // The navigator shares the grid's bindingSource, so its position, count and delete buttons
        // act on the same order list.
        bindingNavigator.BindingSource = bindingSource;
        bindingNavigator.CountItem = bindingNavigatorCountItem;
        bindingNavigator.DeleteItem = bindingNavigatorDeleteItem;
        bindingNavigator.ImageScalingSize = new Size (20, 20);
        bindingNavigator.Items.AddRange (new ToolStripItem []
        {
            bindingNavigatorMoveFirstItem,
            bindingNavigatorMovePreviousItem,
            bindingNavigatorSeparator,
            bindingNavigatorPositionItem,
            bindingNavigatorCountItem,
            bindingNavigatorSeparator1,
            bindingNavigatorMoveNextItem,
            bindingNavigatorMoveLastItem,
            bindingNavigatorSeparator2,
            bindingNavigatorAddNewItem,
            bindingNavigatorDeleteItem,
            toolStripSeparator2,
            tslNewOrder,
            toolStripSeparator1,
            tslGetMarkingCodes,
            toolStripSeparator3,
            tslRefresh
        });
        bindingNavigator.Location = new Point (0, 0);
        bindingNavigator.MoveFirstItem = bindingNavigatorMoveFirstItem;
        bindingNavigator.MoveLastItem = bindingNavigatorMoveLastItem;
        bindingNavigator.MoveNextItem = bindingNavigatorMoveNextItem;
        bindingNavigator.MovePreviousItem = bindingNavigatorMovePreviousItem;
        bindingNavigator.Name = "bindingNavigator";
        bindingNavigator.PositionItem = bindingNavigatorPositionItem;
        bindingNavigator.Size = new Size (1048, 27);
        bindingNavigator.TabIndex = 1;
        bindingNavigator.Text = "bindingNavigator1";
        //
        // bindingSource
        //
        bindingSource.DataSource = typeof (MarkingCodesOrder);
        //
        // bindingNavigatorCountItem
        //
        bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
        bindingNavigatorCountItem.Size = new Size (45, 24);
        bindingNavigatorCountItem.Text = "of {0}";
        bindingNavigatorCountItem.ToolTipText = "Total number of items";
        //
        // bindingNavigatorDeleteItem
        //
        bindingNavigatorDeleteItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorDeleteItem.Image = (Image)resources.GetObject ("bindingNavigatorDeleteItem.Image");
        bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
        bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorDeleteItem.Size = new Size (29, 24);
        bindingNavigatorDeleteItem.Text = "Delete";
        //
        // bindingNavigatorMoveFirstItem
        //
        bindingNavigatorMoveFirstItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorMoveFirstItem.Image = (Image)resources.GetObject ("bindingNavigatorMoveFirstItem.Image");
        bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
        bindingNavigatorMoveFirstItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorMoveFirstItem.Size = new Size (29, 24);
        bindingNavigatorMoveFirstItem.Text = "Move first";
        //
        // bindingNavigatorMovePreviousItem
        //
        bindingNavigatorMovePreviousItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorMovePreviousItem.Image = (Image)resources.GetObject ("bindingNavigatorMovePreviousItem.Image");
        bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
        bindingNavigatorMovePreviousItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorMovePreviousItem.Size = new Size (29, 24);
        bindingNavigatorMovePreviousItem.Text = "Move previous";
        //
        // bindingNavigatorSeparator
        //
        bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
        bindingNavigatorSeparator.Size = new Size (6, 27);
        //
        // bindingNavigatorPositionItem
        //
        bindingNavigatorPositionItem.AccessibleName = "Position";
        bindingNavigatorPositionItem.AutoSize = false;
        bindingNavigatorPositionItem.Font = new Font ("Segoe UI", 9F);
        bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
        bindingNavigatorPositionItem.Size = new Size (58, 27);
        bindingNavigatorPositionItem.Text = "0";
        bindingNavigatorPositionItem.ToolTipText = "Current position";
        //
        // bindingNavigatorSeparator1
        //
        bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
        bindingNavigatorSeparator1.Size = new Size (6, 27);
        //
        // bindingNavigatorMoveNextItem
        //
        bindingNavigatorMoveNextItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorMoveNextItem.Image = (Image)resources.GetObject ("bindingNavigatorMoveNextItem.Image");
        bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
        bindingNavigatorMoveNextItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorMoveNextItem.Size = new Size (29, 24);
        bindingNavigatorMoveNextItem.Text = "Move next";
        //
        // bindingNavigatorMoveLastItem
        //
        bindingNavigatorMoveLastItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorMoveLastItem.Image = (Image)resources.GetObject ("bindingNavigatorMoveLastItem.Image");
        bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
        bindingNavigatorMoveLastItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorMoveLastItem.Size = new Size (29, 24);
        bindingNavigatorMoveLastItem.Text = "Move last";
        //
        // bindingNavigatorSeparator2
        //
        bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
        bindingNavigatorSeparator2.Size = new Size (6, 27);
        //
        // bindingNavigatorAddNewItem
        //
        bindingNavigatorAddNewItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
        bindingNavigatorAddNewItem.Image = (Image)resources.GetObject ("bindingNavigatorAddNewItem.Image");
        bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
        bindingNavigatorAddNewItem.RightToLeftAutoMirrorImage = true;
        bindingNavigatorAddNewItem.Size = new Size (29, 24);
        bindingNavigatorAddNewItem.Text = "Add new";
        // With the navigator's own add-new behavior turned off, this click handler is the only
        // thing the "Add new" button does.
        bindingNavigatorAddNewItem.Click += tslNewOrder_Click;
        //
        // toolStripSeparator2
        //
        toolStripSeparator2.Name = "toolStripSeparator2";
        toolStripSeparator2.Size = new Size (6, 27);
        //
        // tslNewOrder
        //
        tslNewOrder.Name = "tslNewOrder";
        tslNewOrder.Size = new Size (124, 24);
        tslNewOrder.Text = "Новый заказ КМ";
        tslNewOrder.Click += tslNewOrder_Click;
        //
        // toolStripSeparator1
        //
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new Size (6, 27);
        //
        // tslGetMarkingCodes
        //
        tslGetMarkingCodes.Name = "tslGetMarkingCodes";
        tslGetMarkingCodes.Size = new Size (101, 24);
        tslGetMarkingCodes.Text = "Получить КМ";
        tslGetMarkingCodes.Click += tslGetMarkingCodes_Click;
        //
        // toolStripSeparator3
        //
        toolStripSeparator3.Name = "toolStripSeparator3";
        toolStripSeparator3.Size = new Size (6, 27);
        //
        // tslRefresh
        //
        tslRefresh.Name = "tslRefresh";
        tslRefresh.Size = new Size (78, 24);
        tslRefresh.Text = "Обновить";
        tslRefresh.Click += tslRefresh_Click;
        //
        // gridControl1
        //
        gridControl1.DataSource = bindingSource;
        gridControl1.Location = new Point (0, 30);
        gridControl1.MainView = gridView1;
        gridControl1.Name = "gridControl1";
        gridControl1.Size = new Size (1048, 463);
        gridControl1.TabIndex = 2;
        gridControl1.ViewCollection.AddRange (new BaseView [] { gridView1 });
        //
        // gridView1
        //
        gridView1.Columns.AddRange (new GridColumn []
        {
            colOrderId,
            colProduct,
            colGTIN,
            colQty,
            colDateTime1,
            colDateTime2,
            colStatus
        });
        gridView1.GridControl = gridControl1;
        gridView1.Name = "gridView1";
        //
        // colOrderId
        //
        colOrderId.Caption = "Заказ";
        // FieldName values must match MarkingCodesOrder property names for the columns to show
        // data.
        colOrderId.FieldName = "OrderId";
        colOrderId.MinWidth = 25;
        colOrderId.Name = "colOrderId";
        colOrderId.Visible = true;
        colOrderId.VisibleIndex = 0;
        colOrderId.Width = 94;
        //
        // colProduct
        //
        colProduct.Caption = "Номенклатура";
        colProduct.FieldName = "Product";
        colProduct.MinWidth = 25;
        colProduct.Name = "colProduct";
        colProduct.Visible = true;
        colProduct.VisibleIndex = 1;
        colProduct.Width = 94;
        //
        // colGTIN
        //
        colGTIN.Caption = "GTIN";
        colGTIN.FieldName = "GTIN";
        colGTIN.MinWidth = 25;
        colGTIN.Name = "colGTIN";
        colGTIN.Visible = true;
        colGTIN.VisibleIndex = 2;
        colGTIN.Width = 94;
        //
        // colQty
        //
        colQty.Caption = "Количество, шт.";
        colQty.FieldName = "Qty";
        colQty.MinWidth = 25;
        colQty.Name = "colQty";
        colQty.Visible = true;
        colQty.VisibleIndex = 3;
        colQty.Width = 94;
        //
        // colDateTime1
        //
        colDateTime1.Caption = "Создан";
        // Both date columns use the same day.month.year 24-hour format with seconds.
        colDateTime1.DisplayFormat.FormatString = "dd.MM.yyyy HH:mm:ss";
        colDateTime1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        colDateTime1.FieldName = "DateTime1";
        colDateTime1.MinWidth = 25;
        colDateTime1.Name = "colDateTime1";
        colDateTime1.Visible = true;
        colDateTime1.VisibleIndex = 4;
        colDateTime1.Width = 94;
        //
        // colDateTime2
        //
        colDateTime2.Caption = "Будет готов";
        colDateTime2.DisplayFormat.FormatString = "dd.MM.yyyy HH:mm:ss";
        colDateTime2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        colDateTime2.FieldName = "DateTime2";
        colDateTime2.MinWidth = 25;
        colDateTime2.Name = "colDateTime2";
        colDateTime2.Visible = true;
        // VisibleIndex 6 places the ready-time column after the Status column, whose index is 5.
        colDateTime2.VisibleIndex = 6;
        colDateTime2.Width = 94;
        //
        // colStatus
        //
        colStatus.Caption = "Статус";
        colStatus.FieldName = "Status";
        colStatus.MinWidth = 25;
        colStatus.Name = "colStatus";
        colStatus.Visible = true;
        colStatus.VisibleIndex = 5;
        colStatus.Width = 94;
        //
        // MarkingCodesOrdersForm
        //
        AutoScaleDimensions = new SizeF (7F, 16F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size (1048, 514);
        Controls.Add (gridControl1);
        Controls.Add (bindingNavigator);
        // A fixed-size dialog without maximize or minimize buttons, centered on its parent.
        FormBorderStyle = FormBorderStyle.FixedDialog;
        IconOptions.Icon = (Icon)resources.GetObject ("MarkingCodesOrdersForm.IconOptions.Icon");
        Margin = new Padding (3, 4, 3, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "MarkingCodesOrdersForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Заказы кодов маркировки";
        ((ISupportInitialize)bindingNavigator).EndInit ();
        // The navigator's layout resumes before the form's, after all its items and properties are
        // set.
        bindingNavigator.ResumeLayout (false);
        bindingNavigator.PerformLayout ();
        ((ISupportInitialize)bindingSource).EndInit ();
        ((ISupportInitialize)gridControl1).EndInit ();
        ((ISupportInitialize)gridView1).EndInit ();
        ResumeLayout (false);
        PerformLayout ();
    }

    /// <summary>
    /// Owns the components created with it, the navigator and binding source, so Dispose can
    /// release them together.
    /// </summary>
    private IContainer components;
    private BindingNavigator bindingNavigator;
    private ToolStripButton bindingNavigatorAddNewItem;
    private ToolStripLabel bindingNavigatorCountItem;
    private ToolStripButton bindingNavigatorDeleteItem;
    private ToolStripButton bindingNavigatorMoveFirstItem;
    private ToolStripButton bindingNavigatorMovePreviousItem;
    private ToolStripSeparator bindingNavigatorSeparator;
    private ToolStripTextBox bindingNavigatorPositionItem;
    private ToolStripSeparator bindingNavigatorSeparator1;
    private ToolStripButton bindingNavigatorMoveNextItem;
    private ToolStripButton bindingNavigatorMoveLastItem;
    private ToolStripSeparator bindingNavigatorSeparator2;
    private ToolStripLabel tslNewOrder;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripLabel tslGetMarkingCodes;
    private BindingSource bindingSource;
    private GridControl gridControl1;
    private GridView gridView1;
    private GridColumn colOrderId;
    private GridColumn colProduct;
    private GridColumn colGTIN;
    private GridColumn colQty;
    private GridColumn colDateTime1;
    private GridColumn colStatus;
    private GridColumn colDateTime2;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripLabel tslRefresh;
}
