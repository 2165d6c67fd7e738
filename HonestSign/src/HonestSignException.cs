/*
 * The library's own exception type with the standard constructor set, including the protected one
 * needed to deserialize it under the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace HonestSign
{
    [Serializable]
    internal class HonestSignException : Exception
    {
        public HonestSignException()
        {
        }

        public HonestSignException(string message) : base(message)
        {
        }

        public HonestSignException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected HonestSignException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
