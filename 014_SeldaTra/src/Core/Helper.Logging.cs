using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace SeldaTra
{
    /// <summary>
    /// Logging to the program's log folder (data folder\LOGS, one file a day). A line is written
    /// when its level's severity is within the level the user chose (Document.LogLevel, 2 by
    /// default: errors and important messages). Once the client starts the log timer, lines are
    /// collected and written every few seconds and on exit; before that, and whenever a caller
    /// asks for it (the bool arguments), they are written at once.
    /// </summary>
    public static partial class Helper
    {
        private const int DEFAULT_LOG_LEVEL = 2;
        private static readonly object mobjLogLock = new object();
        private static readonly List<string> mobjPendingLogLines = new List<string>();
        private static Timer mobjLogTimer;

        public static void WriteToLogFile(string pstrMessage, LoggingLevel pobjLevel = LoggingLevel.ImportantMessages, object pobjException = null, bool pblnWriteNow = false)
        {
            Log(pstrMessage, pobjLevel, pobjException, pblnWriteNow, "");
        }

        public static void WriteToLogFile(string pstrMessage, LoggingLevel pobjLevel, bool pblnWriteNow)
        {
            Log(pstrMessage, pobjLevel, null, pblnWriteNow, "");
        }

        public static void WriteToLogFile(string pstrMessage, bool pblnWriteNow)
        {
            Log(pstrMessage, LoggingLevel.ImportantMessages, null, pblnWriteNow, "");
        }

        public static void WriteToLogFile(string pstrMessage, bool pblnWriteNow, LoggingLevel pobjLevel, object pobjException = null, bool pblnWriteNow2 = false)
        {
            Log(pstrMessage, pobjLevel, pobjException, pblnWriteNow || pblnWriteNow2, "");
        }

        /// <summary>
        /// Lock traces: written to the log like other lines, marked as lock traces.
        /// </summary>
        public static void WriteToLogFileForLock(string pstrMessage, LoggingLevel pobjLevel = LoggingLevel.LOCK)
        {
            Log(pstrMessage, pobjLevel, null, false, "[LOCK] ");
        }

        /// <summary>
        /// From now on, lines are collected and written every pintSeconds seconds.
        /// </summary>
        public static void setwriteToLogFileJobTimer(int pintSeconds)
        {
            lock (mobjLogLock)
            {
                if (mobjLogTimer != null)
                {
                    mobjLogTimer.Dispose();
                }
                int period = Math.Max(1, pintSeconds) * 1000;
                mobjLogTimer = new Timer(state => FlushLog(), null, period, period);
            }
        }

        /// <summary>
        /// Writes the collected lines and stops the timer (the program is closing).
        /// </summary>
        public static void saveWriteToLogFileOnExit()
        {
            lock (mobjLogLock)
            {
                if (mobjLogTimer != null)
                {
                    mobjLogTimer.Dispose();
                    mobjLogTimer = null;
                }
            }
            FlushLog();
        }

        /// <summary>
        /// Path of today's log file.
        /// </summary>
        public static string GetLogFilePath()
        {
            return Path.Combine(GetLogFolderPath(), "FenroDor_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        internal static string GetLogFolderPath()
        {
            string folder = Path.Combine(GetFenroDorDataPath(), "LOGS");
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static bool IsLevelLogged(LoggingLevel pobjLevel)
        {
            int chosen = DocUserConfig.document != null ? DocUserConfig.document.LogLevel : DEFAULT_LOG_LEVEL;
            return (int)pobjLevel <= chosen;
        }

        private static void Log(string pstrMessage, LoggingLevel pobjLevel, object pobjException, bool pblnWriteNow, string pstrPrefix)
        {
            try
            {
                if (!IsLevelLogged(pobjLevel))
                {
                    return;
                }
                StringBuilder line = new StringBuilder();
                line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(" [").Append(SeverityName(pobjLevel)).Append("] [")
                    .Append(Thread.CurrentThread.ManagedThreadId).Append("] ").Append(pstrPrefix).Append(pstrMessage);
                if (pobjException != null)
                {
                    line.Append(" :: ").Append(pobjException);
                }
                bool writeNow;
                lock (mobjLogLock)
                {
                    mobjPendingLogLines.Add(line.ToString());
                    writeNow = pblnWriteNow || mobjLogTimer == null;
                }
                if (writeNow)
                {
                    FlushLog();
                }
            }
            catch
            {
                // Logging never stops the caller.
            }
        }

        private static string SeverityName(LoggingLevel pobjLevel)
        {
            switch ((int)pobjLevel)
            {
                case 1: return "ERROR";
                case 2: return "IMPORTANT";
                case 3: return "INFO";
                case 4: return "DEBUG";
                default: return "TRACE";
            }
        }

        private static void FlushLog()
        {
            lock (mobjLogLock)
            {
                if (mobjPendingLogLines.Count == 0)
                {
                    return;
                }
                try
                {
                    File.AppendAllText(GetLogFilePath(), string.Join(Environment.NewLine, mobjPendingLogLines.ToArray()) + Environment.NewLine);
                    mobjPendingLogLines.Clear();
                }
                catch
                {
                    // The lines stay pending and are tried again with the next write.
                }
            }
        }
    }
}
