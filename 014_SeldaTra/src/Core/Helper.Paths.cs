/*
 * Every path here starts from GetFenroDorDataPath, which works out the root and creates the data
 * folder on each call, so callers never need to create it first. Folders reached through
 * GetDataSubFolder or GetDirectoryPath are also created before their path is returned. Config file
 * getters go through GetConfigFile, which only builds the path and, when asked, deletes the file;
 * it never creates one. Names that callers pass in, such as a site, a folder ID or a document
 * type, go through MakeFileNameSafe first, so a separator inside them cannot add extra folder
 * levels.
 */
using System;
using System.IO;

namespace SeldaTra
{
    /// <summary>
    /// The program's folders and config files. Everything lives in the data folder
    /// "FenroDor for Windows" under Constants.FENRODOR_APPDATA_PATH, or under the user's roaming
    /// AppData while the program has not set that (as the client itself chooses). Each
    /// Get...File(bool) gives the file's path; with true it first deletes the file, which is how
    /// callers reset a config (logout, or a file that could not be read).
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Changing this name moves the logs, every config file and every site folder, so files
        /// written under the old name would no longer be found.
        /// </summary>
        public const string DATA_FOLDER_NAME = "FenroDor for Windows";

        /// <summary>
        /// Constants.FENRODOR_APPDATA_PATH, or the user's roaming AppData while it is empty.
        /// </summary>
        public static string GetAppDataRoot()
        {
            // Null and empty are treated alike, so an unset constant falls back to the roaming
            // AppData folder.
            return string.IsNullOrEmpty(Constants.FENRODOR_APPDATA_PATH)
                ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                : Constants.FENRODOR_APPDATA_PATH;
        }

