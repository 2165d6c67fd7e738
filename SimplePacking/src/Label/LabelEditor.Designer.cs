namespace SimplePacking.Label
{
	partial class LabelEditor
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelEditor));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.panel_sticker = new System.Windows.Forms.Panel();
            this.unitsSelector = new SimplePacking.Label.UnitsSelector();
            this.hRuler = new SimplePacking.Label.Sticker.Ruler();
            this.vRuler = new SimplePacking.Label.Sticker.Ruler();
            this.comboBox_Scale = new System.Windows.Forms.ComboBox();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.sticker = new SimplePacking.Label.Sticker.Sticker();
            this.splitContainer_right = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.projectObserver = new SimplePacking.Label.ProjectObserver();
            this.panel1 = new System.Windows.Forms.Panel();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.label2 = new System.Windows.Forms.Label();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barTools = new DevExpress.XtraBars.Bar();
            this.barEditItem_LabelTemplate = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemSearchLookUp_LabelTemplates = new DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit();
            this.repositoryItemSearchLookUp_LabelTemplate_View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.barButtonItem_AddText = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddBarcode = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddImage = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddShape = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenu_Shapes = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonItem_AddLine = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddRectangle = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddEllipse = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_AddSpecialSymbol = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItem_ShowRuler = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItem_HighlightItems = new DevExpress.XtraBars.BarCheckItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barStaticItem_Rectangle = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem_Line = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem_Ellipse = new DevExpress.XtraBars.BarStaticItem();
            this.repositoryItemComboBox_LabelTemplate = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBox_TemplateType = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panel_sticker.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_right)).BeginInit();
            this.splitContainer_right.Panel1.SuspendLayout();
            this.splitContainer_right.Panel2.SuspendLayout();
            this.splitContainer_right.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUp_LabelTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUp_LabelTemplate_View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu_Shapes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox_LabelTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox_TemplateType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 26);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.panel_sticker);
            this.splitContainer.Panel1.Padding = new System.Windows.Forms.Padding(3);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.splitContainer_right);
            this.splitContainer.Panel2.Padding = new System.Windows.Forms.Padding(3);
            this.splitContainer.Size = new System.Drawing.Size(1060, 565);
            this.splitContainer.SplitterDistance = 832;
            this.splitContainer.TabIndex = 0;
            // 
            // panel_sticker
            // 
            this.panel_sticker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel_sticker.Controls.Add(this.unitsSelector);
            this.panel_sticker.Controls.Add(this.hRuler);
            this.panel_sticker.Controls.Add(this.vRuler);
            this.panel_sticker.Controls.Add(this.comboBox_Scale);
            this.panel_sticker.Controls.Add(this.vScrollBar);
            this.panel_sticker.Controls.Add(this.hScrollBar);
            this.panel_sticker.Controls.Add(this.sticker);
            this.panel_sticker.Location = new System.Drawing.Point(0, 6);
            this.panel_sticker.Name = "panel_sticker";
            this.panel_sticker.Size = new System.Drawing.Size(833, 559);
            this.panel_sticker.TabIndex = 1;
            this.panel_sticker.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_sticker_Paint);
            this.panel_sticker.Resize += new System.EventHandler(this.panel_sticker_Resize);
            this.unitsSelector.Font = new System.Drawing.Font("Segoe UI", 7F);
            this.unitsSelector.Location = new System.Drawing.Point(0, 0);
            this.unitsSelector.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.unitsSelector.Mode = SimplePacking.Label.Sticker.Ruler.Modes.Millimetres;
            this.unitsSelector.Name = "unitsSelector";
            this.unitsSelector.Size = new System.Drawing.Size(40, 40);
            this.unitsSelector.TabIndex = 6;
            this.unitsSelector.ModeChanged += new System.EventHandler(this.unitsSelector_ModeChanged);
            // 
            // hRuler
            // 
            this.hRuler.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hRuler.Font = new System.Drawing.Font("Segoe UI", 7F);
            this.hRuler.Location = new System.Drawing.Point(39, 0);
            this.hRuler.Mode = SimplePacking.Label.Sticker.Ruler.Modes.Millimetres;
            this.hRuler.Name = "hRuler";
            this.hRuler.Orientation = SimplePacking.Label.Sticker.Ruler.Orientations.Horizontal;
            this.hRuler.ScaleVal = 1.5F;
            this.hRuler.ShowUnits = false;
            this.hRuler.Size = new System.Drawing.Size(794, 40);
            this.hRuler.StartX = 0F;
            this.hRuler.StartY = 100F;
            this.hRuler.TabIndex = 5;
            // 
            // vRuler
            // 
            this.vRuler.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.vRuler.BackColor = System.Drawing.Color.White;
            this.vRuler.Font = new System.Drawing.Font("Segoe UI", 7F);
            this.vRuler.Location = new System.Drawing.Point(0, 39);
            this.vRuler.Mode = SimplePacking.Label.Sticker.Ruler.Modes.Millimetres;
            this.vRuler.Name = "vRuler";
            this.vRuler.Orientation = SimplePacking.Label.Sticker.Ruler.Orientations.Vertical;
            this.vRuler.ScaleVal = 1.5F;
            this.vRuler.ShowUnits = false;
            this.vRuler.Size = new System.Drawing.Size(40, 520);
            this.vRuler.StartX = 0F;
            this.vRuler.StartY = 0F;
            this.vRuler.TabIndex = 4;
            // 
            // comboBox_Scale
            // 
            this.comboBox_Scale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Scale.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.comboBox_Scale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.comboBox_Scale.Items.AddRange(new object[] {
            "25%",
            "50%",
            "75%",
            "100%",
            "125%",
            "150%",
            "175%",
            "200%",
            "225%",
            "250%",
            "275%",
            "300%"});
            this.comboBox_Scale.Location = new System.Drawing.Point(778, 540);
            this.comboBox_Scale.Margin = new System.Windows.Forms.Padding(0);
            this.comboBox_Scale.Name = "comboBox_Scale";
            this.comboBox_Scale.Size = new System.Drawing.Size(55, 21);
            this.comboBox_Scale.TabIndex = 3;
            this.comboBox_Scale.Text = "150%";
            this.comboBox_Scale.SelectedIndexChanged += new System.EventHandler(this.comboBox_Scale_SelectedIndexChanged);
            this.comboBox_Scale.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Scale_Validating);
            this.comboBox_Scale.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_Scale_KeyDown);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar.LargeChange = 1;
            this.vScrollBar.Location = new System.Drawing.Point(818, 39);
            this.vScrollBar.Maximum = 0;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(19, 501);
            this.vScrollBar.TabIndex = 2;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // hScrollBar
            // 
            this.hScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hScrollBar.LargeChange = 1;
            this.hScrollBar.Location = new System.Drawing.Point(39, 540);
            this.hScrollBar.Maximum = 0;
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(740, 21);
            this.hScrollBar.TabIndex = 1;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
            // 
            // sticker
            // 
            this.sticker.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.sticker.BackColor = System.Drawing.SystemColors.Control;
            this.sticker.DoubleBuffered = true;
            this.sticker.HeightMM = 60;
            this.sticker.HighlightObjects = false;
            this.sticker.LabelEditor = null;
            this.sticker.Location = new System.Drawing.Point(102, 94);
            this.sticker.Name = "sticker";
            this.sticker.ScaleVal = 1.5F;
            this.sticker.ShowCrosshair = false;
            this.sticker.ShowGrid = false;
            this.sticker.Size = new System.Drawing.Size(689, 433);
            this.sticker.TabIndex = 0;
            this.sticker.WidthMM = 60;
            this.sticker.SelectedChanged += new System.EventHandler(this.sticker_SelectedChanged);
            this.sticker.SizeChanged += new System.EventHandler(this.sticker_SizeChanged);
            // 
            // splitContainer_right
            // 
            this.splitContainer_right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_right.Location = new System.Drawing.Point(3, 3);
            this.splitContainer_right.Name = "splitContainer_right";
            this.splitContainer_right.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer_right.Panel1
            // 
            this.splitContainer_right.Panel1.Controls.Add(this.label1);
            this.splitContainer_right.Panel1.Controls.Add(this.projectObserver);
            // 
            // splitContainer_right.Panel2
            // 
            this.splitContainer_right.Panel2.Controls.Add(this.panel1);
            this.splitContainer_right.Size = new System.Drawing.Size(218, 559);
            this.splitContainer_right.SplitterDistance = 274;
            this.splitContainer_right.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(218, 22);
            this.label1.TabIndex = 1;
            this.label1.Text = "База данных и переменные";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // projectObserver
            // 
            this.projectObserver.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.projectObserver.Location = new System.Drawing.Point(0, 25);
            this.projectObserver.Margin = new System.Windows.Forms.Padding(4);
            this.projectObserver.Name = "projectObserver";
            this.projectObserver.Size = new System.Drawing.Size(218, 249);
            this.projectObserver.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.propertyGrid);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(218, 281);
            this.panel1.TabIndex = 0;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 22);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid.Size = new System.Drawing.Size(218, 259);
            this.propertyGrid.TabIndex = 2;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(218, 22);
            this.label2.TabIndex = 3;
            this.label2.Text = "Свойства";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barTools});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem_AddText,
            this.barButtonItem_AddBarcode,
            this.barButtonItem_AddImage,
            this.barButtonItem_AddShape,
            this.barButtonItem_AddSpecialSymbol,
            this.barStaticItem_Rectangle,
            this.barStaticItem_Line,
            this.barStaticItem_Ellipse,
            this.barButtonItem_AddLine,
            this.barButtonItem_AddRectangle,
            this.barButtonItem_AddEllipse,
            this.barEditItem_LabelTemplate,
            this.barCheckItem_ShowRuler,
            this.barCheckItem_HighlightItems});
            this.barManager.MaxItemId = 21;
            this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox_LabelTemplate,
            this.repositoryItemComboBox_TemplateType,
            this.repositoryItemComboBox1,
            this.repositoryItemSearchLookUp_LabelTemplates});
            // 
            // barTools
            // 
            this.barTools.BarName = "Инструменты";
            this.barTools.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.barTools.DockCol = 0;
            this.barTools.DockRow = 0;
            this.barTools.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barTools.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barEditItem_LabelTemplate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddText, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddBarcode),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddImage),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddShape),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddSpecialSymbol),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItem_ShowRuler, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItem_HighlightItems)});
            this.barTools.OptionsBar.AllowQuickCustomization = false;
            this.barTools.OptionsBar.DrawDragBorder = false;
            this.barTools.Text = "Инструменты";
            // 
            // barEditItem_LabelTemplate
            // 
            this.barEditItem_LabelTemplate.Caption = "Шаблон этикетки";
            this.barEditItem_LabelTemplate.Edit = this.repositoryItemSearchLookUp_LabelTemplates;
            this.barEditItem_LabelTemplate.EditWidth = 250;
            this.barEditItem_LabelTemplate.Id = 17;
            this.barEditItem_LabelTemplate.Name = "barEditItem_LabelTemplate";
            this.barEditItem_LabelTemplate.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barEditItem_LabelTemplate.EditValueChanged += new System.EventHandler(this.barEditItem_LabelTemplate_EditValueChanged);
            // 
            // repositoryItemSearchLookUp_LabelTemplates
            // 
            this.repositoryItemSearchLookUp_LabelTemplates.AutoHeight = false;
            this.repositoryItemSearchLookUp_LabelTemplates.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSearchLookUp_LabelTemplates.Name = "repositoryItemSearchLookUp_LabelTemplates";
            this.repositoryItemSearchLookUp_LabelTemplates.NullText = "Выберите шаблон";
            this.repositoryItemSearchLookUp_LabelTemplates.PopupView = this.repositoryItemSearchLookUp_LabelTemplate_View;
            // 
            // repositoryItemSearchLookUp_LabelTemplate_View
            // 
            this.repositoryItemSearchLookUp_LabelTemplate_View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.repositoryItemSearchLookUp_LabelTemplate_View.Name = "repositoryItemSearchLookUp_LabelTemplate_View";
            this.repositoryItemSearchLookUp_LabelTemplate_View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.repositoryItemSearchLookUp_LabelTemplate_View.OptionsView.ShowGroupPanel = false;
            // 
            // barButtonItem_AddText
            // 
            this.barButtonItem_AddText.Border = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.barButtonItem_AddText.Caption = "Текст";
            this.barButtonItem_AddText.Id = 4;
            this.barButtonItem_AddText.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem_AddText.ImageOptions.SvgImage")));
            this.barButtonItem_AddText.Name = "barButtonItem_AddText";
            this.barButtonItem_AddText.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItem_AddText.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddText_ItemClick);
            // 
            // barButtonItem_AddBarcode
            // 
            this.barButtonItem_AddBarcode.Border = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.barButtonItem_AddBarcode.Caption = "Штрихкод";
            this.barButtonItem_AddBarcode.Id = 5;
            this.barButtonItem_AddBarcode.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem_AddBarcode.ImageOptions.SvgImage")));
            this.barButtonItem_AddBarcode.Name = "barButtonItem_AddBarcode";
            this.barButtonItem_AddBarcode.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItem_AddBarcode.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddBarcode_ItemClick);
            // 
            // barButtonItem_AddImage
            // 
            this.barButtonItem_AddImage.Border = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.barButtonItem_AddImage.Caption = "Картинка";
            this.barButtonItem_AddImage.Id = 6;
            this.barButtonItem_AddImage.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem_AddImage.ImageOptions.SvgImage")));
            this.barButtonItem_AddImage.Name = "barButtonItem_AddImage";
            this.barButtonItem_AddImage.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItem_AddImage.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddImage_ItemClick);
            // 
            // barButtonItem_AddShape
            // 
            this.barButtonItem_AddShape.Border = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.barButtonItem_AddShape.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItem_AddShape.Caption = "Фигуры";
            this.barButtonItem_AddShape.DropDownControl = this.popupMenu_Shapes;
            this.barButtonItem_AddShape.Id = 8;
            this.barButtonItem_AddShape.ImageOptions.SvgImage = global::SimplePacking.Properties.Resources.Shape;
            this.barButtonItem_AddShape.Name = "barButtonItem_AddShape";
            this.barButtonItem_AddShape.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // popupMenu_Shapes
            // 
            this.popupMenu_Shapes.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddRectangle),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AddEllipse)});
            this.popupMenu_Shapes.Manager = this.barManager;
            this.popupMenu_Shapes.Name = "popupMenu_Shapes";
            // 
            // barButtonItem_AddLine
            // 
            this.barButtonItem_AddLine.Caption = "Линия";
            this.barButtonItem_AddLine.Id = 14;
            this.barButtonItem_AddLine.Name = "barButtonItem_AddLine";
            this.barButtonItem_AddLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddLine_ItemClick);
            // 
            // barButtonItem_AddRectangle
            // 
            this.barButtonItem_AddRectangle.Caption = "Прямоугольник";
            this.barButtonItem_AddRectangle.Id = 15;
            this.barButtonItem_AddRectangle.Name = "barButtonItem_AddRectangle";
            this.barButtonItem_AddRectangle.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddRectangle_ItemClick);
            // 
            // barButtonItem_AddEllipse
            // 
            this.barButtonItem_AddEllipse.Caption = "Эллипс";
            this.barButtonItem_AddEllipse.Id = 16;
            this.barButtonItem_AddEllipse.Name = "barButtonItem_AddEllipse";
            this.barButtonItem_AddEllipse.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddEllipse_ItemClick);
            // 
            // barButtonItem_AddSpecialSymbol
            // 
            this.barButtonItem_AddSpecialSymbol.Border = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.barButtonItem_AddSpecialSymbol.Caption = "Символы";
            this.barButtonItem_AddSpecialSymbol.Id = 9;
            this.barButtonItem_AddSpecialSymbol.ImageOptions.SvgImage = global::SimplePacking.Properties.Resources.SpecialSymbols;
            this.barButtonItem_AddSpecialSymbol.Name = "barButtonItem_AddSpecialSymbol";
            this.barButtonItem_AddSpecialSymbol.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItem_AddSpecialSymbol.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AddSpecialSymbol_ItemClick);
            // 
            // barCheckItem_ShowRuler
            // 
            this.barCheckItem_ShowRuler.BindableChecked = true;
            this.barCheckItem_ShowRuler.Caption = "Показывать линейку";
            this.barCheckItem_ShowRuler.Checked = true;
            this.barCheckItem_ShowRuler.Id = 19;
            this.barCheckItem_ShowRuler.ImageOptions.SvgImage = global::SimplePacking.Properties.Resources.Ruler;
            this.barCheckItem_ShowRuler.Name = "barCheckItem_ShowRuler";
            this.barCheckItem_ShowRuler.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barCheckItem_ShowRuler.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItem_ShowRuler_CheckedChanged);
            // 
            // barCheckItem_HighlightItems
            // 
            this.barCheckItem_HighlightItems.Caption = "Подсвечивать элементы";
            this.barCheckItem_HighlightItems.Id = 20;
            this.barCheckItem_HighlightItems.ImageOptions.SvgImage = global::SimplePacking.Properties.Resources.Highlight;
            this.barCheckItem_HighlightItems.Name = "barCheckItem_HighlightItems";
            this.barCheckItem_HighlightItems.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barCheckItem_HighlightItems.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItem_HighlightItems_CheckedChanged);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Size = new System.Drawing.Size(1060, 26);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 591);
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Size = new System.Drawing.Size(1060, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 26);
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 565);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1060, 26);
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 565);
            // 
            // barStaticItem_Rectangle
            // 
            this.barStaticItem_Rectangle.Caption = "Прямоугольник";
            this.barStaticItem_Rectangle.Id = 11;
            this.barStaticItem_Rectangle.Name = "barStaticItem_Rectangle";
            // 
            // barStaticItem_Line
            // 
            this.barStaticItem_Line.Caption = "Линия";
            this.barStaticItem_Line.Id = 12;
            this.barStaticItem_Line.Name = "barStaticItem_Line";
            // 
            // barStaticItem_Ellipse
            // 
            this.barStaticItem_Ellipse.Caption = "Эллипс";
            this.barStaticItem_Ellipse.Id = 13;
            this.barStaticItem_Ellipse.Name = "barStaticItem_Ellipse";
            // 
            // repositoryItemComboBox_LabelTemplate
            // 
            this.repositoryItemComboBox_LabelTemplate.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.repositoryItemComboBox_LabelTemplate.AutoHeight = false;
            this.repositoryItemComboBox_LabelTemplate.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox_LabelTemplate.Name = "repositoryItemComboBox_LabelTemplate";
            this.repositoryItemComboBox_LabelTemplate.NullText = "Выберите шаблон ";
            this.repositoryItemComboBox_LabelTemplate.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // repositoryItemComboBox_TemplateType
            // 
            this.repositoryItemComboBox_TemplateType.AutoHeight = false;
            this.repositoryItemComboBox_TemplateType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox_TemplateType.DropDownRows = 3;
            this.repositoryItemComboBox_TemplateType.Name = "repositoryItemComboBox_TemplateType";
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // LabelEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "LabelEditor";
            this.Size = new System.Drawing.Size(1060, 591);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.LabelEditor_MouseWheel);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panel_sticker.ResumeLayout(false);
            this.splitContainer_right.Panel1.ResumeLayout(false);
            this.splitContainer_right.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_right)).EndInit();
            this.splitContainer_right.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUp_LabelTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSearchLookUp_LabelTemplate_View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu_Shapes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox_LabelTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox_TemplateType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		#endregion
		private System.Windows.Forms.SplitContainer splitContainer;
		private SimplePacking.Label.Sticker.Sticker sticker;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Panel panel_sticker;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Windows.Forms.ComboBox comboBox_Scale;
		private System.Windows.Forms.SplitContainer splitContainer_right;
		private SimplePacking.Label.ProjectObserver projectObserver;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private SimplePacking.Label.Sticker.Ruler vRuler;
        private SimplePacking.Label.Sticker.Ruler hRuler;
        private SimplePacking.Label.UnitsSelector unitsSelector;
        public System.Windows.Forms.ListView ProductsList
        {
            get
            {
                return projectObserver.ListView_products;
            }
        }
        public System.Windows.Forms.PropertyGrid PropertyGrid
        {
            get
            {
                return this.propertyGrid;
            }
        }
        public ProjectObserver ProjectObserver
        {
            get
            {
                return projectObserver;
            }
        }
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Bar barTools;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddText;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddBarcode;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddImage;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddShape;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddSpecialSymbol;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_LabelTemplate;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemComboBox_TemplateType;
        private DevExpress.XtraBars.PopupMenu popupMenu_Shapes;
        private DevExpress.XtraBars.BarStaticItem barStaticItem_Line;
        private DevExpress.XtraBars.BarStaticItem barStaticItem_Rectangle;
        private DevExpress.XtraBars.BarStaticItem barStaticItem_Ellipse;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddLine;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddRectangle;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AddEllipse;
        private DevExpress.XtraBars.BarEditItem barEditItem_LabelTemplate;
        private DevExpress.XtraEditors.Repository.RepositoryItemSearchLookUpEdit repositoryItemSearchLookUp_LabelTemplates;
        private DevExpress.XtraGrid.Views.Grid.GridView repositoryItemSearchLookUp_LabelTemplate_View;
        private DevExpress.XtraBars.BarCheckItem barCheckItem_ShowRuler;
        private DevExpress.XtraBars.BarCheckItem barCheckItem_HighlightItems;
    }
}
