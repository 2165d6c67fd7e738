/*
 * Base for named, typed values that report each change twice: first through PropertyChangedEx with
 * the before and after values, then through PropertyChanged. Subclasses supply the default value,
 * the value type and optional validation. Both serialization directions go through
 * XmlSerializerHelper over the public properties.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace Common
{
  public abstract class Variable : INotifyPropertyChangedEx
	{
		private string m_name;
		private object m_value;

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events

    #region Events
    public event EventHandler<PropertyChangedEx> PropertyChangedEx;
    #endregion Events

    #region Public & Internal Properties
    [DisplayName("Имя переменной"), Description("Имя переменной"), Browsable(true)]
		public string Name { 
      get 
      { 
        return m_name; 
      }

      set 
      {
        if (m_name == value)
        {
          return;
        }

        string before = m_name;
        m_name = value;

        OnPropertyChangedEx("Name", before, value);
        OnPropertyChanged("Name");
      }
    }

		[Browsable(false)]
		public object Value
		{
			get 
      { 
        // An unset value reads as the subclass default, while the field itself stays null.
        return m_value ?? GetDefaultValue();
      }

			set
			{
				// Validation runs before the equality test, so an input that validates to the
				// current value raises no events.
				object result = this.Validate(value);

				if (Equals(m_value, result))
				{
					return;
				}

        object before = m_value;
				m_value = result;

        OnPropertyChangedEx("Value", before, result);
        OnPropertyChanged("Value");
			}
		} 

    /// <summary>
    /// Saved by name with the other properties.
    /// </summary>
    public VariableScope Scope { get; set; }
    #endregion Public & Internal Properties

    #region Public & Internal Methods
    public abstract object GetDefaultValue();
    #endregion Public & Internal Methods

    #region Protected Methods

    protected void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    protected void OnPropertyChangedEx(string name, object before, object after)
    {
      if (PropertyChangedEx != null)
      {
        PropertyChangedEx(this, new PropertyChangedEx(name, before, after));
      }
    }

    /// <summary>
    /// Writes each public property as an attribute. Value is typed object, which TryParse does not
    /// list, so Deserialize skips it. The get-only ValueType is skipped on reading as well.
    /// </summary>
    public virtual System.Xml.Linq.XElement Serialize()
    {
      System.Xml.Linq.XElement variable = new System.Xml.Linq.XElement("Variable");

      XmlSerializerHelper.SerializeProperties(this, variable);

      return variable;
    }

    public void Deserialize(System.Xml.Linq.XElement element)
    {
      XmlSerializerHelper.DeserializeProperties(this, element);
    }

    /// <summary>
    /// The base accepts any value unchanged.
    /// </summary>
    protected virtual object Validate(object value)
    {
      return value;
    }
#endregion Protected Methods

#region Protected Properties
    [Browsable(false)]
    public abstract Type ValueType
    {
      get;
    }
#endregion Protected Properties

  }
}
