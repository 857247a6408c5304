namespace DorteVan
{
    /// <summary>
    /// Everything one queued request carries: what SoldaFenWrapper.GetResponseUsingQueue copies
    /// from the wrapper when the request is queued, and what NotifyReponse fills in from the reply
    /// before the response event hands the SoldaFen to the screen.
    /// </summary>
    public class RequestData
    {
        public string strRequestMethod { get; set; }
        public string strRequestText { get; set; }
        public string strContentType { get; set; }
        public bool isRetry { get; set; }
        public string strServerError { get; set; }
        public TransactionType transactionType { get; set; }
        public string strFollowName { get; set; }
        public bool updateUI { get; set; }

        public string domainURL { get; set; }
        public string userID { get; set; }
        public string password { get; set; }

        public string strOffsetValue { get; set; }
        public string strUpdated_at { get; set; }
        public string strFeedIDForMarkRead { get; set; }
        public string strattachmentIDForPermission { get; set; }
        public string strRelativePathForPermission { get; set; }
        public bool ISSearchCall { get; set; }
        public object associateObject { get; set; }
        public object associateObject1 { get; set; }
        public string addMemberSettingValue { get; set; }

        public string strResponse { get; set; } = string.Empty;

        public bool versionFound { get; set; }
        public string strVersionNumber { get; set; }
        public string strDescription { get; set; }
        public string strVersionURL { get; set; }
        public bool forceUpdate { get; set; }
        public bool silentUpdate { get; set; }
        public string crc { get; set; }
    }
}
