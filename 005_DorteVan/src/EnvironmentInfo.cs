using System;
using System.Text;
using System.Threading;

namespace DorteVan
{
    /// <summary>
    /// The machine and program facts put at the top of a crash report and of the logs e-mail.
    /// </summary>
    public static class EnvironmentInfo
    {
        public static string EnvironmentToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Application Version: ").Append(SeldaTra.Constants.APPLICATION_VERSION).Append("\r\n");
            sb.Append("OS Version: ").Append(Environment.OSVersion.VersionString).Append("\r\n");
            sb.Append("64-bit OS: ").Append(Environment.Is64BitOperatingSystem).Append(", 64-bit process: ").Append(Environment.Is64BitProcess).Append("\r\n");
            sb.Append(".NET Version: ").Append(Environment.Version).Append("\r\n");
            sb.Append("Machine: ").Append(Environment.MachineName).Append("\r\n");
            sb.Append("Culture: ").Append(Thread.CurrentThread.CurrentCulture.Name).Append("\r\n");
            sb.Append("Time: ").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// The exception with its inner exceptions, each with type, message and stack trace.
        /// </summary>
        public static string ExceptionToString(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            int level = 0;
            for (Exception ex = exception; ex != null; ex = ex.InnerException, level++)
            {
                if (level > 0)
                {
                    sb.Append("\r\nInner exception ").Append(level).Append(":\r\n");
                }
                sb.Append(ex.GetType().FullName).Append(": ").Append(ex.Message).Append("\r\n");
                sb.Append(ex.StackTrace).Append("\r\n");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Why the logs could not be attached to the support e-mail (MainFrame.errorInAttachingLogFile;
    /// 0 is none).
    /// </summary>
    public enum LogAttachmentExceptions
    {
        FileSizeException = -1,
        OutlookException = 1
    }

    /// <summary>
    /// One random sequence a thread, seeded by the caller (the user id), so that clients spread
    /// their reconnect times.
    /// </summary>
    public static class RandomNumberProvider
    {
        [ThreadStatic]
        private static Random threadRandom;

        public static Random GetThreadRandom(int seed)
        {
            if (threadRandom == null)
            {
                threadRandom = new Random(seed);
            }
            return threadRandom;
        }
    }
}
