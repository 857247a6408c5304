/*
 * Plain data holder for one document: its ID, names, local path, links, version, folder, site,
 * modification details and several flags. It carries no logic. DownloadMergeDocument reads its
 * site, local path, version, short link, file name and folder ID to drive a download.
 */
using SeldaTra;

namespace OfficeConnectUI
{
    public class DocumentProperties
    {
        /// <summary>
        /// Leaves every property at its default: null strings and objects, false flags, and the
        /// enum's default value.
        /// </summary>
        public DocumentProperties()
        {
        }

        /// <summary>
        /// Copies each argument into the property of matching meaning. Four properties are not
        /// taken from arguments: repositoryID is fixed to SharePoint, ParentURL is set to an empty
        /// string, CheckedOutUser gets a new User, and isChecked is set to false.
        /// </summary>
        public DocumentProperties(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL, string mlink, string feedmlink, string pstrVersionNo,
            string pstrLastFolderID, SiteOffice pobjSite, string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn,
            string pstrDescription, string pstrUpdatedAt, bool Isonline, string FileDestiPath, bool isNewVersionAvail, bool isSaveToDrafts, string PublicLink, bool pisOpenAfterMerge)
        {
            ID = pstrID;
            FileName = pstrFileName;
            LocalFileURL = pstrLocalFileURL;
            ShortURL = pstrShortURL;
            MLink = mlink;
            FeedMLink = feedmlink;
            VersionNo = pstrVersionNo;
            LastFolderID = pstrLastFolderID;
            objSite = pobjSite;
            LastFolderPath = pstrLastFolderPath;
            LastModifiedBy = pstrLastModifiedBy;
            LastModifiedOn = pstrLastModifiedOn;
            Description = pstrDescription;
            UpdatedAt = pstrUpdatedAt;
            repositoryID = RepositoryType.SharePoint;
            ParentURL = string.Empty;
            CheckedOutUser = new User();
            isChecked = false;
            this.Isonline = Isonline;
            this.FileDestiPath = FileDestiPath;
            IsNewVersionAvailable = isNewVersionAvail;
            IsSaveToDrafts = isSaveToDrafts;
            this.PublicLink = PublicLink;
            this.isOpenAfterMerge = pisOpenAfterMerge;
        }

        public bool isOpenAfterMerge { get; set; }
        public RepositoryType repositoryID { get; set; }
        public string PublicLink { get; set; }
        public string FileDestiPath { get; set; }
        public string ID { get; set; }
        public bool Isonline { get; set; }
        public string LastFolderPath { get; set; }
        public string LocalFileURL { get; set; }
        /// <summary>
        /// Kept as text. DownloadMergeDocument parses it with Convert.ToInt32 in preview mode, so
        /// non-numeric text makes that download fail.
        /// </summary>
        public string VersionNo { get; set; }
        public string MLink { get; set; }
        public string FeedMLink { get; set; }
        public string ShortURL { get; set; }
        public string FileName { get; set; }
        public string LastFolderID { get; set; }
        public bool isChecked { get; set; }
        public User CheckedOutUser { get; set; }
        public SiteOffice objSite { get; set; }
        public string LastModifiedBy { get; set; }
        public string LastModifiedOn { get; set; }
        public string UpdatedAt { get; set; }
        public string Description { get; set; }
        public string ParentURL { get; set; }
        public bool IsNewVersionAvailable { get; set; }
        public bool IsSaveToDrafts { get; set; }
    }
}
