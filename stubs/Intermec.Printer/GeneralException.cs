// Stands in for the Intermec printer SDK (a device): Intermec.Printer.GeneralException, an error with the printer's error code.
using System;

namespace Intermec.Printer
{
    public class GeneralException : Exception
    {
        /// <summary>The code the stand-in raises when a text box's text does not fit in its box.</summary>
        internal const int TextDoesNotFit = 1026;

        /// <summary>The code the stand-in raises when the label image cannot be written.</summary>
        internal const int OutputFailed = 1;

        /// <summary>The code the stand-in raises for a configuration parameter it does not have.</summary>
        internal const int UnknownParameter = 2;

        /// <summary>The code the stand-in raises for an image file it cannot read.</summary>
        internal const int ImageUnreadable = 3;

        public GeneralException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
