/*
 * Event arguments for PropertyChangedEx, holding the property name and its values before and after
 * the change, all fixed at construction.
 */
using System;

namespace Common
{
  public class PropertyChangedEx : EventArgs
  {
    public readonly object BeforeValue;
    public readonly object AfterValue;
    public readonly string PropertyName;

    public PropertyChangedEx(string propertyName, object before, object after)
    {
      PropertyName = propertyName;
      BeforeValue = before;
      AfterValue = after;
    }
  }
}
