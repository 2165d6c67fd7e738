using System;

namespace SimplePacking.Deploy
{
    /// <summary>
    /// The licence server refused to sign a data package; the message says why.
    /// </summary>
    public class DataPackageCreateException : Exception
    {
        public DataPackageCreateException(string message) : base(message)
        {
        }
    }
}
