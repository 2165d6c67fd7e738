/*
 * Marker attributes that name a drawing type and a property's drawing target.
 */
using System;

namespace Common.Label
{
    public class DrawingPropertyAttribute : Attribute
    {
        public string TargetProperty { get; set; }
    }

    public class DrawingTypeAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
