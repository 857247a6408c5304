/*
 * Keeps the recent-document list of each Office application and the shared drafts list, and reads
 * the saved Document and Outlook settings. RecentFileList and DraftsList load their config through
 * the Serializer when they are built and fall back to a new config when the read returns null.
 * Each add or remove changes the in-memory list first and then writes the whole config back.
 * OutlookDocumentConfiguration does its own XML reading and writing. Its field mobjConfig carries
 * the state from Read to SaveOutlookDocConfig, and the data is encrypted only while it is being
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// A document the Office add-ins opened or saved, as kept in the recent and drafts lists.
    /// </summary>
    public class RecentFile
    {
        /// <summary>
        /// ID is the key that IndexOf, the add methods and RemoveExistingFile match on, with
        /// ordinal, case-sensitive string equality.
        /// </summary>
        public string ID { get; set; }
        public string FileName { get; set; }
        public string LocalFileURL { get; set; }
        public string ShortURL { get; set; }
        public string MLink { get; set; }
        public string FeedMLink { get; set; }
        public string VersionNo { get; set; }
        public string LastFolderID { get; set; }
        public string SiteName { get; set; }
        public string LastFolderPath { get; set; }
        public string LastModifiedBy { get; set; }
        public string LastModifiedOn { get; set; }
        public string Description { get; set; }
        public string UpdatedAt { get; set; }
        public string SiteURL { get; set; }
        public bool Isonlinemode { get; set; }
        public string FileDestiPath { get; set; }
        public bool IsNewVersionAvailable { get; set; }
        public bool IsSaveToDrafts { get; set; }

        /// <summary>
        /// Copies each argument into the property of the same name.
        /// </summary>
        internal static RecentFile Create(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL,
            string pstrMLink, string pstrFeedMLink, string pstrVersionNo, string pstrLastFolderID, string pstrSiteName,
            string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription,
            string pstrUpdatedAt, string pstrSiteURL, bool pblnIsonline, string pstrFileDestiPath,
            bool pblnIsNewVersionAvailable, bool pblnIsSaveToDrafts)
        {
            return new RecentFile
            {
                ID = pstrID,
                FileName = pstrFileName,
                LocalFileURL = pstrLocalFileURL,
                ShortURL = pstrShortURL,
                MLink = pstrMLink,
                FeedMLink = pstrFeedMLink,
                VersionNo = pstrVersionNo,
                LastFolderID = pstrLastFolderID,
                SiteName = pstrSiteName,
                LastFolderPath = pstrLastFolderPath,
                LastModifiedBy = pstrLastModifiedBy,
                LastModifiedOn = pstrLastModifiedOn,
                Description = pstrDescription,
                UpdatedAt = pstrUpdatedAt,
                SiteURL = pstrSiteURL,
                Isonlinemode = pblnIsonline,
                FileDestiPath = pstrFileDestiPath,
                IsNewVersionAvailable = pblnIsNewVersionAvailable,
                IsSaveToDrafts = pblnIsSaveToDrafts
            };
        }

        /// <summary>
        /// Returns the index of the first entry with this ID, or -1 when none matches. For example,
        /// with IDs ["a","b"], "b" gives 1 and "c" gives -1.
        /// </summary>
        internal static int IndexOf(List<RecentFile> plstFiles, string pstrID)
        {
            return plstFiles.FindIndex(file => file.ID == pstrID);
        }
    }

    /// <summary>
    /// The recent documents of one Office application (its name, e.g. "POWERPOINT", picks the
    /// file), read and saved through the Serializer.
    /// </summary>
    public class RecentFileList
    {
        /// <summary>
        /// Kept so that AddRecentFiles saves to the same per-application file the constructor read
        /// from.
        /// </summary>
        private readonly string mstrDocumentType;

        public RecentFileList(string pstrDocumentType)
        {
            mstrDocumentType = pstrDocumentType;
            Serializer serializer = new Serializer();
            // A null result from the read means the list starts from a new config instead of
            // throwing on later access.
            mobjRecentListConfig = serializer.ReadRecentListConfig(Helper.GetRecentListConfigFile(pstrDocumentType)) ?? new RecentListConfig();
        }

        /// <summary>
        /// RecentFiles reads through this public field on every access, so assigning a new config
        /// changes both the list used and what gets saved.
        /// </summary>
        public RecentListConfig mobjRecentListConfig;

        public List<RecentFile> RecentFiles
        {
            get { return mobjRecentListConfig.RecentFiles.Files; }
        }

        /// <summary>
        /// Puts the document first in the list (replacing its older entry) and saves the list.
        /// The fourteenth argument is the document's title, which is its file name.
        /// </summary>
        public bool AddRecentFiles(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL,
            string pstrMLink, string pstrFeedMLink, string pstrVersionNo, string pstrLastFolderID, string pstrSiteName,
            string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription,
            string pstrTitle, string pstrUpdatedAt, string pstrSiteURL, bool pblnIsonline, string pstrFileDestiPath,
            bool pblnIsNewVersionAvailable, bool pblnIsSaveToDrafts)
        {
            // A matching entry is removed before the insert so the document appears once, at the
            // front. For example, [A,B,C] plus B gives [A,C] and then [B,A,C].
            int index = -1;
            if (IsIDExists(pstrID, ref index))
            {
                RecentFiles.RemoveAt(index);
            }
            RecentFiles.Insert(0, RecentFile.Create(pstrID, pstrFileName, pstrLocalFileURL, pstrShortURL, pstrMLink, pstrFeedMLink,
                pstrVersionNo, pstrLastFolderID, pstrSiteName, pstrLastFolderPath, pstrLastModifiedBy, pstrLastModifiedOn,
                pstrDescription, pstrUpdatedAt, pstrSiteURL, pblnIsonline, pstrFileDestiPath, pblnIsNewVersionAvailable, pblnIsSaveToDrafts));
            // Returns the Serializer's save result; the in-memory list has already changed even
            // when the save returns false.
            return new Serializer().SaveRecentListConfig(mobjRecentListConfig, Helper.GetRecentListConfigFile(mstrDocumentType));
        }

        /// <summary>
        /// The entry whose ID or local path is the given one, or null.
        /// </summary>
        public RecentFile GetRecentFile(string pstrIDOrLocalPath)
        {
            // Searches in list order and returns the first entry whose ID or LocalFileURL equals
            // the argument.
            return RecentFiles.Find(file => file.ID == pstrIDOrLocalPath || file.LocalFileURL == pstrIDOrLocalPath);
        }

        /// <summary>
        /// pintIndex is set in every case, to -1 when the ID is not found, so callers can pass it
        /// straight to RemoveAt after a true result.
        /// </summary>
        public bool IsIDExists(string pstrID, ref int pintIndex)
        {
            pintIndex = RecentFile.IndexOf(RecentFiles, pstrID);
            return pintIndex > -1;
        }
    }

    /// <summary>
    /// Documents saved as drafts, read and saved through the Serializer.
    /// </summary>
    public class DraftsList
    {
        public DraftsList()
        {
            Serializer serializer = new Serializer();
            // Unlike RecentFileList, the drafts use a single file that is not chosen by
            // application.
            mobjDraftsConfig = serializer.ReadDraftsConfig(Helper.GetDraftsConfigFile()) ?? new DraftsConfig();
        }

        public DraftsConfig mobjDraftsConfig;

        public List<RecentFile> DraftsFiles
        {
            get { return mobjDraftsConfig.RecentFiles.Files; }
        }

        /// <summary>
        /// Puts the document first in the drafts (replacing its older entry) and saves them.
        /// </summary>
        public bool AddDraftsFile(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL,
            string pstrMLink, string pstrFeedMLink, string pstrVersionNo, string pstrLastFolderID, string pstrSiteName,
            string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription,
            string pstrTitle, string pstrUpdatedAt, string pstrSiteURL, bool pblnIsonline, string pstrFileDestiPath,
            bool pblnIsNewVersionAvailable, bool pblnIsSaveToDrafts)
        {
            // Works the same way as AddRecentFiles: an older entry with this ID is removed and the
            // new one goes to index 0 before the save.
            int index = -1;
            if (IsIDExists(pstrID, ref index))
            {
                DraftsFiles.RemoveAt(index);
            }
            DraftsFiles.Insert(0, RecentFile.Create(pstrID, pstrFileName, pstrLocalFileURL, pstrShortURL, pstrMLink, pstrFeedMLink,
                pstrVersionNo, pstrLastFolderID, pstrSiteName, pstrLastFolderPath, pstrLastModifiedBy, pstrLastModifiedOn,
                pstrDescription, pstrUpdatedAt, pstrSiteURL, pblnIsonline, pstrFileDestiPath, pblnIsNewVersionAvailable, pblnIsSaveToDrafts));
            return new Serializer().SaveDraftsConfig(mobjDraftsConfig, Helper.GetDraftsConfigFile());
        }

        public bool IsIDExists(string pstrID, ref int pintIndex)
        {
            pintIndex = RecentFile.IndexOf(DraftsFiles, pstrID);
            return pintIndex > -1;
        }

        /// <summary>
        /// Returns false without writing anything when the ID is absent; otherwise it returns the
        /// save result.
        /// </summary>
        public bool RemoveExistingFile(string pstrID)
        {
            int index = -1;
            if (!IsIDExists(pstrID, ref index))
            {
                return false;
            }
            DraftsFiles.RemoveAt(index);
            return new Serializer().SaveDraftsConfig(mobjDraftsConfig, Helper.GetDraftsConfigFile());
        }
    }

    /// <summary>
    /// Read-only access to the saved per-user Document for programs that do not load it through
    /// DocUserConfig (the launcher, the Office add-ins).
    /// </summary>
    public class DocumentConfiguration
    {
        /// <summary>
        /// The first Document of the saved config, or null when there is none or it is unreadable.
        /// </summary>
        public Document GetDocumentDetails()
        {
            Serializer serializer = new Serializer();
            DocumentsConfig config = serializer.ReadDocumentsConfig(Helper.GetDocumentPublishingConfigFile());
            // A null config, a null list and an empty list all give null, so callers only need to
            // test the result.
            if (config != null && config.Documents != null && config.Documents.Count > 0)
            {
                // Only the first Document is used; any further ones in the file are ignored.
                return config.Documents[0];
            }
            return null;
        }
    }

    /// <summary>
    /// The Outlook document settings, kept in their own XML file.
    /// </summary>
    public class OutlookDocumentConfiguration
    {
        /// <summary>
        /// Set by the read or by the defaults method and then serialized by SaveOutlookDocConfig;
        /// it is null until one of them runs.
        /// </summary>
        private OutlookDocumentConfig mobjConfig;

        /// <summary>
        /// The saved settings; new default settings (saved at once) when the file is missing or
        /// unreadable.
        /// </summary>
        public OutlookDocument ReadOutlookDocumentConfiguration()
        {
            mobjConfig = Read(Helper.GetOutlookDocumentConfigFile());
            // A missing file, an unreadable file and an empty document list all lead to new
            // defaults that are written to disk.
            if (mobjConfig == null || mobjConfig.OutlookDocuments.Documents.Count == 0)
            {
                InitializeOutlookDocUserConfig_WithDefaultValues();
            }
            // After defaults the list holds exactly one new OutlookDocument, so index 0 exists on
            // both paths.
            return mobjConfig.OutlookDocuments.Documents[0];
        }

        public void InitializeOutlookDocUserConfig_WithDefaultValues()
        {
            // Replaces the whole config rather than adding to the old one. A failed save is only
            // logged, so the defaults are still returned.
            mobjConfig = new OutlookDocumentConfig();
            mobjConfig.OutlookDocuments.Documents.Add(new OutlookDocument());
            SaveOutlookDocConfig(Helper.GetOutlookDocumentConfigFile());
        }

        public bool SaveOutlookDocConfig(string pstrFileName)
        {
            // Lets a save run before any read by loading the given file, or starting new, instead
            // of writing a null object.
            if (mobjConfig == null)
            {
                mobjConfig = Read(pstrFileName) ?? new OutlookDocumentConfig();
            }
            try
            {
                // Encrypt is applied to the live object. The finally below runs Decrypt whether or
                // not serialization succeeds, the same step Read applies after loading.
                mobjConfig.Encrypt();
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(OutlookDocumentConfig));
                    // FileMode.Create truncates an existing file or creates a new one.
                    // FileShare.Read lets other readers open the file while it is written.
                    using (StreamWriter writer = new StreamWriter(new FileStream(pstrFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)))
                    {
                        // The empty namespace set stops the serializer from adding its default xsi
                        // and xsd declarations to the root element.
                        serializer.Serialize(writer, mobjConfig, new XmlSerializerNamespaces());
                    }
                    return true;
                }
                finally
                {
                    mobjConfig.Decrypt();
                }
            }
            catch (Exception ex)
            {
                // An exception from Encrypt, from opening the file, from serializing or from
                // Decrypt lands here and gives false instead of propagating.
                Helper.WriteToLogFile("SaveOutlookDocConfig " + ex.Message, LoggingLevel.Errors, null, true);
                return false;
            }
        }

        private static OutlookDocumentConfig Read(string pstrFileName)
        {
            try
            {
                if (!File.Exists(pstrFileName))
                {
                    return null;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(OutlookDocumentConfig));
                // FileShare.ReadWrite allows the read while another handle is writing the same
                // file.
                using (FileStream stream = new FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
                    // A null resolver stops the reader from fetching external entities or DTDs
                    // named in the file.
                    reader.XmlResolver = null;
                    OutlookDocumentConfig config = (OutlookDocumentConfig)serializer.Deserialize(reader);
                    // The config is decrypted here so that callers and mobjConfig always hold the
                    // form that SaveOutlookDocConfig encrypts again.
                    config.Decrypt();
                    return config;
                }
            }
            catch (Exception ex)
            {
                // The log names the public caller. Returning null makes
                // ReadOutlookDocumentConfiguration write defaults.
                Helper.WriteToLogFile("ReadOutlookDocumentConfiguration " + ex.Message, LoggingLevel.Errors, null, true);
                return null;
            }
        }
    }
}
