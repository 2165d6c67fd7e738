/*
 * Writes log text to the console. The exception overload prints the exception's type, message and
 * stack trace, and the format overload runs String.Format first, so braces in the format must be
 * balanced.
 */
using System;
using Intermec.Printer;
using Intermec.Printer.UI;

namespace GuiLib
{
    public static class Log
    {
        private const string LogFileName = @"/home/user/apps/sp.txt";
        private const int LogFileMaxLen = 512000;

        public static void Print(Exception exp)
        {
            var text = String.Format("{0} {1}\r\n{2}", exp.GetType(), exp.Message, exp.StackTrace);
            Print(text);
        }

        public static void Print(string text)
        {
            Console.WriteLine(text);
        }

        public static void Print(string format, params object[] args)
        {
            Print(String.Format(format, args));
        }
    }
}
