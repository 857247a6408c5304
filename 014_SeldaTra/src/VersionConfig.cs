using System;
using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// Wraps a single MOCVersion so the version details sit under one root object.
    /// </summary>
    public class MOCVersionConfig
    {
        #region [Properties]
        public MOCVersion MOCVersion { get; set; }
        #endregion

        #region [Constructors]
        /// <summary>
        /// Initailizes the class objects
        /// </summary>
        public MOCVersionConfig()
        {
            // Creating the child here means MOCVersion is never null on a new instance.
            this.MOCVersion = new MOCVersion();
            
        }
        #endregion
    }
    /// <summary>
    /// Template for MOC Version object
    /// </summary>
    public class MOCVersion
    {
        public MOCVersion()
        {
            // Empty strings and 0 are the defaults, so code reading a fresh instance gets no null
            // strings.
            this.VersionNumber = string.Empty;
            this.Date = string.Empty;
            this.UpdatedItemNo = 0;
            this.UpdateMessage = string.Empty;
            this.MOCDownloadURL = string.Empty;
            this.MOCVersionURL = string.Empty;
        }
        /// <summary>
        /// Values are stored as given. The date stays text and is not parsed or checked.
        /// </summary>
        public MOCVersion(string pstrVersionNumber,string pstrDate,
            int pintUpdatedItemNo,string pstrUpdateMessage,string pstrMOCDownloadURL,string pstrMOCVersionURL)
        {
            this.VersionNumber = pstrVersionNumber;
            this.Date = pstrDate;
            this.UpdatedItemNo = pintUpdatedItemNo;
            this.UpdateMessage = pstrUpdateMessage;
            this.MOCDownloadURL = pstrMOCDownloadURL;
            this.MOCVersionURL = pstrMOCVersionURL;
        }

        #region [Properties]
        /// <summary>
        /// Get the verion number
        /// </summary>
        public string VersionNumber { get; set; }
        /// <summary>
        /// Get the date
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// Get the no of items upadted
        /// </summary>
        public int UpdatedItemNo { get; set; }
        /// <summary>
        /// Get the update messages
        /// </summary>
        public string UpdateMessage { get; set; }
        /// <summary>
        /// Gets the update download URL
        /// </summary>
        public string MOCDownloadURL { get; set; }
        /// <summary>
        /// Gets the version url
        /// </summary>
        public string MOCVersionURL { get; set; }
        #endregion

    }

    /// <summary>
    /// Holds the Outlook-linked document settings and sends encryption calls on to the contained
    /// collection.
    /// </summary>
    public class OutlookDocumentConfig
    {
        public OutlookDocumentConfig()
        {
            // Created up front so Encrypt and Decrypt have an object to call on a new instance.
            this.OutlookDocuments = new OutlookDocuments();
        }

        public OutlookDocuments OutlookDocuments { get; set; }

        public void Encrypt()
        {
            this.OutlookDocuments.Encrypt();
        }

        public void Decrypt()
        {
            this.OutlookDocuments.Decrypt();
        }

    }

    public class OutlookDocument
    {
        #region [Properties]
        /// <summary>
        /// Get the upload URL
        /// </summary>
        public string uploadLocation { get; set; }
        /// <summary>
        /// Gets whether the document is linked to Outlook
        /// </summary>
        public bool DocumentLinkToOutlook { get; set; }
        #endregion

        #region [Constructors]

        /// <summary>
        /// By default a document has no upload location and is not linked to Outlook.
        /// </summary>
        public OutlookDocument()
        {
            this.uploadLocation = string.Empty;
            this.DocumentLinkToOutlook = false;

        }
        #endregion

        #region [Events]

        public void Encrypt()
        {
        }

        public void Decrypt()
        {
        }

        #endregion

    }
}
