using System;
using SimplePackingPrinter;

namespace SimplePacking
{
    /// <summary>
    /// Stored passwords are encrypted with the printer program's Crypto (the same source file).
    /// </summary>
    public static class ExtensionMethods
    {
        public static string Encrypt(this string value)
        {
            return Crypto.Encrypt(value);
        }

        public static string Decrypt(this string value)
        {
            return Crypto.Decrypt(value);
        }
    }
}

namespace ExtensionMethods
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the log.
        /// </summary>
        public static void Print(this Exception exception)
        {
            BSLogs.Logger.Error(exception);
        }
    }
}
