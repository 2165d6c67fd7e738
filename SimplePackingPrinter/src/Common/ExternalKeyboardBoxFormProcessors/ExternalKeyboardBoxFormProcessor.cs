/*
 * Turns a stream of key bytes from an external keyboard into command events. Ordinary characters
 * collect in a buffer, and a line feed publishes that buffer as a product selection and then
 * clears it. The four operator keys raise their commands at once and leave the buffer untouched.
 */
using System;
using System.Text;

namespace Common.ExternalKeyboardBoxFormProcessors
{
    public class ExternalKeyboardBoxFormProcessor : IExternalKeyboardBoxFormProcessor
    {
        /// <summary>
        /// Holds the text typed since the last line feed or overflow reset. It starts as empty,
        /// resets to empty and is never null.
        /// </summary>
        private string m_bufferedString = String.Empty;
        private const int MaxBufferingStringLength = 100;

        public event EventHandler<ExternalKeyboardBoxFormProcessorArgs> CommandEvent;

        /// <summary>
        /// Each byte is decoded on its own, so input is handled one character at a time. For
        /// example, the bytes '4', '2', '\n' raise ProductSelect with "42".
        /// </summary>
        public void Process(byte key)
        {
            char ch = Encoding.ASCII.GetChars(new[] { key })[0];
            BSLogs.Logger.Trace(String.Format("{0}: processing key '{1}'",
                "ExternalKeyboardBoxFormProcessor", ch));

            switch (ch)
            {
                case '\n':
                    BSLogs.Logger.Trace("ExternalKeyboardBoxFormProcessor: cmd ProductSelect \"" + m_bufferedString + "\"");
                    // With no subscriber the command is dropped, but the buffer is still cleared
                    // below.
                    if (CommandEvent != null)
                    {
                        CommandEvent(this, new ExternalKeyboardBoxFormProcessorArgs(ExternalKeyboardBoxFormProcessorActions.ProductSelect, m_bufferedString));
                    }
                    m_bufferedString = String.Empty;
                    break;

                // Operator keys fire at once and leave the buffer intact, so a '-' typed mid-entry
                // raises Cancel while the digits stay buffered for the next line feed.
                case '/':
                    BSLogs.Logger.Trace("ExternalKeyboardBoxFormProcessor: cmd Repeat");
                    if (CommandEvent != null)
                    {
                        CommandEvent(this, new ExternalKeyboardBoxFormProcessorArgs(ExternalKeyboardBoxFormProcessorActions.Repeat, null));
                    }
                    break;

                case '*':
                    BSLogs.Logger.Trace("ExternalKeyboardBoxFormProcessor: cmd CloseBox");
                    if (CommandEvent != null)
                    {
                        CommandEvent(this, new ExternalKeyboardBoxFormProcessorArgs(ExternalKeyboardBoxFormProcessorActions.CloseBox, null));
                    }
                    break;

                case '-':
                    BSLogs.Logger.Trace("ExternalKeyboardBoxFormProcessor: cmd Cancel");
                    if (CommandEvent != null)
                    {
                        CommandEvent(this, new ExternalKeyboardBoxFormProcessorArgs(ExternalKeyboardBoxFormProcessorActions.Cancel, null));
                    }
                    break;

                case '+':
                    BSLogs.Logger.Trace("ExternalKeyboardBoxFormProcessor: cmd Print");
                    if (CommandEvent != null)
                    {
                        CommandEvent(this, new ExternalKeyboardBoxFormProcessorArgs(ExternalKeyboardBoxFormProcessorActions.Print, null));
                    }
                    break;

                // Carriage return is skipped so a CR LF terminator produces exactly one
                // ProductSelect.
                case '\r':
                    break;

                case '.':
                case ',':
                default:
                    {
                        m_bufferedString += ch.ToString();
                        // On the 101st buffered character the whole buffer is discarded rather
                        // than trimmed, and no event is raised.
                        if (m_bufferedString.Length > MaxBufferingStringLength)
                        {
                            BSLogs.Logger.Warning("ExternalKeyboardBoxFormProcessor: MaxBufferingStringLength has been reached.");
                            m_bufferedString = String.Empty;
                        }
                    }
                    break;

            }
        }
    }
}
