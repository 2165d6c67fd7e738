/*
 * Edits one label template of an attached project on a scaled sticker surface with rulers, scroll
 * bars and a property grid. AttachProject binds the toolbar's template chooser to the project's
 * labels and subscribes to project events; picking a template goes through the chooser's edit
 * value back into the LabelTemplate setter, which clears the sticker, installs the template's
 * sticker model and builds one view per item. The template's Items collection and the sticker's
 * views are kept in step both ways, and each add or removal is recorded in the main form's history
 * for undo. Scale changes from the combo box or Shift+wheel go through SetScale, which resizes the
 * sticker and then UpdateStickerLayout, which centres it, recomputes the scroll bar ranges and
 * lines the rulers' zero up with the label.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Common;
using Common.Label;
using SimplePacking.Label.Sticker;
using SimplePacking.Label.Sticker.Views;
using SimplePacking.Label.Sticker.Views.Barcodes;
using SimplePacking.Label.Sticker.Views.Images;
using SimplePacking.Label.Sticker.Views.Shapes;
using SimplePacking.Label.Sticker.Views.Texts;
using System.Collections.Generic;
using Common.Extensions;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
namespace SimplePacking.Label
{
    public sealed partial class LabelEditor : UserControl
    {
        /// <summary>
        /// The template being edited, or null when none is chosen; while it is null the add buttons
        /// are disabled and the sticker shows a blank model.
        /// </summary>
        private LabelTemplate m_labelTemplate;
        private Project m_project;
        /// <summary>
        /// Rebuilt by UpdateStickerLayout on every layout so it matches the panel's current client
        /// rectangle; the panel's Paint handler draws nothing while it is null.
        /// </summary>
        private LinearGradientBrush m_panelBackground;
        /// <summary>
        /// Starts true to match the rulers being visible in the designer layout.
        /// </summary>
        private bool m_showRullers = true;

        public Project Project
        {
            get
            {
                return m_project;
            }
        }

        public Sticker.Sticker Sticker
        {
            get
            {
                return sticker;
            }
        }

        public bool ShowRullers
        {
            get { return m_showRullers; }
            // Showing moves each scroll bar to start after its ruler and shrinks it by the same
            // amount; hiding does the reverse. With vRuler at X 0 and width 40, hiding moves
            // hScrollBar to X 0 and widens it by 40, showing moves it back to X 40 and narrows it
            // by 40. The early return keeps a repeated value from shifting the bars twice.
            set
            {
                if (m_showRullers == value) return;
                m_showRullers = value;
                this.SuspendLayout();
                vRuler.Visible = hRuler.Visible = unitsSelector.Visible = value;
                if (m_showRullers)
                {
                    hScrollBar.Location = new Point(vRuler.Location.X + vRuler.Width, hScrollBar.Location.Y);
                    hScrollBar.Width -= vRuler.Location.X + vRuler.Width;
                    vScrollBar.Location = new Point(vScrollBar.Location.X, hRuler.Location.Y + hRuler.Height);
                    vScrollBar.Height -= hRuler.Location.Y + hRuler.Height;
                }
                else
                {
                    hScrollBar.Location = new Point(vRuler.Location.X, hScrollBar.Location.Y);
                    hScrollBar.Width += vRuler.Location.X + vRuler.Width;
                    vScrollBar.Location = new Point(vScrollBar.Location.X, hRuler.Location.Y);
                    vScrollBar.Height += hRuler.Location.Y + hRuler.Height;
                }
                // Layout is resumed without a pass and then UpdateStickerLayout recentres the
                // sticker with the new ruler offsets.
                this.ResumeLayout(false);
                UpdateStickerLayout();
            }
        }
        public LabelEditor()
        {
            // The sticker gets a back reference to this editor, which the designer leaves null,
            // and a fully transparent back colour so the panel's gradient shows around the label.
            this.InitializeComponent();
            this.sticker.ViewRemoved += this.StickerOnViewRemoved;
            this.sticker.BackColor = Color.FromArgb(0, 0, 0, 0);
            this.sticker.LabelEditor = this;
            this.sticker.StickerModel.PropertyChanged += delegate
            {
                this.propertyGrid.Refresh();
            };
            this.propertyGrid.PropertyValueChanged += this.propertyGrid_PropertyValueChanged;
            DoubleBuffered = true;
        }

        /// <summary>
        /// Shift+wheel steps the scale list by one item; setting SelectedIndex raises
        /// SelectedIndexChanged, which calls SetScale. At the first item ("25%") wheel down does
        /// nothing, and at the last ("300%") wheel up does nothing. With no item selected (index
        /// -1), wheel down does nothing and wheel up picks the first item.
        /// </summary>
        private void LabelEditor_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if (e.Delta < 0)
                {
                    int num = comboBox_Scale.SelectedIndex;
                    num--;
                    if (num < 0)
                        return;
                    comboBox_Scale.SelectedIndex = num;
                    return;
                }
                else
                {
                    int num = comboBox_Scale.SelectedIndex;
                    num++;
                    if (num == comboBox_Scale.Items.Count)
                        return;
                    comboBox_Scale.SelectedIndex = num;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs after the sticker has already dropped a view. The handler is detached around the
        /// removal so Items_CollectionChanged does not call sticker.Remove for a view that is gone,
        /// then attached again.
        /// </summary>
        private void StickerOnViewRemoved(object sender, LabelItemRemovedEventArgs labelItemRemovedEventArgs)
        {
            LabelTemplate.Items.CollectionChanged -= Items_CollectionChanged;
            this.m_labelTemplate.Items.Remove(labelItemRemovedEventArgs.LabelItem);
            LabelTemplate.Items.CollectionChanged += Items_CollectionChanged;
            // Undo puts the item back into its template.
            var items = this.m_labelTemplate.Items;
            // The collection is captured in a local, so undo and redo act on this template's items
            // even after another template is opened.
            FluentMainForm.HistoryManager.Add(() => items.Add(labelItemRemovedEventArgs.LabelItem), () => items.Remove(labelItemRemovedEventArgs.LabelItem));
        }

        /// <summary>
        /// Unsubscribes from the previous project first so its events stop reaching this editor,
        /// then clears the open template, the chooser's data source and its value before the new
        /// project is bound.
        /// </summary>
        public void AttachProject(Project project)
        {
            if (m_project != null)
            {
                m_project.SelectedProductChanged -= this.OnSelectedProductChanged;
                m_project.SelectedTaraChanged -= this.OnSelectedProductChanged;
                m_project.SelectedOperatorChanged -= this.OnSelectedProductChanged;
                m_project.ProjectSettings.PropertyChanged -= this.project_PropertyChanged;
                m_project.Labels.CollectionChanged -= OnLabelsCollectionChanged;
            }

            // With a template open, this only sets the chooser's value to null; its
            // EditValueChanged handler then calls the setter again, which does the detaching.
            this.LabelTemplate = null;
            repositoryItemSearchLookUp_LabelTemplates.DataSource = null;
            barEditItem_LabelTemplate.EditValue = null;
            this.m_project = project;
            this.projectObserver.AttachProject(this.m_project);
            if (this.m_project != null)
            {
                this.m_project.ProjectSettings.PropertyChanged += this.project_PropertyChanged;
                this.m_project.SelectedProductChanged += this.OnSelectedProductChanged;
                // The chosen tara and operator are shown on the label as well.
                this.m_project.SelectedTaraChanged += this.OnSelectedProductChanged;
                this.m_project.SelectedOperatorChanged += this.OnSelectedProductChanged;
                this.m_project.Labels.CollectionChanged += OnLabelsCollectionChanged;
                // The project's Labels collection is the chooser's data source, so templates the
                // project adds or removes appear in the lookup.
                repositoryItemSearchLookUp_LabelTemplates.DataSource = this.m_project.Labels;
                repositoryItemSearchLookUp_LabelTemplates.PopulateViewColumns();
                // Only the FriendlyName column is left visible in the lookup popup, and the next
                // line renames it; both rely on the bound templates exposing a FriendlyName field.
                foreach (DevExpress.XtraGrid.Columns.GridColumn col in repositoryItemSearchLookUp_LabelTemplate_View.Columns.OfType<DevExpress.XtraGrid.Columns.GridColumn>())
                    col.Visible = col.FieldName == "FriendlyName";
                repositoryItemSearchLookUp_LabelTemplate_View.Columns["FriendlyName"].Caption = "Шаблон";

                repositoryItemSearchLookUp_LabelTemplates.ShowClearButton = false;

                // Templates whose width or height is 0 get a size: box templates take the box
                // label size when both its width and height are set, pallet templates the pallet
                // size likewise, and everything else, including a box template whose box size is
                // only half set, falls through to the project's Width and Height. Both dimensions
                // are written even when only one was 0.
                foreach (LabelTemplate item in this.m_project.Labels)
                {
                    repositoryItemComboBox_LabelTemplate.Items.Add(item);
                    if (item.StickerModel.WidthMM == 0 || item.StickerModel.HeightMM == 0)
                    {
                        if (item.IsBoxTemplate())
                        {
                            if (m_project.ProjectSettings.BoxLabelWidth.HasValue && m_project.ProjectSettings.BoxLabelHeight.HasValue)
                            {
                                item.StickerModel.SetLabelWidth(m_project.ProjectSettings.BoxLabelWidth.Value);
                                item.StickerModel.SetLabelHeight(m_project.ProjectSettings.BoxLabelHeight.Value);
                                continue;
                            }
                        }
                        if (item.IsPalletTemplate())
                        {
                            if (m_project.ProjectSettings.PalletLabelWidth.HasValue && m_project.ProjectSettings.PalletLabelHeight.HasValue)
                            {
                                item.StickerModel.SetLabelWidth(m_project.ProjectSettings.PalletLabelWidth.Value);
                                item.StickerModel.SetLabelHeight(m_project.ProjectSettings.PalletLabelHeight.Value);
                                continue;
                            }
                        }
                        item.StickerModel.SetLabelWidth(m_project.ProjectSettings.Width);
                        item.StickerModel.SetLabelHeight(m_project.ProjectSettings.Height);
                    }
                }
                // The sticker starts at the project's label size with its model shown in the grid
                // until a template is chosen.
                this.sticker.WidthMM = m_project.ProjectSettings.Width;
                this.sticker.HeightMM = m_project.ProjectSettings.Height;
                this.propertyGrid.SelectedObject = this.sticker.StickerModel;
            }
        }

        /// <summary>
        /// If the open template is removed from the project, the editor closes it and empties the
        /// chooser; other collection actions are ignored here.
        /// </summary>
        private void OnLabelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
                if (this.LabelTemplate != null && e.OldItems.Contains(this.LabelTemplate))
                {
                    this.LabelTemplate = null;
                    barEditItem_LabelTemplate.EditValue = null;
                }
        }

        public LabelTemplate LabelTemplate
        {
            get
            {
                return this.m_labelTemplate;
            }
            set
            {
                // Preconditions for a non-null template: a project must be attached and must own
                // the template; null is always accepted.
                if (value != null && this.m_project == null)
                    throw new InvalidOperationException("Project must be attached before set LabelTemplate!");
                if (value != null && !this.m_project.Labels.Contains(value))
                    throw new ArgumentException("LabelTemplate must be owned by attached project!");
                // A template set from outside is chosen in the toolbar's chooser, whose change
                // sets it here again.
                if (barEditItem_LabelTemplate.EditValue != value)
                {
                    // The return matters: the real switch happens in the re-entrant call from the
                    // chooser's EditValueChanged, when the values already match; going on here
                    // would detach and rebuild twice.
                    barEditItem_LabelTemplate.EditValue = value;
                    return;
                }
                // Детачим старый шаблон 
                if (this.m_labelTemplate != null)
                {
                    // The sticker still holds the outgoing template's own model at this point, so
                    // this writes "0" into that template's direction before it is left.
                    this.sticker.StickerModel.DirectionString = "0";
                    m_labelTemplate.Items.CollectionChanged -= Items_CollectionChanged;
                }
                // All views are removed before the new template's items are placed, so views from
                // two templates are never mixed.
                this.sticker.Clear();
                this.m_labelTemplate = value;

                if (this.m_labelTemplate != null)
                {
                    this.sticker.StickerModel = this.m_labelTemplate.StickerModel;
                    // The handler is attached before the existing items are placed; placing them
                    // does not add to the collection, so they create no history entries.
                    m_labelTemplate.Items.CollectionChanged += Items_CollectionChanged;
                    this.m_labelTemplate.Items.ToList().ForEach(this.PlaceLabelItemIntoControl);

                    this.propertyGrid.SelectedObject = this.sticker.StickerModel;
                    // The project observer list is filtered by the template's name, with an empty
                    // filter when the name is null.
                    this.projectObserver.FilterItems(this.m_labelTemplate.Name ?? string.Empty);
                }
                else
                {
                    if (m_project != null)
                    {
                        // Without a template but with a project, a fresh model at the project's
                        // label size gives the sticker a blank label to show.
                        sticker.StickerModel = new StickerModel(m_project.ProjectSettings.Width, m_project.ProjectSettings.Height, 0, null);
                        this.propertyGrid.SelectedObject = this.sticker.StickerModel;
                        this.projectObserver.FilterItems(string.Empty);
                    }
                    else
                    {
                        this.propertyGrid.SelectedObject = null;
                    }
                }

                // The line, rectangle and ellipse buttons sit in the shape button's popup, so
                // disabling that button covers them; every add handler reads LabelTemplate without
                // a null check and relies on this.
                this.barButtonItem_AddBarcode.Enabled =
                    this.barButtonItem_AddImage.Enabled =
                    this.barButtonItem_AddShape.Enabled =
                    this.barButtonItem_AddSpecialSymbol.Enabled =
                    this.barButtonItem_AddText.Enabled =
                    this.m_labelTemplate != null;
            }
        }

        /// <summary>
        /// Math.Round turns the float scale back into a whole percent, e.g. ScaleVal 1.75 gives
        /// 175, before SetScale rebuilds the layout at the same zoom.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            sticker.Invalidate();
            // A new label size or turn lays the sticker and the rulers out anew.
            if (propertyGrid.SelectedObject is StickerModel)
                SetScale((int)Math.Round(sticker.ScaleVal * 100));
        }

        /// <summary>
        /// Also used for tara and operator changes; it only repaints the sticker.
        /// </summary>
        private void OnSelectedProductChanged(object sender, EventArgs e)
        {
            sticker.Invalidate();
        }

        /// <summary>
        /// Any change to the project settings resets the sticker size from Width and Height.
        /// </summary>
        private void project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These set the sticker's size only; the open template's model keeps its own size.
            this.sticker.WidthMM = this.m_project.ProjectSettings.Width;
            this.sticker.HeightMM = this.m_project.ProjectSettings.Height;
        }

        /// <summary>
        /// Обновить элементы контрола при изменении шаблона
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adds get one view and one history entry per new item, with undo removing it and redo
            // adding it back to the sender collection, which must be an ICollection of LabelItem.
            // Removals drop the matching views from the sticker. Other collection actions such as
            // Reset or Replace change nothing on the sticker.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.OfType<LabelItem>().ToList().ForEach(this.PlaceLabelItemIntoControl);
                var items = (ICollection<LabelItem>)sender;
                e.NewItems.OfType<LabelItem>().ToList().ForEach(item => FluentMainForm.HistoryManager.Add(() => items.Remove(item), () => items.Add(item)));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                e.OldItems.OfType<LabelItem>().ToList().ForEach(this.sticker.Remove);
            }
        }

        /// <summary>
        /// Создать и разместить в контрол элемент из шаблона
        /// </summary>
        /// <param name="labelItem"></param>
        private void PlaceLabelItemIntoControl(LabelItem labelItem)
        {
            // A barcode with a blank Formula gets a quoted sample value for its type so it can be
            // drawn; unknown types get '123'. The value is written into the template's item, so it
            // is kept there. A new CODE128 with an empty Formula becomes 'ABC-abc-1234'; a
            // non-blank Formula is never changed.
            if (labelItem is BarcodeLabelItem barcode)
            {
                switch (barcode.Type)
                {
                    case "CODE39":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'ABC-1234'" : barcode.Formula;
                        break;
                    case "CODE93":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'ABC-1234-/+'" : barcode.Formula;
                        break;
                    case "CODE128":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'ABC-abc-1234'" : barcode.Formula;
                        break;
                    case "EAN8":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'9031101'" : barcode.Formula;
                        break;
                    case "EAN13":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'750105453010'" : barcode.Formula;
                        break;
                    case "EAN128":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'010000000000000011120182'" : barcode.Formula;
                        break;
                    case "UPCA":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'72527273070'" : barcode.Formula;
                        break;
                    case "UPCE":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'123456'" : barcode.Formula;
                        break;
                    case "RSS14E":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'0112345678901234'" : barcode.Formula;
                        break;
                    case "RSS14ES":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'0112345678901234'" : barcode.Formula;
                        break;
                    case "DATAMATRIX":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'This is a Data Matrix'" : barcode.Formula;
                        break;
                    case "PDF417":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'This is a PDF417'" : barcode.Formula;
                        break;
                    case "QRCODE":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'This is a QR Code'" : barcode.Formula;
                        break;
                    case "AZTEC":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'This is an Aztec Code'" : barcode.Formula;
                        break;
                    case "INT2OF5C":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'9876543210921'" : barcode.Formula;
                        break;
                    case "ADDON5":
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'01282'" : barcode.Formula;
                        break;
                    default:
                        barcode.Formula = string.IsNullOrWhiteSpace(barcode.Formula) ? "'123'" : barcode.Formula;
                        break;
                }
            }
            var newControl = CreateView(labelItem);
            // Any property change on a view refreshes the grid so it shows values changed by
            // dragging or resizing on the sticker.
            newControl.PropertyChanged += LabelEditor_PropertyChanged;
            this.sticker.Add(newControl);
        }

        private void LabelEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Создать <seealso cref="BaseView"/> в соответствии с типом <seealso cref="LabelItem"/>
        /// </summary>
        /// <param name="labelItem"></param>
        /// <returns></returns>
        private BaseView CreateView(LabelItem labelItem)
        {
            // Фигуры
            if (labelItem is RectangleLabelItem rectangle)
                return new RectangleLabelItemView(this.m_project, rectangle);
            // Each item type maps to its own view, built with the attached project.
            if (labelItem is EllipseLabelItem ellipse)
                return new EllipseLabelItemView(this.m_project, ellipse);
            if (labelItem is LineLabelItem line)
                return new LineLabelItemView(this.m_project, line);
            // Текст
            if (labelItem is TextBoxLabelItem textBox)
                return new TextBoxLabelItemView(this.m_project, textBox);
            // Изображения
            if (labelItem is ImageLabelItem image)
            {
                // The symbol view needs both the SVG flag and a file name; an SVG item without a
                // file name gets the plain image view.
                if (image.IsSvgSymbol && !string.IsNullOrWhiteSpace(image.ImageFileName))
                    return new ManipulativeSymbolLabelItemView(this.m_project, image);
                return new ImageLabelItemView(this.m_project, image);
            }
            // Штрихкоды
            if (labelItem is BarcodeLabelItem barcode)
            {
                // The barcode's type string is converted first, and the factory picks the view for
                // that type; unlike the other views it is also given the sticker.
                var type = Utils.BarcodeTypeConverter(barcode.Type);

                return BarcodesTypes.BarcodeType(m_project, type, sticker, barcode);
            }

            // Any other item type yields null, and PlaceLabelItemIntoControl subscribes to the
            // result directly, so a new LabelItem subclass needs its own branch above.
            return default;
        }

        private void sticker_SelectedChanged(object sender, EventArgs e)
        {
            // The grid shows the selected view, or the sticker model when nothing is selected.
            if (this.sticker.SelectedView != default)
                this.propertyGrid.SelectedObject = this.sticker.SelectedView;
            else
                this.propertyGrid.SelectedObject = this.sticker.StickerModel;
        }

        private void panel_sticker_Paint(object sender, PaintEventArgs e)
        {
            if (this.m_panelBackground == null) return;
            e.Graphics.FillRectangle(this.m_panelBackground, this.panel_sticker.ClientRectangle);
        }

        /// <summary>
        /// Centres the sticker in the panel less the scroll bar sizes, without the ruler offsets
        /// that UpdateStickerLayout adds; SetScale resizes the sticker and then runs
        /// UpdateStickerLayout, which places it again.
        /// </summary>
        private void sticker_SizeChanged(object sender, EventArgs e)
        {
            this.sticker.Location = new Point((this.panel_sticker.Width - this.vScrollBar.Width) / 2 - this.sticker.Width / 2,
                                         (this.panel_sticker.Height - this.hScrollBar.Height) / 2 - this.sticker.Height / 2);
            this.UpdateScrollBars();
        }

        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // The sticker's top is the ruler height less the scroll value: with hRuler 40 high and
            // Value 30 it sits at Y 10. vRuler's StartY is then the label's top inside the
            // sticker, moved into the ruler's coordinates, so the ruler's zero follows the label
            // while scrolling.
            var offset = hRuler.Visible ? hRuler.Height : 0;
            this.sticker.Location = new Point(this.sticker.Location.X, -this.vScrollBar.Value + offset);
            this.vRuler.StartY = sticker.GetStickerLeftTop().Y + sticker.Location.Y - this.vRuler.Location.Y;
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // The same as the vertical case along X: sticker left = ruler width less the value,
            // and hRuler's StartX follows the label's left edge.
            var offset = this.vRuler.Visible ? this.vRuler.Width : 0;
            this.sticker.Location = new Point(-this.hScrollBar.Value + offset, this.sticker.Location.Y);
            this.hRuler.StartX = sticker.GetStickerLeftTop().X + sticker.Location.X - this.hRuler.Location.X;
        }

        private void UpdateScrollBars()
        {
            var stickerPanelSize = this.panel_sticker.Size;
            var offsetX = this.vRuler.Visible ? this.vRuler.Width : 0;
            var offsetY = this.hRuler.Visible ? this.hRuler.Height : 0;
            // Free width is the panel less the vertical scroll bar, the sticker and the visible
            // ruler; a negative result is the overflow. With panel 833, vScrollBar 19, vRuler 40
            // and sticker 900 it is -126, so the range becomes 0..126; with LargeChange 1 the
            // thumb can reach Maximum.
            var hScrollBarMax = stickerPanelSize.Width - this.vScrollBar.Width - this.sticker.Width - offsetX;
            if (hScrollBarMax < 0)
            {
                this.hScrollBar.Minimum = 0;
                this.hScrollBar.Maximum = Math.Abs(hScrollBarMax);
                this.hScrollBar.Enabled = true;
                // The handler is detached while the value is synced so the sync does not move the
                // sticker. The value is recovered from the sticker's position: X -50 with offset
                // 40 gives |-50 - 40| = 90, which matches Value in hScrollBar_ValueChanged, then
                // clamped to Maximum.
                this.hScrollBar.ValueChanged -= this.hScrollBar_ValueChanged;
                this.hScrollBar.Value = Math.Min(Math.Abs(this.sticker.Location.X - offsetX), this.hScrollBar.Maximum);
                this.hScrollBar.ValueChanged += this.hScrollBar_ValueChanged;
            }
            else
            {
                // When the sticker fits, the bar is zeroed and disabled.
                this.hScrollBar.Value = 0;
                this.hScrollBar.Maximum = 0;
                this.hScrollBar.Enabled = false;
            }
            // The same as the horizontal case, using the bottom scroll bar height and the visible
            // horizontal ruler.
            var vScrollBarMax = stickerPanelSize.Height - this.hScrollBar.Height - this.sticker.Height - offsetY;
            if (vScrollBarMax < 0)
            {
                this.vScrollBar.Minimum = 0;
                this.vScrollBar.Maximum = Math.Abs(vScrollBarMax);
                this.vScrollBar.Enabled = true;
                this.vScrollBar.ValueChanged -= this.vScrollBar_ValueChanged;
                this.vScrollBar.Value = Math.Min(Math.Abs(this.sticker.Location.Y - offsetY), this.vScrollBar.Maximum);
                this.vScrollBar.ValueChanged += this.vScrollBar_ValueChanged;
            }
            else
            {
                this.vScrollBar.Value = 0;
                this.vScrollBar.Maximum = 0;
                this.vScrollBar.Enabled = false;
            }
        }

        private void SetScale(int percent)
        {
            // Rulers and sticker always share one scale factor, e.g. 175 gives 1.75f, so ruler
            // ticks line up with the label.
            this.hRuler.ScaleVal = this.vRuler.ScaleVal = percent / 100f;
            this.sticker.ScaleVal = percent / 100f;
            // The sticker is sized to its preferred size for the panel less both scroll bars, then
            // laid out again.
            Size sz = this.sticker.GetPreferredSize(this.panel_sticker.Size);
            sz.Width -= this.vScrollBar.Width;
            sz.Height -= this.hScrollBar.Height;
            this.sticker.Size = sz;
            this.UpdateStickerLayout();
        }

        private void comboBox_Scale_Validating(object sender, CancelEventArgs e)
        {
            // Focus cannot leave the combo box unless its text contains 1 to 3 digits; a match
            // anywhere in the text is enough.
            Regex rx = new Regex(@"\d{1,3}%*");
            e.Cancel = !rx.IsMatch(this.comboBox_Scale.Text);
        }

        private void comboBox_Scale_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The last character, the '%' of the list items, is cut off and the rest parsed:
            // "125%" gives 125. If the parse fails, percent stays 0 and is still passed to
            // SetScale.
            Int32.TryParse(this.comboBox_Scale.Text.Remove(this.comboBox_Scale.Text.Length - 1), out var percent);
            this.SetScale(percent);
        }

        private void comboBox_Scale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter applies typed text; the whole text must be 1 to 3 digits followed by any
                // number of '%'. "80" and "80%" apply 80; "1234" matches only "123", so its length
                // differs and the text is reset to "150%" without changing the scale.
                e.Handled = true;
                Regex rx = new Regex(@"\d{1,3}%*");
                Match m = rx.Match(this.comboBox_Scale.Text);
                if (m.Length == 0 || m.Length != this.comboBox_Scale.Text.Length)
                {
                    this.comboBox_Scale.Text = "150%";
                    return;
                }
                // TrimEnd removes every trailing '%', unlike the single character cut in
                // SelectedIndexChanged.
                Int32.TryParse(this.comboBox_Scale.Text.TrimEnd('%'), out var percent);
                this.SetScale(percent);
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The unit converters start in the unit selector's mode so grid values match the
            // rulers from the first display.
            PointToUnitTypeConverterX.Mode = PointToUnitTypeConverterY.Mode = this.unitsSelector.Mode;
            // Sizes the sticker at the designer's scale; the SizeChanged handler then centres it
            // and sets the scroll bars.
            Size sz = this.sticker.GetPreferredSize(this.panel_sticker.Size);
            sz.Width -= this.vScrollBar.Width;
            sz.Height -= this.hScrollBar.Height;
            this.sticker.Size = sz;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Resize may be raised before the child controls exist, so layout runs only once all
            // four are in place.
            if (this.sticker != null && this.panel_sticker != null && this.vScrollBar != null && this.hScrollBar != null)
            {
                UpdateStickerLayout();
            }
        }

        private void panel_sticker_Resize(object sender, EventArgs e)
        {
            UpdateStickerLayout();
        }

        private void UpdateStickerLayout()
        {
            // A zero-sized client area, e.g. when the control is minimised, gives no layout and no
            // brush.
            if (this.ClientSize.Height <= 0 || this.ClientSize.Width <= 0) return;
            // The previous brush is disposed before being replaced, since a new one is made on
            // each layout.
            if (this.m_panelBackground != null)
                this.m_panelBackground.Dispose();
            this.m_panelBackground = new LinearGradientBrush(this.panel_sticker.ClientRectangle, Color.White, Color.FromArgb(255, 208, 243, 255), LinearGradientMode.ForwardDiagonal);
            Blend blender = new Blend();
            // With these factors the colour stays at the start colour (white) for the first 60% of
            // the diagonal, then moves 20% toward the end colour by 80% and 40% at the corner.
            blender.Factors = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.2f, 0.4f };
            blender.Positions = new float[] { 0.0f, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f };
            this.m_panelBackground.Blend = blender;

            var widthOffset = vRuler.Visible ? vRuler.Width : 0;
            var heightOffset = hRuler.Visible ? hRuler.Height : 0;
            // Centres the sticker in the area left after rulers and scroll bars, then shifts it
            // past the visible rulers. With panel width 833, vRuler 40, vScrollBar 19 and sticker
            // width 600: (833 - 40 - 19) / 2 - 300 + 40 = 127.
            this.sticker.Location = new Point((this.panel_sticker.Width - this.vRuler.Width - this.vScrollBar.Width) / 2 - this.sticker.Width / 2 + widthOffset,
                                        (this.panel_sticker.Height - this.hRuler.Height - this.hScrollBar.Height) / 2 - this.sticker.Height / 2 + heightOffset);
            this.UpdateScrollBars();
            // Rulers are aligned after the scroll bars are set, so their zero sits on the label's
            // top-left corner at its final position.
            this.vRuler.StartY = sticker.GetStickerLeftTop().Y + sticker.Location.Y - this.vRuler.Location.Y + 0;
            this.hRuler.StartX = sticker.GetStickerLeftTop().X + sticker.Location.X - this.hRuler.Location.X + 0;

        }
        /// <summary>
        /// Switches rulers, unit converters and every view type's static scales to the new unit,
        /// then refreshes the grid so it reads its values through the converters again.
        /// </summary>
        private void unitsSelector_ModeChanged(object sender, EventArgs e)
        {
            this.vRuler.Mode = this.hRuler.Mode = this.unitsSelector.Mode;
            PointToUnitTypeConverterX.Mode = PointToUnitTypeConverterY.Mode = this.unitsSelector.Mode;
            TextBoxLabelItemView.ChangeScales();
            BarcodeLabelItemView.ChangeScales();
            RectangleLabelItemView.ChangeScales();
            EllipseLabelItemView.ChangeScales();
            LineLabelItemView.ChangeScales();
            BaseView.ChangeScales();
            propertyGrid.Refresh();
        }

        private void barButtonItem_AddText_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var labelTemplate = LabelTemplate;
            // Adding to Items raises Items_CollectionChanged, which builds the view and records
            // the history entry; the add handlers below work the same way.
            TextBoxLabelItem newTextBoxLabelItem = new TextBoxLabelItem() { X = -100, Y = -100 };
            labelTemplate.Items.Add(newTextBoxLabelItem);
        }

        private void barButtonItem_AddBarcode_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (ChooseBarcodeTypeDialog dialog = new ChooseBarcodeTypeDialog())
            {
                // Nothing is added unless the dialog returns OK; the blank Formula is filled with
                // a sample for the chosen type when the view is placed.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    var labelTemplate = this.LabelTemplate;
                    var barcodeImageLabelItem = new BarcodeLabelItem() { Type = dialog.BarcodeType, X = -100, Y = -100 };
                    labelTemplate.Items.Add(barcodeImageLabelItem);
                }
            }
        }

        private void barButtonItem_AddImage_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var labelTemplate = this.LabelTemplate;
            ImageLabelItem imageLabelItem = new ImageLabelItem() { X = -100, Y = -100 };
            labelTemplate.Items.Add(imageLabelItem);
        }

        private void barButtonItem_AddSpecialSymbol_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (ChooseManipulativeSymbolsDialog dialog = new ChooseManipulativeSymbolsDialog())
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Unlike the other add handlers this one leaves X and Y at their defaults; the
                    // SVG flag with the chosen file name makes CreateView use the symbol view.
                    ImageLabelItem imageLabelItem = new ImageLabelItem();
                    imageLabelItem.ImageFileName = dialog.FileName;
                    imageLabelItem.IsSvgSymbol = true;
                    LabelTemplate.Items.Add(imageLabelItem);
                }
            }
        }

        private void barButtonItem_AddLine_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var labelTemplate = LabelTemplate;
            // Besides the first point a line also gets its second point, at X1 -400, Y1 -100.
            LineLabelItem newLineLabelItem = new LineLabelItem() { X = -100, Y = -100, X1 = -400, Y1 = -100 };
            labelTemplate.Items.Add(newLineLabelItem);
        }

        private void barButtonItem_AddRectangle_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var labelTemplate = LabelTemplate;
            RectangleLabelItem newRectangleLabelItem = new RectangleLabelItem() { X = -100, Y = -100 };
            labelTemplate.Items.Add(newRectangleLabelItem);
        }

        private void barButtonItem_AddEllipse_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var labelTemplate = LabelTemplate;
            EllipseLabelItem ellipseLabelItem = new EllipseLabelItem { X = -100, Y = -100 };
            labelTemplate.Items.Add(ellipseLabelItem);
        }

        private void barEditItem_LabelTemplate_EditValueChanged(object sender, EventArgs e)
        {
            // Completes the round trip from the LabelTemplate setter; any value that is not a
            // LabelTemplate becomes null and closes the template.
            LabelTemplate = barEditItem_LabelTemplate.EditValue as LabelTemplate;
        }

        private void barCheckItem_ShowRuler_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Goes through ShowRullers, which returns early when the value is unchanged.
            ShowRullers = barCheckItem_ShowRuler.Checked;
        }

        private void barCheckItem_HighlightItems_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Passes the toolbar state straight to the sticker.
            sticker.HighlightObjects = barCheckItem_HighlightItems.Checked;
        }
    }
}
