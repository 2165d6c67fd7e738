/*
 * Converts enum values to and from the text of their DescriptionAttribute, and falls back to the
 * member name when a member has no description. Only conversions to and from string are reported
 * as supported.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Common.Utils
{
	public class Label2024EnumConverter : EnumConverter
	{
		private Type m_type;

		public Label2024EnumConverter(Type type)
			: base(type)
		{
			m_type = type;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			return destType == typeof(string);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
		{
			return srcType == typeof(string);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
		                                 object value, Type destType)
		{
			// value must be a defined member: otherwise Enum.GetName returns null and
			// GetField(null) throws.
			var descriptionAttribute =
				(DescriptionAttribute)
				Attribute.GetCustomAttribute(m_type.GetField(Enum.GetName(m_type, value)), typeof (DescriptionAttribute));
			return descriptionAttribute == null ? value.ToString() : descriptionAttribute.Description;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
		                                   object value)
		{
			// A description match takes priority; otherwise the string is parsed as a member name.
			// For a member Foo described as "Bar", both "Bar" and "Foo" yield Foo, and an unknown
			// string makes Enum.Parse throw.
			FieldInfo[] fields = m_type.GetFields();
			foreach (var field in fields)
			{
				var descriptionAttribute =
					(DescriptionAttribute) Attribute.GetCustomAttribute(field, typeof (DescriptionAttribute));
				if (descriptionAttribute != null && (string)value == descriptionAttribute.Description)
					return Enum.Parse(m_type, field.Name);
			}
			return Enum.Parse(m_type, (string)value);
		}
	}
}
