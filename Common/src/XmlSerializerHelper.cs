/*
 * Maps an object's public instance properties to attributes on an XElement and back, by
 * reflection. Properties marked with XmlIgnoreAttribute and array-typed properties are left out.
 * Enum properties are handled in a separate pass that writes and reads the member name. Writing
 * skips nulls and formats decimals with a point separator. Reading parses each attribute with
 * TryParse by property type and quietly skips anything missing, unparsable or rejected by its
 * setter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Data;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace Common
{
  public static class XmlSerializerHelper
  {
    private static List<System.Reflection.PropertyInfo> GetSerializableProperties(Type type)
    {
      Type xmlIgnoreAttrType = typeof(XmlIgnoreAttribute);

      // The attribute test compares exact types, so only XmlIgnoreAttribute itself excludes a
      // property. Enum properties are dropped here and picked up by GetSerializableEnums.
      return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                          .Where(p => !p.GetCustomAttributes(true).Select(o => o.GetType()).Contains(xmlIgnoreAttrType)) // Exclude [XmlIgnoreAttribute] properties
                                          .Where(p => !p.PropertyType.IsArray)                  // Exclude Arrays
                                          .Where(p => !p.PropertyType.IsEnum)
                                          .ToList();
    }

    private static List<PropertyInfo> GetSerializableEnums(Type type)
    {
      var xmlIgnoreAttrType = typeof(XmlIgnoreAttribute);

      return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                          .Where(p => !p.GetCustomAttributes(true).Select(o => o.GetType()).Contains(xmlIgnoreAttrType)) // Exclude [XmlIgnoreAttribute] properties
                                          .Where(p => !p.PropertyType.IsArray)                  // Exclude Arrays
                                          .Where(p => p.PropertyType.IsEnum)
                                          .ToList();
    }

    public static string SerializeObject(object obj)
    {
      if (obj == null)
      {
        return string.Empty;
      }

      // A boxed nullable decimal is a plain boxed decimal, so both checks match the same values.
      // The point separator keeps the text independent of the current culture, so 12.5 becomes
      // "12.5".
      if (obj is decimal || obj is decimal?)
      {
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";
        return ((decimal)obj).ToString(nfi);
      }

      // Every other type uses its own ToString, which may depend on the current culture.
      return obj.ToString();
    }

    /// <summary>
    /// ok reports success. On failure the type's default comes back, and unlisted types return null
    /// with ok false. Decimal parsing allows a leading sign, digits and a point, so "-1.5" parses.
    /// int and DateTime parsing follow the current culture. An unknown type name yields null with ok
    /// true.
    /// </summary>
    public static object TryParse(Type type, string value, out bool ok)
    {
      ok = false;
      // Nullable forms share the parser of their underlying type. An empty attribute therefore
      // fails with ok false instead of yielding null.
      if (type == typeof(int) || type == typeof(int?))
      {
        int intValue;
        ok = Int32.TryParse(value, out intValue);
        return intValue;
      }
      else if (type == typeof(uint) || type == typeof(uint?))
      {
        uint intValue;
        ok = UInt32.TryParse(value, out intValue);
        return intValue;
      }
      else if (type == typeof(Int64) || type == typeof(Int64?))
      {
        Int64 intValue;
        ok = Int64.TryParse(value, out intValue);
        return intValue;
      }
      else if (type == typeof(string))
      {
        ok = true;
        return value;
      }
      else if (type == typeof(bool) || type == typeof(bool?))
      {
        bool boolValue;
        ok = bool.TryParse(value, out boolValue);
        return boolValue;
      }
      else if (type == typeof(decimal) || type == typeof(decimal?))
      {
        // Leading or trailing spaces, group separators and exponents are not allowed, so " 1.5"
        // and "1,000" both fail.
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";

        decimal decimalValue;
        ok = decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, nfi, out decimalValue);
        return decimalValue;
      }
      else if (type == typeof(DateTime) || type == typeof(DateTime?))
      {
        DateTime dt;
        ok = DateTime.TryParse(value, out dt);
        return dt;
      }
      else if (type == typeof(Type))
      {
        Type t = Type.GetType(value);
        ok = true;
        return t;
      }

      return null;
    }

    private static object TryParse(PropertyInfo pInfo, XAttribute xAttr, out bool ok)
    {
      Type pType = pInfo.PropertyType;

      return TryParse(pType, xAttr.Value, out ok);
    }

    public static void SerializeProperties(Object obj, XElement element, params string[] excludeProperties)
    {
      Type type = obj.GetType();
      var srProps = GetSerializableProperties(type);
      // One culture-free format with a point separator is shared by all decimal properties of the
      // object.
      NumberFormatInfo nfi = new NumberFormatInfo();
      nfi.NumberDecimalSeparator = ".";

      // The exclusion list filters only this pass. Enum properties are written whatever
      // excludeProperties holds.
      srProps.Where(prop => !excludeProperties.Contains(prop.Name))
        .ToList()
        .ForEach(prop =>
                    {
                      object value = prop.GetValue(obj, null);

                      // A null property produces no attribute, so deserializing leaves that
                      // property at whatever value the object already has.
                      if (value == null)
                      {
                        return;
                      }

                      string name = prop.Name;

                      if (value is decimal)
                      {
                        value = ((decimal)value).ToString(nfi);
                      }

                      // Non-decimal values are handed to XAttribute, which converts them to text
                      // itself. Adding a name the element already carries throws.
                      element.Add(new XAttribute(name, value));
                    }
      );

      List<PropertyInfo> srEnums = GetSerializableEnums(type);

      srEnums.ForEach(en =>
                    {
                      object value = en.GetValue(obj, null);
                      if (value == null)
                      {
                        return;
                      }

                      // GetName returns null for a value that is not exactly one named member,
                      // such as a combination of flags or an undefined number. In that case no
                      // attribute is written.
                      object enumValue = Enum.GetName(en.PropertyType, value);
                      if (enumValue == null)
                      {
                        return;
                      }

                      element.Add(new XAttribute(en.Name, enumValue));
                    }
    );
    }

    public static void DeserializeProperties(Object obj, XElement element)
    {
      Type type = obj.GetType();
      // Get-only properties are dropped, so computed values written by SerializeProperties are
      // never read back.
      List<PropertyInfo> srProps = GetSerializableProperties(type)
                                        .Where(prop => prop.CanWrite)
                                        .ToList();

      srProps.ForEach(prop =>
      {
        XAttribute xAttr = element.Attribute(prop.Name);

        if (xAttr == null)
          return;

        bool ok;
        object value = TryParse(prop, xAttr, out ok);

        // Unparsable text or an unlisted property type leaves the property untouched instead of
        // failing the whole element.
        if (!ok)
          return;

        // Setter exceptions are swallowed. A value the setter rejects, such as MaxLen 0, keeps the
        // property's current value, and the remaining properties still load.
        try
        {
          prop.SetValue(obj, value, null);
        }
        catch (Exception)
        {
          // do nothing
        }
      }
      );

      List<PropertyInfo> srEnums = GetSerializableEnums(type)
                                        .Where(en => en.CanWrite)
                                        .ToList();

      srEnums.ForEach(en =>
      {
        XAttribute xAttr = element.Attribute(en.Name);

        if (xAttr == null)
          return;

        // Enum.Parse here is case-sensitive. It also accepts numeric text, including numbers that
        // match no defined member.
        try
        {
          // An unknown or empty enum name throws here and leaves the property as is.
          var value = Enum.Parse(en.PropertyType, xAttr.Value);
          en.SetValue(obj, value, null);
        }
        catch {}
      }
    );
    }
  }

}
