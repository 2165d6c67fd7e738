/*
 * Defines a plain shape label with a selectable shape, background colour and border width.
 * Serialization stores the selected shape only by its Id, and deserialization looks it up again in
 * the list returned by Utils.ShapeDescriptions. Colour and border width are stored directly. The
 * border colour is not serialized, and both constructors set it to black. Property setters skip
 * unchanged values and raise plain and extended change notifications with the previous value.
 */
using Common.Fonts;
using Common.Utils;
using DevExpress.Diagram.Core;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Utils8;
using System.Windows;

namespace Common.Labels
{
    /// <summary>
    /// Класс фигуры
    /// </summary>
    [Serializable]
    public class ShapeLabel : BaseShapeLabel
    {
       
        /// <summary>
        /// Stores the background colour, shape Id and border width under keys that the
        /// deserialization constructor reads back by the same names.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("BackColor", Appearance.BackColor);
            // A null Id when no shape is set; restoring it finds no shape.
            info.AddValue("Id", ShapeShapeLabel?.Id);
            info.AddValue("BorderWidth", BorderWidth);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Reconstruct from serialization information.
        /// </summary>
        /// <param name="info">Serialization info from the objectt that serialized this object.</param>
        /// <param name="context">Context.</param>
        public ShapeLabel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }            
            Appearance.BackColor = (System.Drawing.Color)info.GetValue("BackColor", Appearance.BackColor.GetType());
            var shapeId = info.GetString("Id");
            // Takes the first description whose Id matches; an unknown or null Id leaves the shape
            // null.
            ShapeShapeLabel = Utils.ShapeDescriptions().FirstOrDefault(x=>x.Id == shapeId);
            Appearance.BorderSize = info.GetInt32("BorderWidth");

            // Border colour is not serialized, so it is reset to black here, as in the default
            // constructor.
            Appearance.BorderColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ShapeLabel()        {
            // New shapes start with a transparent background and a black border of size 1.
            Appearance.BackColor = System.Drawing.Color.Transparent;
            Appearance.BorderSize = 1;
            Appearance.BorderColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Фигура
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Тип фигуры")]
        [System.ComponentModel.Description("Тип фигуры")]
        public ShapeDescription ShapeShapeLabel
        {
            get
            {
                return Shape;
            }
            set
            {
                // Reference comparison; the notifications below use the name Shape rather than
                // this property's name.
                if (value == Shape)
                    return;

                var prevValue = Shape;
                Shape = value;

                OnPropertyChanged("Shape");
                OnPropertyChangedEx("Shape", prevValue, value);
            }
        }

        /// <summary>
        /// Толщина рамки
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Рамка")]
        [System.ComponentModel.Description("Толщина рамки")]
        public int BorderWidth
        {
            get
            {
                return Appearance.BorderSize;
            }
            set
            {
                // Backed directly by Appearance.BorderSize, so no separate field has to be kept in
                // step.
                if (value == Appearance.BorderSize)
                    return;

                var prevValue = Appearance.BorderSize;
                Appearance.BorderSize = value;

                OnPropertyChanged("BorderWidth");
                OnPropertyChangedEx("BorderWidth", prevValue, value);
            }
        }
    }
}
