/*
 * Holds a handful of project settings as properties. Each setter compares, stores, then raises
 * PropertyChanged with the property's name. A setter given the current value returns at once, so
 * it neither validates nor notifies. Only Dpi checks its input, and every backing field starts
 * from a fixed default.
 */
using System;
using System.ComponentModel;
using Common.Utils;

namespace Common
{
  public class ProjectSettings : INotifyPropertyChanged
  {
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events

    #region Public & Internal Methods
    public ProjectSettings()
    {
    }
    #endregion Public & Internal Methods

    #region Private Methods
    private void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }
    #endregion Private Methods

    #region Public & Internal Properties
    /// <summary>
    /// Starts at 203, one of the only two values the setter admits.
    /// </summary>
    private int m_dpi = 203;
    public int Dpi
    {
      get 
      { 
        return m_dpi; 
      }

      set
      {
        if (m_dpi == value)
        {
          return;
        }

        // Each Range covers a single point, so only 203 or 300 pass. Any other value, for example
        // 250, throws System.Exception before the field changes, and no event is raised.
        Utils.Utils.CheckRange(value, "Dpi", new Range(203, 203), new Range(300, 300));

        m_dpi = value;
        OnPropertyChanged("Dpi");
      }
    }

    /// <summary>
    /// Width and Height take any int, including zero and negatives, with no range check.
    /// </summary>
    private int m_width = 60;
    public int Width
    {
      get
      {
        return m_width;
      }

      set
      {
        if (m_width == value)
        {
          return;
        }

        m_width = value;
        OnPropertyChanged("Width");
      }
    }
    private int m_height = 80;
    public int Height
    {
      get
      {
        return m_height;
      }

      set
      {
        if (m_height == value)
        {
          return;
        }

        m_height = value;
        OnPropertyChanged("Height");
      }
    }

    /// <summary>
    /// The three Enabled flags all default to true and follow the same order: compare, store,
    /// notify.
    /// </summary>
    private bool m_operatorEnabled = true;
    public bool OperatorEnabled
    {
      get 
      { 
        return m_operatorEnabled; 
      }

      set
      {
        if (m_operatorEnabled == value)
        {
          return;
        }

        m_operatorEnabled = value;
        OnPropertyChanged("OperatorEnabled");
      }
    }

    private bool m_boxEnabled = true;
    public bool BoxEnabled
    {
      get
      {
        return m_boxEnabled;
      }

      set
      {
        if (m_boxEnabled == value)
        {
          return;
        }

        m_boxEnabled = value;
        OnPropertyChanged("BoxEnabled");
      }
    }

    private bool m_containerEnabled = true;
    public bool ContainerEnabled
    {
      get
      {
        return m_containerEnabled;
      }

      set
      {
        if (m_containerEnabled == value)
        {
          return;
        }

        m_containerEnabled = value;
        OnPropertyChanged("ContainerEnabled");
      }
    }
    #endregion Public & Internal Properties
  }
}
