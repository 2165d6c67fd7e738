/*
 * Message builds one line per call and writes it to every registered sink in turn. The line holds
 * the local time to the millisecond, the managed thread id, the level name padded to seven
 * characters, two spaces per open scope of the calling thread, and then the text. The Error
 * overloads turn an exception into text through FormatException, and every level goes through
 * Message. Scope depth is kept per thread, so nesting on one thread does not indent another
 * thread's lines.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BSLogs
{
    /// <summary>
    /// Журнал программы: статические методы пишут строку в каждый зарегистрированный приёмник
    /// (ConsoleLogger, FileLogger). InScope отмечает вход и выход из области и сдвигает её записи.
    /// </summary>
    public abstract class Logger
    {
        public enum MessageType
        {
            TRACE_MESSAGE,
            INFO_MESSAGE,
            WARNING_MESSAGE,
            ERROR_MESSAGE
        }

        private static readonly List<Logger> s_loggers = new List<Logger>();
        /// <summary>
        /// Each thread starts at depth 0, and only Scope changes the depth.
        /// </summary>
        private static readonly ThreadLocal<int> s_depth = new ThreadLocal<int>();

        protected abstract void Write(string line);

        public static void RegisterLogger(Logger logger)
        {
            lock (s_loggers)
                s_loggers.Add(logger);
        }

        public static void Message(MessageType type, string message)
        {
            // For example, WARNING_MESSAGE becomes "WARNING", which is seven characters, so
            // "INFO", "TRACE" and "ERROR" are padded to the same column.
            string level = type.ToString().Replace("_MESSAGE", "");
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2,-7} {3}{4}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, new string(' ', 2 * s_depth.Value), message);
            // The lock is held while every sink writes. Lines from different threads therefore
            // reach each sink whole and in the same order, and a slow sink delays every logging
            // thread.
            lock (s_loggers)
                foreach (Logger logger in s_loggers)
                    logger.Write(line);
        }

        public static void Trace(string message) { Message(MessageType.TRACE_MESSAGE, message); }

        public static void Info(string message) { Message(MessageType.INFO_MESSAGE, message); }

        public static void Warning(string message) { Message(MessageType.WARNING_MESSAGE, message); }

        public static void Error(string message) { Message(MessageType.ERROR_MESSAGE, message); }

        public static void Error(Exception ex) { Error(FormatException(ex)); }

        public static void Error(Exception ex, string message) { Error(message + Environment.NewLine + FormatException(ex)); }

        public static void Error(string message, Exception ex) { Error(ex, message); }

        public static void Error(Exception ex, string format, params object[] args) { Error(ex, string.Format(format, args)); }

        public static string FormatException(Exception ex)
        {
            // A null exception gives empty text, so Error((Exception)null) logs a line with no
            // message.
            return ex == null ? "" : ex.ToString();
        }

        public static IDisposable InScope(string name)
        {
            return new Scope(name);
        }

        private sealed class Scope : IDisposable
        {
            private readonly string m_name;
            private bool m_disposed;

            public Scope(string name)
            {
                m_name = name;
                // The "> name" line is traced before the depth rises, and Dispose lowers the depth
                // before tracing "< name". The two lines then sit at the outer indent, and the
                // lines between them sit two spaces further in.
                Trace("> " + name);
                s_depth.Value++;
            }

            public void Dispose()
            {
                // A second Dispose returns here, so the depth is not lowered twice.
                if (m_disposed)
                    return;
                m_disposed = true;
                s_depth.Value--;
                Trace("< " + m_name);
            }
        }
    }

    public class ConsoleLogger : Logger
    {
        protected override void Write(string line)
        {
            Console.WriteLine(line);
        }
    }

    public class FileLogger : Logger
    {
        private readonly string m_path;

        public FileLogger(string path)
        {
            m_path = path;
        }

        protected override void Write(string line)
        {
            // Only file and access errors are swallowed, and the line is then lost for this file.
            // Other exception types leave Write and Message.
            try
            {
                System.IO.File.AppendAllText(m_path, line + Environment.NewLine);
            }
            catch (System.IO.IOException)
            {
                // журнал не должен ронять программу
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
