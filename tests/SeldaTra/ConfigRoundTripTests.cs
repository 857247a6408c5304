/*
 * Exercises the SeldaTra configuration stores on disk: the document settings of DocUserConfig, the
 * accounts of AccountConfiguration, Serializer's encrypted local cache, and the drafts and
 * recent-file lists. Each test writes through one instance and reads back through a fresh one, so
 * the file, not memory, carries the values. The static DocUserConfig.document is reloaded by
 * calling InitializeDocUserConfig again. Several tests plant damaged XML to check that an
 * unreadable file gives defaults or nothing instead of an exception. The collection attribute
 * makes xUnit run these tests one at a time with the others of that collection.
 */
using System.IO;
using System.Linq;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.SeldaTraTests
{
    [Collection(DataFolderCollection.Name)]
    public class ConfigRoundTripTests : TempDataFolder
    {
        [Fact]
        public void DocumentConfig_SavesEncryptedFieldsAndReadsThemBack()
        {
            string file = Helper.GetDocumentPublishingConfigFile();
            // Creates the file when it is missing, as the next assert requires, and loads
            // DocUserConfig.document from it.
            new DocUserConfig().InitializeDocUserConfig(file);
            Assert.True(File.Exists(file));
            DocUserConfig.document.proxyUserName = "proxy-user";
            DocUserConfig.document.proxyUserPassword = "proxy-secret";
            DocUserConfig.document.downloadLocation = "/downloads/here";
            DocUserConfig.document.ChatSound = false;
            Assert.True(DocUserConfig.SaveUserDocumentConfig());

            // The raw XML must hide the download path as well as the password, so encryption
            // covers more than the proxy credentials, and the file is flagged as AES.
            string xml = File.ReadAllText(file);
            Assert.DoesNotContain("proxy-secret", xml);
            Assert.DoesNotContain("/downloads/here", xml);
            Assert.Contains("<isAESEncrypted>true</isAESEncrypted>", xml);
            // The values the program keeps working with stay readable after the save.
            Assert.Equal("proxy-secret", DocUserConfig.document.proxyUserPassword);

            // A fresh load decrypts each field again, and the false ChatSound survives too.
            new DocUserConfig().InitializeDocUserConfig(file);
            Assert.Equal("proxy-user", DocUserConfig.document.proxyUserName);
            Assert.Equal("proxy-secret", DocUserConfig.document.proxyUserPassword);
            Assert.Equal("/downloads/here", DocUserConfig.document.downloadLocation);
            Assert.False(DocUserConfig.document.ChatSound);
        }

        [Fact]
        public void ResetProxySetting_AtSignOutKeepsTheSavedManualProxy()
        {
            string file = Helper.GetDocumentPublishingConfigFile();
            new DocUserConfig().InitializeDocUserConfig(file);
            DocUserConfig.document.isNoProxySelected = "ManualProxy";
            DocUserConfig.document.proxyServerURL = "proxy.local";
            DocUserConfig.SaveUserDocumentConfig();

            // Called at sign-out; reloading the file then shows the saved manual proxy kept.
            Helper.resetProxySetting();

            new DocUserConfig().InitializeDocUserConfig(file);
            Assert.Equal("ManualProxy", DocUserConfig.document.isNoProxySelected);
            Assert.Equal("proxy.local", DocUserConfig.document.proxyServerURL);
        }

        [Fact]
        public void DocumentConfiguration_GivesTheLauncherTheSavedInstallPath()
        {
            // With no config file yet, GetDocumentDetails returns null.
            Assert.Null(new DocumentConfiguration().GetDocumentDetails());

            new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            // DocUserConfig writes the file that DocumentConfiguration reads, so the path set here
            // reaches the launcher's reader.
            DocUserConfig.document.fenroDorApplicationPath = "/opt/fenrodor/DorteVan.exe";
            DocUserConfig.SaveUserDocumentConfig();

            Document document = new DocumentConfiguration().GetDocumentDetails();
            Assert.Equal("/opt/fenrodor/DorteVan.exe", document.fenroDorApplicationPath);
        }

        [Fact]
        public void DocumentConfig_UnreadableFileIsReplacedByDefaults()
        {
            string file = Helper.GetDocumentPublishingConfigFile();
            // Truncated XML whose proxyType is not cipher text. Loading must not throw or leave
            // document null, and the file must afterwards be readable by Serializer.
            File.WriteAllText(file, "<DocumentsConfig><Documents><Document><proxyType>not cipher text");

            new DocUserConfig().InitializeDocUserConfig(file);

            Assert.NotNull(DocUserConfig.document);
            // A fresh Document's proxy choice.
            Assert.Equal("InternetProxy", DocUserConfig.document.isNoProxySelected);
            Assert.NotNull(new Serializer().ReadDocumentsConfig(file));
        }

        [Fact]
        public void Document_LegacyTripleDesValuesAreDecryptedAndMarkedAes()
        {
            Document document = new Document();
            document.isAESEncrypted = false;
            // Values encrypted with TripleDES under the helper's key and IV, with isAESEncrypted
            // false, stand for a legacy file.
            document.proxyType = Crypto.TripleDESEncrypt("HTTP", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.proxyServerURL = Crypto.TripleDESEncrypt("proxy.local", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.proxyServerPort = Crypto.TripleDESEncrypt("8080", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.proxyUserName = Crypto.TripleDESEncrypt("u", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.proxyUserPassword = Crypto.TripleDESEncrypt("p", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.uploadLocation = Crypto.TripleDESEncrypt("up", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.downloadLocation = Crypto.TripleDESEncrypt("down", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            // An encrypted empty string must decrypt back to empty, while the plain empty
            // MinPasswordLength must stay empty.
            document.appTimeStarted = Crypto.TripleDESEncrypt("", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            document.MinPasswordLength = string.Empty;

            document.Decrypt();

            Assert.Equal("proxy.local", document.proxyServerURL);
            Assert.Equal("down", document.downloadLocation);
            Assert.Equal(string.Empty, document.appTimeStarted);
            Assert.Equal(string.Empty, document.MinPasswordLength);
            // Decrypt sets the flag, so the document no longer counts as TripleDES.
            Assert.True(document.isAESEncrypted);
        }

        [Fact]
        public void AccountConfiguration_AddSavesEncryptedAndReplacesTheSameServer()
        {
            // AddAccount passes the same cookie, plan and push counter each time, so only the URL
            // and password differ between accounts.
            AccountConfiguration configuration = new AccountConfiguration(false);
            AddAccount(configuration, "https://one.example", "first-password");
            AddAccount(configuration, "https://two.example", "second-password");
            // Same host in another letter case: the count of two below shows it replaced the first
            // account instead of adding a third, and the stored URL takes the new casing.
            AddAccount(new AccountConfiguration(), "https://ONE.example", "third-password");

            // The new password must not appear as plain text in the file.
            Assert.DoesNotContain("third-password", File.ReadAllText(Helper.GetAccountPublishingConfigFile()));
            AccountConfiguration reloaded = new AccountConfiguration();
            Assert.Equal(2, reloaded.accountDocuments.Count);
            // GetDocumentDetails gives the account in use, here the one just added through a fresh
            // instance, with the values passed in AddAccount.
            AccountDocument current = reloaded.GetDocumentDetails();
            Assert.Equal("https://ONE.example", current.pstrURL);
            Assert.Equal("third-password", current.pstrPassword);
            Assert.Equal("cookie=abc", current.pstrCookies);
            Assert.Equal("premium", current.domain_plan);
            Assert.True(current.ISPremiumAccount);
            Assert.Equal(2, current.lastSuccessPushURL);

            // The Office add-ins see the account in use as their site.
            SiteOffice site = new FenroDorSites().Sites.Single();
            Assert.Equal("https://ONE.example", site.URL);
            Assert.Equal("cookie=abc", site.Cookies);
        }

        [Fact]
        public void AccountConfiguration_UnreadableFileGivesNoAccountAndIsRemoved()
        {
            // Unreadable password value: the constructor must swallow the error, report no account
            // and delete the file.
            File.WriteAllText(Helper.GetAccountPublishingConfigFile(), "<AccountConfig><Accounts><AccountDocument><pstrPassword>%%%");

            AccountConfiguration configuration = new AccountConfiguration();

            Assert.Null(configuration.GetDocumentDetails());
            Assert.False(File.Exists(Helper.GetAccountPublishingConfigFile()));
        }

        [Fact]
        public void Serializer_LocalCacheFileIsEncryptedAsAWholeAndReadBack()
        {
            string file = Path.Combine(Helper.GetFenroDorDataPath(), "LocalCache.xml");
            LocalCacheConfig config = new LocalCacheConfig();
            config.FileFolderCaches.Add(new FileFolderCache("folder-1", "{\"files\":[]}"));

            // Unlike the document config, the whole cache file is encrypted, so even the folder id
            // is absent from its text.
            Assert.True(new Serializer().SaveLocalCacheConfig(config, file));
            Assert.DoesNotContain("folder-1", File.ReadAllText(file));

            LocalCacheConfig read = new Serializer().ReadLocalCacheConfig(file);
            Assert.Equal("folder-1", read.FileFolderCaches.Single().FolderId);
            // Plain text in place of cipher text makes ReadLocalCacheConfig return null rather
            // than throw.
            File.WriteAllText(file, "not encrypted");
            Assert.Null(new Serializer().ReadLocalCacheConfig(file));
        }

        [Fact]
        public void DraftsAndRecentLists_AddedDocumentIsFoundAfterReload()
        {
            // The two drafts differ in id, name, local path and one flag; the recent list is kept
            // per application, here POWERPOINT.
            new DraftsList().AddDraftsFile("id-1", "a.pptx", "/local/a.pptx", "", "", "", "1", "f", "site", "/f", "me", "now", "", "a.pptx", "now", "https://one.example", true, "/dest", false, true);
            new DraftsList().AddDraftsFile("id-2", "b.pptx", "/local/b.pptx", "", "", "", "1", "f", "site", "/f", "me", "now", "", "b.pptx", "now", "https://one.example", false, "/dest", false, true);
            new RecentFileList("POWERPOINT").AddRecentFiles("id-1", "a.pptx", "/local/a.pptx", "", "", "", "1", "f", "site", "/f", "me", "now", "", "a.pptx", "now", "https://one.example", true, "/dest", false, false);

            DraftsList drafts = new DraftsList();
            int index = -1;
            // index starts at -1; IsIDExists sets it to the match's position in DraftsFiles, which
            // the next line uses.
            Assert.True(drafts.IsIDExists("id-1", ref index));
            Assert.Equal("a.pptx", drafts.DraftsFiles[index].FileName);
            // RemoveExistingFile saves the change, since a fresh DraftsList then holds a single
            // draft.
            Assert.True(drafts.RemoveExistingFile("id-2"));
            Assert.Single(new DraftsList().DraftsFiles);
            Assert.Equal("id-1", new RecentFileList("POWERPOINT").GetRecentFile("/local/a.pptx").ID);
            // WORD has its own list, which is empty because only POWERPOINT got an entry.
            Assert.Empty(new RecentFileList("WORD").RecentFiles);
        }

        private static void AddAccount(AccountConfiguration configuration, string url, string password)
        {
            configuration.Add("FenroDor", url, "user@example.com", password, "", "auth-key", 0, true, false, false, false, false,
                "cookie=abc", true, "", "User", "42", "abc", "push.example:443", "user@example.com", "member", "example", "premium",
                "Y", "false", "Y", "", 2, true, "", "Y", "Y", true, true, true, true, "colleague", "colleagues", true, true, "", "false");
        }
    }
}
