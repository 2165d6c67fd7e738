/*
 * Extends INotifyPropertyChanged with an event that carries old and new values.
 */
using System.ComponentModel;

namespace Common
{
  public interface INotifyPropertyChangedEx : INotifyPropertyChanged
  {
    event System.EventHandler<PropertyChangedEx> PropertyChangedEx;
  }
}
