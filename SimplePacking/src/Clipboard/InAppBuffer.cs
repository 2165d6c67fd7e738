using System;
using System.Collections.Generic;
using System.Linq;

namespace SimplePacking.Clipboard
{
    /// <summary>
    /// A control that can give a value to the in-app buffer and take one back.
    /// </summary>
    public interface IBufferListener
    {
        bool CanCopy { get; }
        event EventHandler CanCopyChanged;
        IEnumerable<Type> AcceptedObjectTypes { get; }
        event EventHandler AcceptedObjectTypesChanged;
        bool AcceptAnyObjectType { get; }
        object Copy();
        void Paste(object value);
    }

    /// <summary>
    /// The program's own copy buffer: Copy takes the value from the focused listener, Paste hands
    /// it to the focused listener if it accepts the value's type.
    /// </summary>
    public class InAppBuffer
    {
        private object m_value;

        public static InAppBuffer Instanse { get; } = new InAppBuffer();

        public IBufferListener Listener { get; set; }

        public void Copy()
        {
            if (Listener != null && Listener.CanCopy)
                m_value = Listener.Copy();
        }

        public void Paste()
        {
            if (Listener != null && m_value != null
                && (Listener.AcceptAnyObjectType || Listener.AcceptedObjectTypes.Any(type => type.IsInstanceOfType(m_value))))
                Listener.Paste(m_value);
        }
    }
}
