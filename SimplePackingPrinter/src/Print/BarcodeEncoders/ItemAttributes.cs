using System;

namespace SimplePackingPrinter.Print.BarcodeEncoders
{
    /// <summary>
    /// Marks the enum value an option starts with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultItemAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks an enum value not offered as a choice.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreItemAttribute : Attribute
    {
    }
}
