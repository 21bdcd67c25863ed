using System;
using System.IO;

namespace Mellaza
{
    /// <summary>
    /// Appends timestamped lines to the program's log file in the temp folder. Writing is
    /// serialized, since workers log from background threads, and a failure to log is dropped.
    /// </summary>
    public static class LogManager
    {
        public enum E_LEVEL { DEBUG, NORMAL, CRITICAL, EXCEPTION }

        private static readonly object _lock = new object();

        public static string LogFilePathName = Path.Combine(Path.GetTempPath(), "Mellaza.log");

        public static void LogMsg(E_LEVEL level, string text)
        {
            Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, text));
        }

        public static void LogException(string tag, Exception ex)
        {
            LogMsg(E_LEVEL.EXCEPTION, string.Format("{0}: {1}{2}{3}", tag, ex.Message, Environment.NewLine, ex.StackTrace));
        }

        public static void NewLine()
        {
            Write("");
        }

        private static void Write(string line)
        {
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(LogFilePathName, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
