using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// Root of the per-user document config file; holds the Document entries.
    /// </summary>
    public class DocumentsConfig
    {
        public DocumentsConfig()
        {
            this.Documents = new List<Document>();
        }

        public List<Document> Documents { get; set; }

        public void Encrypt()
        {
            foreach (Document document in this.Documents)
            {
                document.Encrypt();
            }
        }

        public void Decrypt()
        {
            foreach (Document document in this.Documents)
            {
                document.Decrypt();
            }
        }
    }

    /// <summary>
    /// Root of the account config file; the first entry is the account in use.
    /// </summary>
    public class AccountConfig
    {
        public AccountConfig()
        {
            this.Accounts = new List<AccountDocument>();
        }

        public List<AccountDocument> Accounts { get; set; }

        public void Encrypt()
        {
            foreach (AccountDocument account in this.Accounts)
            {
                account.Encrypt();
            }
        }

        public void Decrypt()
        {
            foreach (AccountDocument account in this.Accounts)
            {
                account.Decrypt();
            }
        }
    }

    /// <summary>
    /// Root of the sites config file. Password and cookies are stored encrypted.
    /// </summary>
    public class SitesConfig
    {
        public SitesConfig()
        {
            this.Sites = new List<Site>();
        }

        public List<Site> Sites { get; set; }

        public void Encrypt()
        {
            foreach (Site site in this.Sites)
            {
                site.Password = Crypto.TripleDESEncrypt(site.Password, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                site.Cookies = Crypto.TripleDESEncrypt(site.Cookies, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            }
        }

        public void Decrypt()
        {
            foreach (Site site in this.Sites)
            {
                site.Password = Crypto.TripleDESDecrypt(site.Password, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                site.Cookies = Crypto.TripleDESDecrypt(site.Cookies, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            }
        }
    }

    /// <summary>
    /// The Office add-ins' view of the stored account, built by Serializer.ReadSitesOfficeConfig.
    /// </summary>
    public class SitesConfigOffice
    {
        public SitesConfigOffice()
        {
            this.Sites = new List<SiteOffice>();
        }

        public List<SiteOffice> Sites { get; set; }
    }

    /// <summary>
    /// A short URL and the full server URL it stands for (see URLLookUpDictionary).
    /// </summary>
    public class LookUpEntry
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Root of the URL look-up file; the full URLs are stored encrypted.
    /// </summary>
    public class LookUpDictConfig
    {
        public LookUpDictConfig()
        {
            this.Entries = new List<LookUpEntry>();
        }

        public List<LookUpEntry> Entries { get; set; }

        public void Encrypt()
        {
            foreach (LookUpEntry entry in this.Entries)
            {
                entry.Value = Crypto.TripleDESEncrypt(entry.Value, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            }
        }

        public void Decrypt()
        {
            foreach (LookUpEntry entry in this.Entries)
            {
                entry.Value = Crypto.TripleDESDecrypt(entry.Value, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            }
        }
    }

    /// <summary>
    /// Root of the local cache file (written encrypted as a whole by the Serializer): folder
    /// listings kept per site.
    /// </summary>
    public class LocalCacheConfig
    {
        public LocalCacheConfig()
        {
            this.FileFolderCaches = new List<FileFolderCache>();
        }

        public List<FileFolderCache> FileFolderCaches { get; set; }
    }

    /// <summary>
    /// Recent or draft documents of one Office application.
    /// </summary>
    public class RecentFiles
    {
        public RecentFiles()
        {
            this.Files = new List<RecentFile>();
        }

        [XmlElement("RecentFile")]
        public List<RecentFile> Files { get; set; }
    }

    /// <summary>
    /// Root of an Office application's recent documents file.
    /// </summary>
    public class RecentListConfig
    {
        public RecentListConfig()
        {
            this.RecentFiles = new RecentFiles();
        }

        public RecentFiles RecentFiles { get; set; }
    }

    /// <summary>
    /// Favourite documents.
    /// </summary>
    public class Favorites
    {
        public Favorites()
        {
            this.Files = new List<RecentFile>();
        }

        [XmlElement("Favorite")]
        public List<RecentFile> Files { get; set; }
    }

    public class OutlookDocuments
    {
        public OutlookDocuments()
        {
            this.Documents = new List<OutlookDocument>();
        }

        [XmlElement("OutlookDocument")]
        public List<OutlookDocument> Documents { get; set; }

        public void Encrypt()
        {
            foreach (OutlookDocument document in this.Documents)
            {
                document.Encrypt();
            }
        }

        public void Decrypt()
        {
            foreach (OutlookDocument document in this.Documents)
            {
                document.Decrypt();
            }
        }
    }

    public class SitesDictionarys
    {
        public SitesDictionarys()
        {
            this.Sites = new List<SiteDictionary>();
        }

        [XmlElement("SiteDictionary")]
        public List<SiteDictionary> Sites { get; set; }

        public void Encrypt()
        {
            foreach (SiteDictionary site in this.Sites)
            {
                site.Encrypt();
            }
        }

        public void Decrypt()
        {
            foreach (SiteDictionary site in this.Sites)
            {
                site.Decrypt();
            }
        }
    }
}
