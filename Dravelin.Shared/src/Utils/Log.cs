using System;
using System.IO;
using System.Reflection;

namespace Dravelin.Shared.Utils
{
    /// <summary>
    /// Application log: every line is appended to one file per program, named by File, in the
    /// "logs" folder of the application's data folder.
    /// </summary>
    public static class Log
    {
        private static readonly object sync = new object();
        private static string file;

        /// <summary>
        /// Full path of the current log file; a program may name another before it logs.
        /// </summary>
        public static string File
        {
            get
            {
                if (file == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly() ?? typeof(Log).Assembly;
                    file = Path.Combine(Path.Combine(InvApplication.LocalApplicationDataPath, "logs"),
                        entryAssembly.GetName().Name + ".log");
                }
                return file;
            }
            set { file = value; }
        }

        public static void Debug(string message) { Write("DEBUG", message); }

        public static void Info(string message) { Write("INFO", message); }

        public static void InfoFormat(string format, params object[] args) { Write("INFO", string.Format(format, args)); }

        public static void Warn(string message) { Write("WARN", message); }

        public static void WarnFormat(string format, params object[] args) { Write("WARN", string.Format(format, args)); }

        public static void Error(string message) { Write("ERROR", message); }

        public static void Error(Exception exception) { Write("ERROR", exception.ToString()); }

        public static void Error(string message, Exception exception) { Write("ERROR", message + Environment.NewLine + exception); }

        public static void ErrorFormat(string format, params object[] args) { Write("ERROR", string.Format(format, args)); }

        /// <summary>
        /// A log that cannot be written never breaks the caller.
        /// </summary>
        private static void Write(string level, string message)
        {
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(File));
                    System.IO.File.AppendAllText(File, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                        DateTime.Now, level, message, Environment.NewLine));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
