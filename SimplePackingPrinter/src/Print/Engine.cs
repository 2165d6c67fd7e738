/*
 * Turns label templates into printer drawings and prints them through one shared PrintControl. On
 * the first print of a template, MakeCacheItem converts each template item into a drawing object
 * by reflection. It moves each point into the drawing's bottom-origin Y axis and adds the object
 * to one Drawing stored in m_cache. Later prints reuse that drawing and only push new values into
 * its dynamic items before PrintFeed. Text boxes and 2D barcodes are rendered to PNG files in a
 * fixed directory and placed as images. The last drawing sent is kept for RepeatLast, and cached
 * drawings are rebuilt only after ClearCache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Label;
using Intermec.Printer;
using BSLogs;
using SimplePackingPrinter.Print.BarcodeEncoders;
using SimplePackingPrinter.Print.BarcodeEncoders.Encoders;
using BarAdvanced = Intermec.Printer.Drawing.Barcode.BarAdvanced;
using BarText = Intermec.Printer.Drawing.Barcode.BarText;

namespace SimplePackingPrinter.Print
{
    public class Engine : IDisposable
    {
        /// <summary>
        /// Created once when the type initializes. The constructor is private, so Instance returns
        /// this object on every call, including after Dispose.
        /// </summary>
        private static Engine mS_engine = new Engine();
        /// <summary>
        /// The single printer connection. Feeding, printing and the resolution query all go through
        /// it.
        /// </summary>
        private readonly PrintControl m_printControl;
        /// <summary>
        /// The drawing most recently sent by PrintInternal. It is the same object stored in the
        /// cache, so RepeatLast prints whatever values the last print pushed into it. ClearCache
        /// and ClearDrawing set it to null.
        /// </summary>
        private Drawing m_lastPrinted;
        /// <summary>
        /// Directory for every PNG this class writes: image fields, rendered text boxes, QR and
        /// DataMatrix files. This class does not create it, and File.WriteAllBytes throws when a
        /// directory is missing.
        /// </summary>
        private const string m_cacheDir = @"/home/user/.sp/cache";
        /// <summary>
        /// One entry per template, built on first print by MakeCacheItem and reused afterwards.
        /// Entries are dropped only by ClearCache or Dispose.
        /// </summary>
        private readonly Dictionary<LabelTemplate, CacheItem> m_cache = new Dictionary<LabelTemplate, CacheItem>();

        #region Nested types

        /// <summary>
        /// Immutable pair of line end points, returned by NewPoints.
        /// </summary>
        private struct Points
        {
            private readonly Point m_startPoint;
            private readonly Point m_endPoint;

            public Points(Point start, Point end)
            {
                m_startPoint = start;
                m_endPoint = end;
            }

            public Point StartPoint
            {
                get { return m_startPoint; }
            }

            public Point EndPoint
            {
                get { return m_endPoint; }
            }
        }

        /// <summary>
        /// A mutable pair, unlike System.Tuple, so Item2 can be replaced when a text box is
        /// rendered again to a new image. Inside Engine this name hides System.Tuple.
        /// </summary>
        private class Tuple<T, T1>
        {
            public T Item1 { get; set; }
            public T1 Item2 { get; set; }

            public Tuple(T t, T1 t1)
            {
                Item1 = t;
                Item2 = t1;
            }
        }

        /// <summary>
        /// Everything cached for one template: the composed Drawing that gets printed and, for each
        /// label item, its drawing object plus an optional image. Item2 is set only for text boxes,
        /// once CacheTextBoxField has rendered their content to a PNG.
        /// </summary>
        private class CacheItem
        {
            public readonly Dictionary<LabelItem, Tuple<Drawing.Base, Drawing.Image>>
                Items = new Dictionary<LabelItem, Tuple<Drawing.Base, Drawing.Image>>();

            /// <summary>
            /// Holds the drawing objects listed in Items. PrintInternal changes them in place and
            /// sends this whole drawing to the printer.
            /// </summary>
            public Drawing DrawingObj;
        }
        #endregion

        private Engine()
        {
            m_printControl = new PrintControl();
            m_printControl.BatchOptimization = true;
            try
            {
                // A failure of this first printer query is only logged, so the static initializer
                // that calls this constructor does not fail and Instance stays usable.
                m_printControl.GetLabelTaken();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            // Starts in demo mode. Until it is set false, MakeCacheItem replaces each linear
            // barcode with a text placeholder. The flag is read only when a template is first
            // cached.
            DemoMode = true;
        }

        /// <summary>
        /// Writes media width and length to the printer configuration in dots. It uses 8 dots per
        /// mm when the print head reports 203 dpi and 12 for any other resolution. Example: 100 x
        /// 150 mm at 203 dpi gives 800 and 1200.
        /// </summary>
        public void SetMediaSize(int widthMM, int heightMM)
        {
            using (var config = new Configuration())
            {
                var multiply = PrintHeadDPI == 203 ? 8 : 12;
                config.SetParameter(@"Printing,Media,Print Area,Media Width", widthMM*multiply);
                Logger.Trace(string.Format(@"Printing,Media,Print Area,Media Width = {0}", widthMM*multiply));
                config.SetParameter(@"Printing,Media,Print Area,Media Length", heightMM*multiply);
                Logger.Trace(string.Format(@"Printing,Media,Print Area,Media Length = {0}", heightMM*multiply));
            }
        }

        /// <summary>
        /// Reverse of SetMediaSize: reads the dot values and divides by the same factor. Integer
        /// division truncates, so 805 dots at 203 dpi reads back as 100 mm. int.Parse throws if a
        /// parameter's text is not a number.
        /// </summary>
        public void GetMediaSize(out int widthMM, out int heightMM)
        {
            using (var config = new Configuration())
            {
                var widthParam = config.GetParameter(@"Printing,Media,Print Area,Media Width");
                Logger.Trace(@"Printing,Media,Print Area,Media Width = " + widthParam);
                var heightParam = config.GetParameter(@"Printing,Media,Print Area,Media Length");
                Logger.Trace(@"Printing,Media,Print Area,Media Length = " + heightParam);
                var multiply = PrintHeadDPI == 203 ? 8 : 12;
                widthMM = int.Parse(widthParam)/multiply;
                heightMM = int.Parse(heightParam)/multiply;
            }
        }

        /// <summary>
        /// Passes straight to the printer and returns its state without throwing, unlike Print.
        /// </summary>
        public State TestFeed()
        {
            return m_printControl.TestFeed();
        }

        public bool DemoMode { get; set; }

        /// <summary>
        /// Read from the printer on every access. The media-size conversion branches on it.
        /// </summary>
        public int PrintHeadDPI
        {
            get { return m_printControl.PrintheadResolution; }
        }

        public void Dispose()
        {
            m_cache.Values.OfType<IDisposable>().ToList().ForEach(x => { x.Dispose(); });
            m_cache.Clear();
            // After this the print control is disposed, while Instance still returns this same
            // engine.
            m_printControl.Dispose();
        }

        public static Engine Instance
        {
            get { return mS_engine; }
        }

        /// <summary>
        /// Maps each template alignment to the printer alignment of the same name. An unrecognized
        /// value falls back to TopLeft.
        /// </summary>
        private Drawing.Alignment ToDrawingAlignment(LabelItem.AlignmentEnum alignment)
        {
            switch (alignment)
            {
                case LabelItem.AlignmentEnum.TopLeft:
                    return Drawing.Alignment.TopLeft;
                case LabelItem.AlignmentEnum.TopCentered:
                    return Drawing.Alignment.TopCentered;
                case LabelItem.AlignmentEnum.TopRight:
                    return Drawing.Alignment.TopRight;
                case LabelItem.AlignmentEnum.LeftCentered:
                    return Drawing.Alignment.LeftCentered;
                case LabelItem.AlignmentEnum.Centered:
                    return Drawing.Alignment.Centered;
                case LabelItem.AlignmentEnum.RightCentered:
                    return Drawing.Alignment.RightCentered;
                case LabelItem.AlignmentEnum.BottomLeft:
                    return Drawing.Alignment.BottomLeft;
                case LabelItem.AlignmentEnum.BottomCentered:
                    return Drawing.Alignment.BottomCentered;
                case LabelItem.AlignmentEnum.BottomRight:
                    return Drawing.Alignment.BottomRight;
                default:
                    return Drawing.Alignment.TopLeft;
            }
        }

        /// <summary>
        /// Copies values from a template object to a printer drawing object by reflection, then
        /// applies the fields that need conversion. Only source properties with a
        /// DrawingPropertyAttribute of exactly that type are copied. Each goes to the first target
        /// property named like the attribute's TargetProperty or like the source property itself,
        /// and properties with no match are skipped. The explicit steps after the loop run last, so
        /// they override what the loop set for Point, Alignment, Advanced, Text and EndPoint.
        /// </summary>
        private void CopyProperties(object source, object target)
        {
            var targetProperties = target.GetType().GetProperties().ToList();
            var drawingPropertyAttribute = typeof(DrawingPropertyAttribute);

            foreach (var p in source.GetType().GetProperties()
                .Select(p => new
                {
                    Property = p,
                    DrawingPropertyAttribute =
                         p.GetCustomAttributes(true).FirstOrDefault(attr => attr.GetType() == drawingPropertyAttribute) as
                             DrawingPropertyAttribute
                })
                .Where(p => p.DrawingPropertyAttribute != null)
                .Select(p => new
                {
                    p.Property,
                    TargetProperty =
                        targetProperties.FirstOrDefault(
                            tp =>
                                tp.Name == p.DrawingPropertyAttribute.TargetProperty ||
                                tp.Name == p.Property.Name)
                })
                .Where(x => x.TargetProperty != null).ToList())
            {
                // SetValue throws when the value cannot be assigned to the target property, so
                // marked properties must have matching types.
                var value = p.Property.GetValue(source, null);
                p.TargetProperty.SetValue(target, value, null);
            }
            if (target is Drawing.Base && source is LabelItem)
            {
                var @base = target as Drawing.Base;
                var labelItem = source as LabelItem;
                // Template X and Y are copied unchanged here. MakeCacheItem converts them to the
                // drawing's flipped Y axis afterwards.
                @base.Point = new Point(labelItem.X, labelItem.Y);
                @base.Alignment = ToDrawingAlignment(labelItem.Alignment);
            }
            {
                var labelItem = source as BarcodeLabelItem;
                if (labelItem != null)
                {
                    var barcode = target as Drawing.Barcode;
                    if (barcode != null)
                    {
                        // Fresh sub-objects are created and filled by recursion, so a barcode's
                        // advanced and text settings come only from the template's nested objects.
                        barcode.Advanced = new BarAdvanced();
                        CopyProperties(labelItem.BarcodeAdvanced, barcode.Advanced);
                        barcode.Text = new BarText();
                        CopyProperties(labelItem.Text, barcode.Text);
                        // Text alignment is mapped on its own because the template and printer
                        // alignments are different enum types.
                        barcode.Text.Alignment = ToDrawingAlignment(labelItem.Text.Alignment);
                    }
                }
            }

            {
                var labelItem = source as LineLabelItem;
                if (labelItem != null)
                {
                    var drawingLine = target as Drawing.Line;
                    // Lines carry their second end point in X1 and Y1. MakeCacheItem later flips
                    // it and computes it again.
                    drawingLine.EndPoint = new Point(labelItem.X1, labelItem.Y1);
                }
            }
        }

        /// <summary>
        /// Creates the printer drawing object for one template item. It returns null when the
        /// item's class has no DrawingTypeAttribute declared on it, since inherited attributes are
        /// not searched. QR code and DataMatrix barcodes become Drawing.Image, because they are
        /// rendered to PNG files at print time. Other items become the Drawing.Base subclass whose
        /// simple name equals the attribute's Name, built with its parameterless constructor. If no
        /// such type exists, Activator.CreateInstance receives null and throws.
        /// </summary>
        private Drawing.Base DrawingForLabelItem(LabelItem labelItem)
        {
            var drawingTypeAttr = typeof(DrawingTypeAttribute);
            var itemType = labelItem.GetType();
            var attribute = itemType.GetCustomAttributes(false)
                .FirstOrDefault(attr => attr.GetType() == drawingTypeAttr) as DrawingTypeAttribute;
            if (attribute == null)
            {
                return null;
            }
            Drawing.Base drawingObject;
            var barcodeLabelItem = labelItem as BarcodeLabelItem;
            if (barcodeLabelItem != null)
            {
                if (barcodeLabelItem.Type == "QRCODE" || barcodeLabelItem.Type == "DATAMATRIX")
                    drawingObject = new Drawing.Image();
                else
                {
                    var typeName = attribute.Name;
                    var drawingBaseType = typeof(Drawing.Base);
                    drawingObject =
                        Activator.CreateInstance(
                            drawingBaseType.Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && t.IsSubclassOf(drawingBaseType))) as
                            Drawing.Base;
                }
            }
            else
            {
                var typeName = attribute.Name;
                var drawingBaseType = typeof(Drawing.Base);
                drawingObject =
                    Activator.CreateInstance(
                        drawingBaseType.Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && t.IsSubclassOf(drawingBaseType))) as
                        Drawing.Base;
            }
            if (drawingObject != null)
            {
                // Properties are copied before MakeCacheItem moves coordinates, so the placement
                // steps start from the template's raw values.
                CopyProperties(labelItem, drawingObject);
            }
            return drawingObject;
        }

        /// <summary>
        /// Converts an image's top-origin template point to the bottom-origin point the drawing
        /// uses, offset by the box size according to direction. Besides the point, only direction,
        /// boxSize and the drawing height affect the result. Example at direction 0, with drawing
        /// height 800, Y 100 and box height 50: new Y is 650. Directions other than 0, 90, 180 and
        /// 270 return the point unchanged.
        /// </summary>
        private Point FixPointForImage(Point currentPoint, int direction, Drawing.Alignment alignment,
            Size renderedImageSize, Size boxSize, Drawing drawing)
        {
            switch (direction)
            {
                case 0:
                    return new Point(currentPoint.X, drawing.Height - currentPoint.Y - boxSize.Height);
                case 90:
                    return new Point(currentPoint.X - boxSize.Width, drawing.Height - currentPoint.Y);
                case 180:
                    return new Point(currentPoint.X, drawing.Height - (currentPoint.Y - boxSize.Height));
                case 270:
                    return new Point(currentPoint.X + boxSize.Width, drawing.Height - currentPoint.Y);
                default:
                    return currentPoint;
            }
        }

        /// <summary>
        /// Moves a text box's template point into the drawing's bottom-origin system and onto the
        /// anchor the box needs for its direction. Only the horizontal part of the alignment
        /// matters: left, centered and right each get one formula, so TopLeft, LeftCentered and
        /// BottomLeft place a box alike. Example at direction 0, centered, with X 50, Y 100, box
        /// 200 x 40 and drawing height 800: the result is (150, 660).
        /// </summary>
        private Point FixPointByAlignmentForTextBox(Point currentPoint, Drawing.TextBox textBox, Drawing drawing,
            Drawing.Alignment alignment, int direction)
        {
            switch (direction)
            {
                case 0:
                    if (alignment == Drawing.Alignment.TopLeft || alignment == Drawing.Alignment.LeftCentered ||
                        alignment == Drawing.Alignment.BottomLeft)
                        return new Point(currentPoint.X, drawing.Height - currentPoint.Y - textBox.BoxHeight);
                    if (alignment == Drawing.Alignment.TopCentered || alignment == Drawing.Alignment.Centered ||
                        alignment == Drawing.Alignment.BottomCentered)
                        return new Point(currentPoint.X + textBox.BoxWidth/2,
                            drawing.Height - currentPoint.Y - textBox.BoxHeight);
                    // Right-aligned boxes also subtract the drawing's left margin from X.
                    if (alignment == Drawing.Alignment.TopRight || alignment == Drawing.Alignment.RightCentered ||
                        alignment == Drawing.Alignment.BottomRight)
                        return new Point(currentPoint.X + textBox.BoxWidth - drawing.LeftMargin,
                            drawing.Height - currentPoint.Y - textBox.BoxHeight);
                    break;
                case 90:
                    // At 90 degrees the box height lies along X, so X shifts by BoxHeight and the
                    // alignment offsets move to Y.
                    if (alignment == Drawing.Alignment.TopLeft || alignment == Drawing.Alignment.LeftCentered ||
                        alignment == Drawing.Alignment.BottomLeft)
                        return new Point(currentPoint.X - textBox.BoxHeight, drawing.Height - currentPoint.Y);
                    if (alignment == Drawing.Alignment.TopCentered || alignment == Drawing.Alignment.Centered ||
                        alignment == Drawing.Alignment.BottomCentered)
                        return new Point(currentPoint.X - textBox.BoxHeight,
                            drawing.Height - currentPoint.Y - textBox.BoxWidth/2);
                    if (alignment == Drawing.Alignment.TopRight || alignment == Drawing.Alignment.RightCentered ||
                        alignment == Drawing.Alignment.BottomRight)
                        return new Point(currentPoint.X - textBox.BoxHeight, drawing.Height - currentPoint.Y - textBox.BoxWidth);
                    break;
                case 180:
                    if (alignment == Drawing.Alignment.TopLeft || alignment == Drawing.Alignment.LeftCentered ||
                        alignment == Drawing.Alignment.BottomLeft)
                        return new Point(currentPoint.X, drawing.Height - currentPoint.Y + textBox.BoxHeight);
                    if (alignment == Drawing.Alignment.TopCentered || alignment == Drawing.Alignment.Centered ||
                        alignment == Drawing.Alignment.BottomCentered)
                        return new Point(currentPoint.X - textBox.BoxWidth/2,
                            drawing.Height - currentPoint.Y + textBox.BoxHeight);
                    if (alignment == Drawing.Alignment.TopRight || alignment == Drawing.Alignment.RightCentered ||
                        alignment == Drawing.Alignment.BottomRight)
                        return new Point(currentPoint.X - textBox.BoxWidth - drawing.LeftMargin,
                            drawing.Height - currentPoint.Y + textBox.BoxHeight);
                    break;
                case 270:
                    if (alignment == Drawing.Alignment.TopLeft || alignment == Drawing.Alignment.LeftCentered ||
                        alignment == Drawing.Alignment.BottomLeft)
                        return new Point(currentPoint.X + textBox.BoxHeight, drawing.Height - currentPoint.Y);
                    if (alignment == Drawing.Alignment.TopCentered || alignment == Drawing.Alignment.Centered ||
                        alignment == Drawing.Alignment.BottomCentered)
                        return new Point(currentPoint.X + textBox.BoxHeight,
                            drawing.Height - currentPoint.Y + textBox.BoxWidth/2);
                    if (alignment == Drawing.Alignment.TopRight || alignment == Drawing.Alignment.RightCentered ||
                        alignment == Drawing.Alignment.BottomRight)
                        return new Point(currentPoint.X + textBox.BoxHeight, drawing.Height - currentPoint.Y + textBox.BoxWidth);
                    break;
            }
            // Reached for a direction other than the four right angles or an alignment outside the
            // nine listed, which leaves the point as given.
            return currentPoint;
        }

        /// <summary>
        /// Renders one text box alone into a temporary drawing and exports it to
        /// {template}_textBox_{n}.png in the cache directory. It then passes the file to
        /// LibImage.InstallImage and returns an image object for it at (0, 0). The same template
        /// and index give the same name, so each new render overwrites the previous file.
        /// </summary>
        private Drawing.Image CacheTextBoxField(Drawing.TextBox textBox, string subdirectory, int cacheImageNum)
        {
            using (var tempDrawing = new Drawing())
            {
                tempDrawing.PartialRendering = true;
                tempDrawing.AddObject(textBox);
                var tempFileName = Path.Combine(m_cacheDir,
                    string.Format(@"{0}_textBox_{1}.png", subdirectory, cacheImageNum));
                tempDrawing.Export(tempFileName);
                LibImage.InstallImage(tempFileName);
                return new Drawing.Image(0, 0, tempFileName);
            }
        }

        /// <summary>
        /// Fills the cached drawing for a template with this print's values and sends it to the
        /// printer. Both loops index labelItemValues with each cached dynamic item, and the indexer
        /// throws when an entry is missing. Items without a cache entry, such as barcodes replaced
        /// by demo text, are skipped. Only Ok and LabelTaken count as success. Any other printer
        /// state becomes a PrintException.
        /// </summary>
        private void PrintInternal(LabelTemplate labelTemplate, IDictionary<LabelItem, object> labelItemValues, int repeats)
        {
            CacheItem cachedItems;
            // imageIndex numbers files within each loop and is reset before the second one. The QR
            // and DataMatrix counters start at 0 on every print, so their file names are reused
            // across prints.
            var imageIndex = 0;
            var qrImageCounter = 0;
            var dmImageCounter = 0;

            // The first print of a template builds and stores its drawing. Later prints reuse it.
            if (!m_cache.TryGetValue(labelTemplate, out cachedItems))
                cachedItems = m_cache[labelTemplate] = MakeCacheItem(labelTemplate);

            // Image fields take their bytes from the item's own Value, not from labelItemValues.
            foreach (var dynamicImageLabelItem in labelTemplate.Items.OfType<DynamicLabelItemEx>())
            {
                if (cachedItems.Items.ContainsKey(dynamicImageLabelItem))
                {
                    var drawingBaseObject = cachedItems.Items[dynamicImageLabelItem].Item1;
                    var value = labelItemValues[dynamicImageLabelItem];
                    if (drawingBaseObject is Drawing.Image)
                    {
                        try
                        {
                            var binaryData = dynamicImageLabelItem.Value;
                            // Data of length 0 or 1 is ignored, and the image keeps whatever file
                            // it already points to. A write failure is logged and leaves the image
                            // the same way.
                            if (binaryData.Length > 1)
                            {
                                var imageTempFileName = Path.Combine(m_cacheDir,
                                    string.Format(@"img_field_{0}.png", imageIndex));
                                File.WriteAllBytes(imageTempFileName, binaryData);
                                (drawingBaseObject as Drawing.Image).FileName = imageTempFileName;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                    // Counts each cached image item even when no file was written, so an item
                    // keeps the same file index on each print of the template.
                    ++imageIndex;
                }
            }

            imageIndex = 0;
            // Pushes each dynamic value into its drawing object according to that object's type.
            foreach (var dynamicLabelItem in labelTemplate.Items.OfType<DynamicLabelItem>())
            {
                if (cachedItems.Items.ContainsKey(dynamicLabelItem))
                {
                    var drawingInfoTuple = cachedItems.Items[dynamicLabelItem];
                    var drawingBaseObject = drawingInfoTuple.Item1;
                    // A value that is not a string becomes null through the as-cast.
                    var labelValue = labelItemValues[dynamicLabelItem] as string;
                    if (drawingBaseObject is Drawing.Text)
                    {
                        (drawingBaseObject as Drawing.Text).Data = labelValue;
                    }
                    else if (drawingBaseObject is Drawing.TextBox)
                    {
                        var textBox = drawingBaseObject as Drawing.TextBox;
                        // The live text box is taken out of the drawing. What gets printed is its
                        // rendered image in Item2.
                        cachedItems.DrawingObj.RemoveObject(textBox);
                        // A first image is made only for a value longer than one character. Once
                        // an image exists, the box is handled on every print. A null value gives
                        // false for the length test.
                        if (labelValue?.Length > 1 || drawingInfoTuple.Item2 != null)
                        {
                            if (drawingInfoTuple.Item2 == null)
                            {
                                Logger.Trace(string.Format(@"Cashing text box 0x{0:X8} (LabelTemplate ""{1}"") first time",
                                    textBox.GetHashCode(), labelTemplate.Name));
                                textBox.Data = labelValue;
                                drawingInfoTuple.Item2 = CacheTextBoxField(textBox, labelTemplate.Name, imageIndex);
                                cachedItems.DrawingObj.AddObject(drawingInfoTuple.Item2);
                            }
                            else if (!textBox.Data.Equals(labelValue))
                            {
                                // The box is rendered again only when the new text differs from
                                // what it last held; otherwise the existing image stays in the
                                // drawing. The old image is removed and disposed before its file
                                // is overwritten.
                                Logger.Trace(
                                    string.Format(
                                        @"Cashing text box 0x{0:X8} (LabelTemplate ""{1}"") due to text changed",
                                        textBox.GetHashCode(), labelTemplate.Name));
                                cachedItems.DrawingObj.RemoveObject(drawingInfoTuple.Item2);
                                drawingInfoTuple.Item2.Dispose();
                                textBox.Data = labelValue;
                                drawingInfoTuple.Item2 = CacheTextBoxField(textBox, labelTemplate.Name, imageIndex);
                                cachedItems.DrawingObj.AddObject(drawingInfoTuple.Item2);
                            }
                        }
                        // Counts text boxes only, so a template's n-th text box always uses the
                        // same file name.
                        ++imageIndex;
                    }
                    else if (drawingBaseObject is Drawing.Barcode)
                    {
                        var barcode = drawingBaseObject as Drawing.Barcode;
                        if (barcode.Type == @"RSS14ES")
                        {
                            // RSS14ES data is passed as ByteData. Characters above 127 are cast
                            // straight to a byte, and the others go through ASCII encoding.
                            // Example: 'A' becomes 0x41.
                            var asciiBytes = labelValue.Select(ch => (byte)ch > 127 ? (byte)ch : System.Text.Encoding.ASCII.GetBytes(new[] { ch }, 0, 1)[0]).ToArray();
                            barcode.ByteData = asciiBytes;
                        }
                        else if (barcode.Type == @"INT2OF5")
                        {
                            // Interleaved 2 of 5 gets its mod-10 check digit appended on every
                            // print. INT2OF5C barcodes were renamed to INT2OF5 when cached, so
                            // they take this branch too.
                            barcode.Data = labelValue + Utils.Mod10CheckDigit(labelValue);
                        }
                        else
                        {
                            barcode.Data = labelValue;
                        }
                    }
                    else if (dynamicLabelItem is BarcodeLabelItem)
                    {
                        // Reached for QR code and DataMatrix items, whose drawing object is an
                        // Image (see DrawingForLabelItem). The symbol is encoded and rendered to a
                        // PNG, and the image is pointed at that file. Any other barcode type
                        // reaching here raises NotSupportedException.
                        switch ((dynamicLabelItem as BarcodeLabelItem).Type)
                        {
                            case @"QRCODE":
                                var qrEncoder = new QRCodeEncoder(Symbology.QRCode, labelValue, 2,
                                    QRCodeErrorLevel.Medium, 0, EncodingMode.Standard);
                                var qrFile = Path.Combine(m_cacheDir, string.Format(@"qr_{0}.png", qrImageCounter++));
                                // The previous file is uninstalled before it is overwritten and
                                // installed again after rendering.
                                LibImage.UninstallImage(qrFile);
                                Render2DBarcode(dynamicLabelItem as BarcodeLabelItem, qrEncoder,
                                    qrFile);
                                LibImage.InstallImage(qrFile);
                                (drawingBaseObject as Drawing.Image).FileName = qrFile;
                                break;
                            case @"DATAMATRIX":
                                var dataMatrixEncoder = new DataMatrixEncoder(Symbology.DataMatrix, labelValue, 
                                    DataMatrixSize.Automatic, true, false, 0, EncodingMode.Standard);
                                var dataMatrixFile =
                                    Path.Combine(m_cacheDir, string.Format(@"dm_{0}.png", dmImageCounter++));
                                LibImage.UninstallImage(dataMatrixFile);
                                Render2DBarcode(dynamicLabelItem as BarcodeLabelItem, dataMatrixEncoder, dataMatrixFile);
                                LibImage.InstallImage(dataMatrixFile);
                                (drawingBaseObject as Drawing.Image).FileName = dataMatrixFile;
                                break;
                            default:
                                throw new NotSupportedException(@"Don't know how to encode " +
                                    (dynamicLabelItem as BarcodeLabelItem).Type);
                        }
                    }
                }
            }
            // Stored before printing, so RepeatLast can send this drawing even if the print below
            // fails.
            m_lastPrinted = cachedItems.DrawingObj;

            var t0 = DateTime.Now;
            var printRes = m_printControl.PrintFeed(cachedItems.DrawingObj, repeats);
            var t1 = DateTime.Now;
            Logger.Trace(string.Format(@"PrintFeed took {0} ms", (t1 - t0).TotalMilliseconds));
            switch (printRes)
            {
                case State.Ok:
                case State.LabelTaken:
                    return;
                default:
                    throw new PrintException(printRes);
            }
        }

        /// <summary>
        /// Rasterizes encoded 2D symbol rows into a buffer with one bit per pixel and writes it as
        /// a PNG through LibPng. Each module becomes a square of WidthEnlargement x
        /// WidthEnlargement pixels. Modules whose row byte is 0 set their pixels' bits, most
        /// significant bit first within each byte.
        /// </summary>
        private void Render2DBarcode(BarcodeLabelItem barcodeLabelItem, SymbolEncoder encoder, string imagePath)
        {
            using (Logger.InScope(@"Render2DBarcode"))
            {
                var data = encoder.EncodeData();
                var imgWidth = data[0].ModuleCount * barcodeLabelItem.WidthEnlargement;
                // Row stride passed to LibPng with the buffer. Example: 21 modules at enlargement
                // 2 give width 42 and stride 44.
                var bytesPerLine = imgWidth + imgWidth%8;
                // Height scales by the same WidthEnlargement as width, so modules stay square.
                var imgHeight = data.Count * barcodeLabelItem.WidthEnlargement;
                var bytes = new byte[bytesPerLine*imgHeight];

                for (int row = 0; row < data.Count; row++)
                {
                    for (var expand_row = 0; expand_row < barcodeLabelItem.WidthEnlargement; ++expand_row)
                    {
                        var rowBytes = data[row].GetRowData();
                        for (int col = 0; col < rowBytes.Length; col++)
                        {
                            for (int expand_col = 0; expand_col < barcodeLabelItem.WidthEnlargement; ++expand_col)
                            {
                                if (rowBytes[col] == 0)
                                {
                                    var ii = row*barcodeLabelItem.WidthEnlargement + expand_row;
                                    var jj = col*barcodeLabelItem.WidthEnlargement + expand_col;
                                    // Pixel (ii, jj) sits in byte ii*stride + jj/8 at bit 7 -
                                    // jj%8. Example: jj 10 gives byte offset 1 and bit 5 (mask
                                    // 0x20).
                                    var a = ii*bytesPerLine + jj/8;
                                    var b = 7 - jj%8;
                                    bytes[a] |= (byte) (1 << b);
                                }
                            }
                        }
                    }
                }
                LibPng.RenderToFile(bytes, (uint) imgWidth, (uint) imgHeight, (uint) bytesPerLine, imagePath);
            }
        }

        /// <summary>
        /// Renders the text box once in the temporary drawing. On GeneralException code 1026,
        /// BoxHeight grows by 3, once, with no second render. Any other GeneralException is
        /// swallowed and the box stays unchanged, while other exception types propagate. The box is
        /// removed from the temporary drawing after success and after a GeneralException. The same
        /// instance is changed in place and returned, so callers may ignore the return value.
        /// </summary>
        private Drawing.TextBox Fix1026Error(Drawing.TextBox textBoxDrawing, Drawing tmpDrawing)
        {
            try
            {
                tmpDrawing.AddObject(textBoxDrawing);
                tmpDrawing.Render();
                tmpDrawing.RemoveObject(textBoxDrawing);
                return textBoxDrawing;
            }
            catch (GeneralException e)
            {
                tmpDrawing.RemoveObject(textBoxDrawing);
                if (e.ErrorCode == 1026)
                    textBoxDrawing.BoxHeight += 3;
                return textBoxDrawing;
            }
        }

        /// <summary>
        /// Public entry for printing. A repeat count of 0 returns before the cache or printer is
        /// touched. After printing, GC.GetTotalMemory(true) forces a collection, and the freed and
        /// remaining memory are logged in kilobytes.
        /// </summary>
        public void Print(LabelTemplate labelTemplate, IDictionary<LabelItem, object> labelItemValues, int repeats)
        {
            Logger.Trace(string.Format(@"Engine.Print = {0}", repeats));
            var t0 = Environment.TickCount;
            if (repeats == 0)
                return;
            PrintInternal(labelTemplate, labelItemValues, repeats);
            var t1 = Environment.TickCount;
            Logger.Trace(string.Format(@"Printed in {0} sec", (t1 - t0)*0.001));
            var totalMemoryBeforeCollecting = GC.GetTotalMemory(false);
            var totalMemoryAfterCollecting = GC.GetTotalMemory(true);
            Logger.Trace(string.Format(@"Collected {0} kbytes, Total {1} kybes",
                (totalMemoryBeforeCollecting - totalMemoryAfterCollecting)/1024f,
                totalMemoryAfterCollecting/1024f));
        }

        /// <summary>
        /// Clears and disposes every cached drawing, so the next print of any template rebuilds it
        /// with the current template and DemoMode. m_lastPrinted is dropped too, since it points at
        /// one of those drawings.
        /// </summary>
        public void ClearCache()
        {
            m_cache.Values.ToList().ForEach(x =>
            {
                x.DrawingObj.Clear();
                x.DrawingObj.Dispose();
            });
            m_cache.Clear();
            m_lastPrinted = null;
        }

        /// <summary>
        /// Only forgets the last drawing. The cache stays, so RepeatLast does nothing until the
        /// next Print.
        /// </summary>
        public void ClearDrawing()
        {
            m_lastPrinted = null;
        }

        /// <summary>
        /// Prints the stored drawing again with its current values, and returns silently when
        /// nothing is stored. A failure state is written to the console and thrown as
        /// PrintException.
        /// </summary>
        public void RepeatLast(int numberOfCopies)
        {
            if (m_lastPrinted == null)
                return;
            var printed = m_printControl.PrintFeed(m_lastPrinted, numberOfCopies);
            switch (printed)
            {
                case State.Ok:
                case State.LabelTaken:
                    return;
                default:
                    Console.WriteLine(string.Format(@"State {0}", printed));
                    throw new PrintException(printed);
            }
        }

        /// <summary>
        /// Applies type-specific setup for barcodes that MakeCacheItem caches. INT2OF5C and INT2OF5
        /// share the ITF-14 path, and types not listed get only the common steps below.
        /// </summary>
        private void CacheBarcodeItem(BarcodeLabelItem labelItem, Drawing.Barcode barcode, Drawing tmpDrawing,
            Drawing drawing)
        {
            switch (barcode.Type)
            {
                case "INT2OF5C":
                case "INT2OF5":
                    CacheITF14BarcodeItem(labelItem, barcode, tmpDrawing, drawing);
                    break;
                case "RSS14ES":
                    CacheRSS14ESBarcodeItem(labelItem, barcode, tmpDrawing, drawing);
                    break;
                case "AZTEC":
                    CacheAztecBarcodeItem(labelItem, barcode, tmpDrawing, drawing);
                    break;
                case "PDF417":
                    CachePDF417BarcodeItem(labelItem, barcode, tmpDrawing, drawing);
                    break;
            }
            // Every barcode is flipped to a bottom-origin Y and anchored top-left (as the INT2OF5
            // frame above expects), after its type-specific setup and whatever its type.
            barcode.Point = new Point(barcode.Point.X, drawing.Height - barcode.Point.Y);
            barcode.Alignment = Drawing.Alignment.TopLeft;
        }
        /// <summary>
        /// Sets up an Aztec barcode from the template item's size, text and direction, with fixed
        /// advanced settings.
        /// </summary>
        private void CacheAztecBarcodeItem(BarcodeLabelItem labelItem, Drawing.Barcode barcode, Drawing tmpDrawing, Drawing drawing)
        {
            barcode.Type = @"AZTEC";
            barcode.WidthEnlargement = labelItem.WidthEnlargement;
            barcode.Height = labelItem.Height;
            barcode.Text.Enabled = labelItem.Text.Enabled;
            barcode.Text.FontName = labelItem.Text.FontName;
            barcode.Text.Height = labelItem.Text.Height;
            barcode.Direction = labelItem.Direction;

            barcode.Advanced.ECISupport = false;
            barcode.Advanced.ErrorCorrection = 0;
            barcode.Advanced.MenuSymbol = false;
            barcode.Advanced.SymbolAppend = 1;
        }
        /// <summary>
        /// PDF417 takes its aspect ratio from the template. Security level is fixed at 2, and 0
        /// rows and columns are passed.
        /// </summary>
        private void CachePDF417BarcodeItem(BarcodeLabelItem labelItem, Drawing.Barcode barcode, Drawing tmpDrawing, Drawing drawing)
        {
            barcode.Type = @"PDF417";
            barcode.WidthEnlargement = labelItem.WidthEnlargement;
            barcode.Height = labelItem.Height;
            barcode.Text.Enabled = labelItem.Text.Enabled;
            barcode.Text.FontName = labelItem.Text.FontName;
            barcode.Text.Height = labelItem.Text.Height;
            barcode.Direction = labelItem.Direction;

            barcode.Advanced.AspectHeightRatio = labelItem.BarcodeAdvanced.AspectHeightRatio;
            barcode.Advanced.SecurityLevel = 2;
            barcode.Advanced.Truncate = false;
            barcode.Advanced.Columns = 0;
            barcode.Advanced.Rows = 0;
        }
        /// <summary>
        /// Prepares an ITF-14 barcode and adds a frame rectangle around it to the drawing. The
        /// template value must be exactly 13 characters; otherwise a PrintException with state 2106
        /// is thrown and caching of the template stops. The check digit is appended to make 14
        /// characters of data. The bars are then rendered once with text off to measure them, and
        /// the frame is sized from that measurement.
        /// </summary>
        private void CacheITF14BarcodeItem(BarcodeLabelItem labelItem, Drawing.Barcode barcode, Drawing tmpDrawing, Drawing drawing)
        {
            if (labelItem.Value.Length != 13)
                throw new PrintException((State)2106);
            if (barcode.Type == "INT2OF5C")
                barcode.Type = "INT2OF5";
            barcode.Data = labelItem.Value + Utils.Mod10CheckDigit(labelItem.Value);
            var textEnable = barcode.Text.Enabled;
            // Text is off during the measuring render, so the measured size covers the bars only.
            // It is restored after the frame is added.
            barcode.Text.Enabled = false;
            tmpDrawing.AddObject(barcode);
            tmpDrawing.Render();
            tmpDrawing.RemoveObject(barcode);
            // The frame reaches 10% of the rendered length past each end, so its long side is 1.2
            // times the bars. Example at direction 0, with rendered size 400 x 100, X 50, Y 100
            // and drawing height 800: a 480 x 100 box at (10, 600).
            const double graphicsRectanglePaddingCoeff = 0.1;
            var boxHeight = 1;
            var boxWidth = 1;
            var x = 1;
            var y = 1;
            // Directions 90, 180 and 270 pass negative sizes on the sides that face the opposite
            // way. Any other direction keeps the 1 x 1 defaults at (1, 1).
            switch (barcode.Direction)
            {
                case 0:
                    boxHeight = barcode.GetRenderedHeight();
                    boxWidth = (int) (barcode.GetRenderedWidth()*(1.0 + graphicsRectanglePaddingCoeff*2));
                    x = barcode.Point.X - (int) (barcode.GetRenderedWidth()*graphicsRectanglePaddingCoeff);
                    y = drawing.Height - barcode.Point.Y - boxHeight;
                    break;
                case 90:
                    boxHeight = (int)(barcode.GetRenderedHeight() * (1.0 + graphicsRectanglePaddingCoeff * 2));
                    boxWidth = -barcode.GetRenderedWidth();
                    x = barcode.Point.X;
                    y = drawing.Height - barcode.Point.Y  - boxHeight + (int)(barcode.GetRenderedHeight() * graphicsRectanglePaddingCoeff);
                    break;
                case 180:
                    boxHeight = -barcode.GetRenderedHeight();
                    boxWidth = -(int)(barcode.GetRenderedWidth() * (1.0 + graphicsRectanglePaddingCoeff * 2));
                    x = barcode.Point.X + (int)(barcode.GetRenderedWidth() * graphicsRectanglePaddingCoeff);
                    y = drawing.Height - barcode.Point.Y - boxHeight;
                    break;
                case 270:
                    boxHeight = -(int)(barcode.GetRenderedHeight() * (1.0 + graphicsRectanglePaddingCoeff * 2));
                    boxWidth = barcode.GetRenderedWidth();
                    x = barcode.Point.X;
                    y = drawing.Height - barcode.Point.Y - boxHeight - (int) (barcode.GetRenderedHeight()*graphicsRectanglePaddingCoeff);
                    break;
            }
            // The frame line is twice the bar width enlargement thick. The rectangle is added to
            // the drawing but not to Items, so it stays the same on every print of the template.
            var graphicsRectangle = new Drawing.Rectangle(x, y, boxWidth, boxHeight, barcode.WidthEnlargement*2);
            graphicsRectangle.PartialRendering = true;
            drawing.AddObject(graphicsRectangle);
            barcode.Text.Enabled = textEnable;
            // Moves the readable text one width enlargement further from the bars.
            barcode.Text.Distance += barcode.WidthEnlargement;
        }
        /// <summary>
        /// Sets the type to RSS14ES. The other properties keep the values CopyProperties gave them.
        /// </summary>
        private void CacheRSS14ESBarcodeItem(BarcodeLabelItem labelItem, Drawing.Barcode barcode, Drawing tmpDrawing, Drawing drawing)
        {
            barcode.Type = @"RSS14ES";
            barcode.WidthEnlargement = barcode.WidthEnlargement;
            barcode.Height = barcode.Height;
            barcode.Advanced.SegmentsPerRow = barcode.Advanced.SegmentsPerRow;
            barcode.Advanced.SeparatorCharacter = barcode.Advanced.SeparatorCharacter;
            barcode.Advanced.SeparatorRowHeight = barcode.Advanced.SeparatorRowHeight;
            barcode.Text.Enabled = barcode.Text.Enabled;
            barcode.Text.FontName = barcode.Text.FontName;
            barcode.Text.Height = barcode.Text.Height;
            barcode.Direction = barcode.Direction;
            barcode.Advanced.BarText2DEnable = barcode.Advanced.BarText2DEnable;
            barcode.Point = barcode.Point;
        }

        /// <summary>
        /// Builds the cached drawing for a template. Each item with a drawing type is converted,
        /// its point is moved to the bottom-origin system according to its kind and direction, and
        /// it is recorded in Items and added to the drawing in template order. A separate temporary
        /// drawing is used only for measuring renders and is disposed at the end. The returned
        /// drawing belongs to the cache. Dictionary.Add throws if the same item appears twice.
        /// </summary>
        private CacheItem MakeCacheItem(LabelTemplate labelTemplate)
        {
            var tmpDrawing = new Drawing();
            tmpDrawing.PartialRendering = true;
            var drawing = new Drawing();
            drawing.PartialRendering = true;
            var returnValue = new CacheItem();
            returnValue.DrawingObj = drawing;
            foreach (var labelItem in labelTemplate.Items)
            {
                var drawingObj = DrawingForLabelItem(labelItem);
                if (drawingObj != null)
                {
                    drawingObj.PartialRendering = true;
                    if (drawingObj is Drawing.TextBox)
                    {
                        var drawingObjTextBox = (Drawing.TextBox) drawingObj;
                        // Text box items are read as DynamicLabelItem to take their initial value,
                        // which sizes the box in the height check that follows.
                        drawingObjTextBox.Data = (labelItem as DynamicLabelItem).Value;
                        Fix1026Error(drawingObjTextBox, tmpDrawing);
                        // Alignment is applied after the height check, so a box made taller there
                        // is placed by its new height.
                        drawingObjTextBox.Point = FixPointByAlignmentForTextBox(drawingObjTextBox.Point, drawingObjTextBox,
                            returnValue.DrawingObj, drawingObjTextBox.Alignment, labelItem.Direction);
                    }
                    else if (drawingObj is Drawing.Rectangle)
                    {
                        // The point computed below is the shape's bottom-left corner.
                        drawingObj.Alignment = Drawing.Alignment.BottomLeft;
                        // Example at direction 0, with drawing height 800, Y 100 and rectangle
                        // height 50: point Y becomes 650. At 90 and 270 the height shifts X
                        // instead.
                        switch (labelItem.Direction)
                        {
                            case 0:
                                drawingObj.Point = new Point(drawingObj.Point.X,
                                    drawing.Height - drawingObj.Point.Y - ((Drawing.Rectangle) drawingObj).Height);
                                break;
                            case 90:
                                drawingObj.Point = new Point(drawingObj.Point.X - ((Drawing.Rectangle) drawingObj).Height,
                                    drawing.Height - drawingObj.Point.Y);
                                break;
                            case 180:
                                drawingObj.Point = new Point(drawingObj.Point.X,
                                    drawing.Height - drawingObj.Point.Y + ((Drawing.Rectangle) drawingObj).Height);
                                break;
                            case 270:
                                drawingObj.Point = new Point(drawingObj.Point.X + ((Drawing.Rectangle) drawingObj).Height,
                                    drawing.Height - drawingObj.Point.Y);
                                break;
                        }
                    }
                    else if (drawingObj is Drawing.Ellipse)
                    {
                        // Same placement as rectangles, using the ellipse's height.
                        drawingObj.Alignment = Drawing.Alignment.BottomLeft;
                        switch (labelItem.Direction)
                        {
                            case 0:
                                drawingObj.Point = new Point(drawingObj.Point.X,
                                    drawing.Height - drawingObj.Point.Y - ((Drawing.Ellipse) drawingObj).Height);
                                break;
                            case 90:
                                drawingObj.Point = new Point(drawingObj.Point.X - ((Drawing.Ellipse) drawingObj).Height,
                                    drawing.Height - drawingObj.Point.Y);
                                break;
                            case 180:
                                drawingObj.Point = new Point(drawingObj.Point.X,
                                    drawing.Height - drawingObj.Point.Y + ((Drawing.Ellipse) drawingObj).Height);
                                break;
                            case 270:
                                drawingObj.Point = new Point(drawingObj.Point.X + ((Drawing.Ellipse) drawingObj).Height,
                                    drawing.Height - drawingObj.Point.Y);
                                break;
                        }
                    }
                    else if (drawingObj is Drawing.Image)
                    {
                        // Images are anchored at their top-left corner at direction 0, so only the
                        // Y flip applies, and the zero sizes take no part in it.
                        drawingObj.Alignment = Drawing.Alignment.TopLeft;
                        drawingObj.Point = FixPointForImage(drawingObj.Point, 0, drawingObj.Alignment, new Size(0, 0),
                            new Size(0, 0), drawing);
                    }
                    else if (DemoMode && drawingObj is Drawing.Barcode)
                    {
                        // In demo mode a linear barcode is replaced by fixed text at its flipped
                        // point. continue skips adding it to Items, so its values are ignored at
                        // print time. QR and DataMatrix items are images and print normally.
                        var demoText = new Drawing.Text(drawingObj.Point.X, drawing.Height - drawingObj.Point.Y, @"Univers", @"Демо");
                        demoText.Alignment = Drawing.Alignment.TopLeft;
                        demoText.PartialRendering = true;
                        drawing.AddObject(demoText);
                        continue;
                    }
                    else if (drawingObj is Drawing.Barcode)
                    {
                        // Barcodes outside demo mode get their type-specific setup and the common
                        // flip in CacheBarcodeItem.
                        CacheBarcodeItem(labelItem as BarcodeLabelItem, drawingObj as Drawing.Barcode, tmpDrawing, drawing);
                    }
                    else if (drawingObj is Drawing.Text)
                    {
                        // Text keeps its own alignment about its point; only Y is flipped.
                        drawingObj.Point = new Point(drawingObj.Point.X, drawing.Height - drawingObj.Point.Y);
                    }
                    else if (drawingObj is Drawing.Line)
                    {
                        var drawingLine = (Drawing.Line)drawingObj;
                        // Both ends are flipped first. NewPoints then draws the line again from
                        // the old end point, keeping the X distance as its length and turning it
                        // by the direction.
                        drawingObj.Point = new Point(drawingObj.Point.X, drawing.Height - drawingObj.Point.Y);
                        drawingLine.EndPoint = new Point(drawingLine.EndPoint.X, drawing.Height - drawingLine.EndPoint.Y);
                        var newPoints = NewPoints(drawingLine.EndPoint, drawingObj.Point, drawingObj.Direction);
                        drawingObj.Point = newPoints.StartPoint;
                        drawingLine.EndPoint = newPoints.EndPoint;
                    }
                    // Item2 starts null. PrintInternal fills it when a text box is first rendered.
                    returnValue.Items.Add(labelItem, new Tuple<Drawing.Base, Drawing.Image>(drawingObj, null));
                    drawing.AddObject(drawingObj);
                }
            }
            tmpDrawing.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Builds a line starting at startB whose length is endA.X - startB.X, turned by rotation
        /// degrees, with the sine term subtracted from Y. Example: startB (110, 700), endA (10,
        /// 700), rotation 90 gives length -100 and end (110, 800). At rotation 0 the end is (10,
        /// 700), the same segment reversed. Only X offsets count, so a line that is vertical in the
        /// template gets length 0.
        /// </summary>
        private static Points NewPoints(Point startB, Point endA, int rotation)
        {
            var mod = endA.X - startB.X;
            return new Points(startB, new Point
            {
                X = startB.X + (int) Math.Round(mod*Math.Cos(rotation/180.0*Math.PI)),
                Y = startB.Y - (int) Math.Round(mod*Math.Sin(rotation/180.0*Math.PI))
            });
        }

        /// <summary>
        /// Feeds one form and returns the printer state without throwing.
        /// </summary>
        public State FormFeed()
        {
            return m_printControl.FormFeed();
        }
    }
}
