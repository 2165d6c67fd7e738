using System.ComponentModel;
using System.Reflection;

namespace SimplePacking.Label.Sticker.Views
{
    /// <summary>
    /// Keeps a property of a view and a property of its source equal in both directions. While
    /// Block is set, changes of the view are not passed on; RefreshSource passes the view's value
    /// on afterwards.
    /// </summary>
    public class TwoWayPropertyBinding
    {
        private readonly INotifyPropertyChanged m_target;
        private readonly PropertyInfo m_targetProperty;
        private readonly INotifyPropertyChanged m_source;
        private readonly PropertyInfo m_sourceProperty;

        public TwoWayPropertyBinding(INotifyPropertyChanged target, string targetProperty, INotifyPropertyChanged source, string sourceProperty)
        {
            m_target = target;
            m_targetProperty = target.GetType().GetProperty(targetProperty);
            m_source = source;
            m_sourceProperty = source.GetType().GetProperty(sourceProperty);
            m_target.PropertyChanged += (sender, e) =>
            {
                if (!Block && e.PropertyName == m_targetProperty.Name)
                    RefreshSource();
            };
            m_source.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == m_sourceProperty.Name && !Equals(m_targetProperty.GetValue(m_target), m_sourceProperty.GetValue(m_source)))
                    m_targetProperty.SetValue(m_target, m_sourceProperty.GetValue(m_source));
            };
        }

        public bool Block { get; set; }

        public void RefreshSource()
        {
            var value = m_targetProperty.GetValue(m_target);
            if (!Equals(value, m_sourceProperty.GetValue(m_source)))
                m_sourceProperty.SetValue(m_source, value);
        }
    }
}
