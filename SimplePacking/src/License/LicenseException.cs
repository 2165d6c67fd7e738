using System;

namespace SimplePacking.Exceptions
{
    /// <summary>
    /// A licence server call failed; the message carries the server's answer.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