        /// <summary>
        /// The data folder (created when missing).
        /// </summary>
        public static string GetFenroDorDataPath()
        {
            string path = Path.Combine(GetAppDataRoot(), DATA_FOLDER_NAME);
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless; if the folder cannot be created, the exception reaches the caller.
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// This and GetMangoSpringApplicationDataPath both return the same data folder, so anything
        /// stored through them sits beside the config files.
        /// </summary>
        public static string GetBelveTecApplicationDataPath()
        {
            return GetFenroDorDataPath();
        }

        public static string GetMangoSpringApplicationDataPath()
        {
            return GetFenroDorDataPath();
        }

        public static string GetTempPath()
        {
            return GetDataSubFolder("Temp");
        }

        public static string GetUpgradePath()
        {
            return GetDataSubFolder("Upgrade");
        }

        /// <summary>
        /// Local folder of a site's documents in the Office add-ins: data folder\Sites\site\folder.
        /// </summary>
        public static string GetDirectoryPath(string pstrSiteName, string pstrFolderID)
        {
            // For example, site "Sales/EU" with folder "12" becomes Sites\Sales_EU\12, and
            // CreateDirectory also creates the missing Sites and site levels.
            string path = Path.Combine(GetDataSubFolder("Sites"), MakeFileNameSafe(pstrSiteName), MakeFileNameSafe(pstrFolderID));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Each getter only maps a fixed file name; the file may not exist yet, and true removes it
        /// before the same path is returned.
        /// </summary>
        public static string GetDocumentPublishingConfigFile(bool pblnDelete = false) { return GetConfigFile("DocumentsConfig.xml", pblnDelete); }
        public static string GetAccountPublishingConfigFile(bool pblnDelete = false) { return GetConfigFile("AccountConfig.xml", pblnDelete); }
        public static string GetSitesConfigFile(bool pblnDelete = false) { return GetConfigFile("SitesConfig.xml", pblnDelete); }
        public static string GetSettingsConfigFile(bool pblnDelete = false) { return GetConfigFile("SettingsConfig.xml", pblnDelete); }
        public static string GetDraftsConfigFile(bool pblnDelete = false) { return GetConfigFile("DraftsConfig.xml", pblnDelete); }
        public static string GetLookUpDictConfigFile(bool pblnDelete = false) { return GetConfigFile("LookUpDictConfig.xml", pblnDelete); }
        public static string GetOutlookDocumentConfigFile(bool pblnDelete = false) { return GetConfigFile("OutlookDocumentConfig.xml", pblnDelete); }
        public static string GetOutlookTreeViewCacheFile(bool pblnDelete = false) { return GetConfigFile("OutlookTreeViewCache.xml", pblnDelete); }
        public static string GetChatHistoryConfigFile(bool pblnDelete = false) { return GetConfigFile("ChatHistory.xml", pblnDelete); }
        public static string GetConversationChatUniqueConfigFile(bool pblnDelete = false) { return GetConfigFile("ConversationChatUnique.xml", pblnDelete); }
        public static string GetDictionaryChatShareImageConfigFile(bool pblnDelete = false) { return GetConfigFile("ChatShareImageDictionary.xml", pblnDelete); }
        public static string GetSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("SitesDictionary.xml", pblnDelete); }
        public static string GetSitesDictionaryImageConfigFile(bool pblnDelete = false) { return GetConfigFile("SitesDictionaryImage.xml", pblnDelete); }
        public static string GetWordSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("WordSitesDictionary.xml", pblnDelete); }
        public static string GetExcelSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("ExcelSitesDictionary.xml", pblnDelete); }
        public static string GetPowerPointSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("PowerPointSitesDictionary.xml", pblnDelete); }
        public static string GetFenroDorCustomStatusList(bool pblnDelete = false) { return GetConfigFile("CustomStatusList.xml", pblnDelete); }
        public static string GetSpeicalEventDateFile(bool pblnDelete = false) { return GetConfigFile("SpecialEventDates.xml", pblnDelete); }
        public static string GetFenroDorSyncFolderListFile(bool pblnDelete = false) { return GetConfigFile("FenroDorSyncFolderDictionary.xml", pblnDelete); }
        public static string GetMangoSyncSummaryPath(bool pblnDelete = false) { return GetConfigFile("SyncSummary.xml", pblnDelete); }
        public static string GetSharedNotificationQFile(bool pblnDelete = false) { return GetConfigFile("SharedNotificationQueue.xml", pblnDelete); }

        /// <summary>
        /// Recent documents of one Office application, e.g. "POWERPOINT".
        /// </summary>
        public static string GetRecentListConfigFile(string pstrDocumentType)
        {
            // Because of ToUpperInvariant, "PowerPoint" and "powerpoint" both give
            // POWERPOINT_RecentList.xml, so one Office application always uses one file regardless
            // of case or culture.
            return GetConfigFile(MakeFileNameSafe(pstrDocumentType).ToUpperInvariant() + "_RecentList.xml", false);
        }

        private static string GetConfigFile(string pstrFileName, bool pblnDelete)
        {
            string path = Path.Combine(GetFenroDorDataPath(), pstrFileName);
            // The file is deleted only on request; if it is locked, File.Delete throws and the
            // exception reaches the caller instead of returning the path.
            if (pblnDelete && File.Exists(path))
            {
                File.Delete(path);
            }
            return path;
        }

        private static string GetDataSubFolder(string pstrName)
        {
            string path = Path.Combine(GetFenroDorDataPath(), pstrName);
            // Subfolders are created here so that callers can write into Temp, Upgrade or Sites
            // right away.
            Directory.CreateDirectory(path);
            return path;
        }

        private static string MakeFileNameSafe(string pstrName)
        {
            // An empty segment would be skipped by Path.Combine and put the files in the parent
            // folder; "_" keeps a real folder level.
            if (string.IsNullOrEmpty(pstrName))
            {
                return "_";
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                pstrName = pstrName.Replace(c, '_');
            }
            // The list of invalid characters depends on the platform and may omit one of the
            // separators, so both are replaced explicitly.
            return pstrName.Replace('\\', '_').Replace('/', '_');
        }
    }
}
