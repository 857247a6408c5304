// Stand-in for the analytics service the client reported to. That service is not rebuilt here:
// nothing is sent off this machine; every call is written to the local log file instead.
using System.Collections.Generic;

namespace SeldaTra
{
    /// <summary>
    /// Every method writes one line to the local log at Info level and does nothing else. The
    /// custom dimensions are process-wide; they are appended to event and screen lines but not to
    /// exception lines.
    /// </summary>
    public static class GoogleAnalyticsLogger
    {
        private static readonly Dictionary<int, string> mobjCustomDimensions = new Dictionary<int, string>();

        /// <summary>
        /// A null label or value prints as an empty field between the slashes.
        /// </summary>
        public static void LogEvent(string eventCategory, string eventAction, string eventLabel = null, int? eventValue = null, bool isNonInteraction = false)
        {
            Helper.WriteToLogFile(string.Format("Analytics event: {0} / {1} / {2} / {3}{4}", eventCategory, eventAction, eventLabel, eventValue,
                DimensionsText()), LoggingLevel.Info);
        }

        public static void LogScreen(string screenName)
        {
            Helper.WriteToLogFile("Analytics screen: " + screenName + DimensionsText(), LoggingLevel.Info);
        }

        public static void LogException(string description, bool isFatal)
        {
            Helper.WriteToLogFile("Analytics exception (fatal: " + isFatal + "): " + description, LoggingLevel.Info);
        }

        public static void SetCustomDimension(int index, string value)
        {
            lock (mobjCustomDimensions)
            {
                // Setting an index again replaces its earlier value.
                mobjCustomDimensions[index] = value;
            }
        }

        /// <summary>
        /// Builds the suffix under the same lock SetCustomDimension takes, so no write lands
        /// mid-enumeration. Dimensions 1 = x and 4 = y give " [cd1=x] [cd4=y]", and an empty
        /// dictionary gives an empty string.
        /// </summary>
        private static string DimensionsText()
        {
            lock (mobjCustomDimensions)
            {
                string text = string.Empty;
                foreach (KeyValuePair<int, string> dimension in mobjCustomDimensions)
                {
                    text += " [cd" + dimension.Key + "=" + dimension.Value + "]";
                }
                return text;
            }
        }
    }
}
