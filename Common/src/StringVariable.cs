/*
 * A text Variable. Null reads and validates as an empty string, assigned text longer than MaxLen
 * is cut to its first MaxLen characters, and the variable serializes into a String element.
 */
using System;
using System.Xml.Linq;
using System.ComponentModel;

namespace Common
{
  public class StringVariable : Variable
  {
    public StringVariable()
    {
    }

    private uint m_maxLen = 999;

    [DisplayName("Максимальная длина"), Description("Максимальная длина значения, которое можно ввести"), Browsable(true)]
    public uint MaxLen
    {
      get 
      { 
        return m_maxLen; 
      }

      set
      {
        if (m_maxLen == value)
          return;

        // Zero is rejected with ArgumentException. Lowering the limit does not trim a value
        // already stored; trimming happens only on the next Value assignment.
        if (value == 0)
          throw new ArgumentException("Значение должно быть больше 0!");

        uint before = m_maxLen;
        m_maxLen = value;

        OnPropertyChangedEx("MaxLen", before, value);
        OnPropertyChanged("MaxLen");
      }
    }

    #region Overrides

    public override object GetDefaultValue()
    {
      return string.Empty;
    }

    public override Type ValueType
    {
      get 
      { 
        return typeof(String); 
      }
    }

    protected override object Validate(object value)
    {
      if (value == null)
        return string.Empty;

      string v = (string)value;
      // For example, with MaxLen 3 the value "abcdef" is stored as "abc". A non-string value fails
      // the cast above with InvalidCastException.
      if (v.Length > MaxLen)
        v = v.Substring(0, (int)MaxLen);

      return v;
    }

    public override System.Xml.Linq.XElement Serialize()
    {
      var root = new XElement("String");

      XmlSerializerHelper.SerializeProperties(this, root);

      return root;
    }
    
    #endregion  
  }
}
