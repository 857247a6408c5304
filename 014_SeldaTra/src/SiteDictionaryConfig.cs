/*
 * Holds a SitesDictionarys collection and forwards Encrypt and Decrypt calls to it. SiteDictionary
 * pairs a site name with a FileFolderCache, which holds a folder id and a JSON string.
 * SiteDictionary's own Encrypt and Decrypt transform only SiteName and leave the cache and both
 * JSON values untouched.
 */
namespace SeldaTra
{
    public class SiteDictionaryConfig
    {
        public SiteDictionaryConfig()
        {
            this.SiteDictionary = new SitesDictionarys();
        }

        #region Properties
        public SitesDictionarys SiteDictionary
        {
            get;
            set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Delegates entirely to the collection, so setting SiteDictionary to null makes this
        /// throw.
        /// </summary>
        public void Encrypt()
        {
            this.SiteDictionary.Encrypt();
        }
       
        public void Decrypt()
        {
            this.SiteDictionary.Decrypt();
        }
        #endregion
    }

    public class SiteDictionary
    {
        public SiteDictionary()
        {
            this.SiteName = string.Empty;
            this.FileFolderCache = new FileFolderCache();
        }
        public SiteDictionary(string pstrSiteName, FileFolderCache pobjFileFolderCache)
        {
            this.SiteName = pstrSiteName;
            this.FileFolderCache = pobjFileFolderCache;
        }
        public string SiteName
        {
            get;
            set;
        }

        public FileFolderCache FileFolderCache
        {
            get;
            set;
        }

        /// <summary>
        /// Neither constructor sets this, so it starts null, unlike FileFolderCache.JSON, which
        /// starts empty.
        /// </summary>
        public string JSON
        {
            get;
            set;
        }

        /// <summary>
        /// Overwrites SiteName in place with the result of Crypto.TripleDESEncrypt, using the key
        /// and IV from Helper. Nothing records whether SiteName is currently transformed, so
        /// callers must keep Encrypt and Decrypt calls paired themselves.
        /// </summary>
        public void Encrypt()
        {
            this.SiteName = Crypto.TripleDESEncrypt(this.SiteName, Helper.GetCryptoKey(), Helper.GetCryptoIV());
        }

        public void Decrypt()
        {
            this.SiteName = Crypto.TripleDESDecrypt(this.SiteName, Helper.GetCryptoKey(), Helper.GetCryptoIV());
        }
    }

    public class FileFolderCache
    {
        public FileFolderCache()
        {
            FolderId = string.Empty;
            this.JSON = string.Empty;
        }

        /// <summary>
        /// The first argument is stored as FolderId, whatever its parameter name suggests.
        /// </summary>
        public FileFolderCache(string pstrSiteName, string pstrJSON)
        {
            this.FolderId = pstrSiteName;
            this.JSON = pstrJSON;
        }

        public string FolderId
        {
            get;
            set;
        }

        public string JSON
        {
            get;
            set;
        }
    }
}
