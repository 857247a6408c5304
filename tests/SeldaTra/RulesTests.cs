/*
 * Pins down shared helper rules with fixed inputs: version comparison, entity decoding and
 * encoding, plan feature checks, both ciphers, file size text, anchor extraction and chat row type
 * values. PathAndLogTests runs inside a temporary data folder whose Root is the data path,
 * checking the paths built under it, the fallback to per-user application data, config deletion on
 * request and the log level filter.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.SeldaTraTests
{
    public class RulesTests
    {
        /// <summary>
        /// The cases require numeric comparison per part (2.10.0 beats 2.9.0 although it sorts
        /// first as text), equal versions apart from trailing zeros, an empty current version
        /// losing to a real one, and an empty or non-numeric other version never newer.
        /// </summary>
        [Theory]
        [InlineData("2.9.0", "2.10.0", true)]
        [InlineData("2.10.0", "2.9.0", false)]
        [InlineData("3.1.0.5", "3.1.0.5", false)]
        [InlineData("3.1", "3.1.0.1", true)]
        [InlineData("3.1.0.0", "3.1", false)]
        [InlineData("3.1.0", "", false)]
        [InlineData("", "3.1.0", true)]
        [InlineData("3.1.0", "3.x", false)]
        public void GetCompareVerionNumber_TrueOnlyWhenTheSecondIsNewer(string current, string other, bool newer)
        {
            Assert.Equal(newer, Helper.GetCompareVerionNumber(current, other));
        }

        [Fact]
        public void GetSpecialCharactersFromString_DecodesTheServerEntitiesOnly()
        {
            // Outer spaces are trimmed and the entities for backslash, quotes, slash and angle
            // brackets are decoded.
            Assert.Equal("a\\b 'c' \"d\" e/f <g>", Helper.GetSpecialCharactersFromString("  a&#92;b &#39;c&#39; &#34;d&#34; e&#47;f &lt;g&gt; "));
            // Ampersand entities, named or numeric, are left as they are.
            Assert.Equal("x &amp; y &#38;", Helper.GetSpecialCharactersFromString("x &amp; y &#38;"));
            // Encoding turns the backslash and angle brackets back into entities.
            Assert.Equal("a&#92;b &lt;c&gt;", Helper.SetSpecialCharactersFromString("a\\b <c>"));
        }

        /// <summary>
        /// basic_premium is refused although it contains premium, and an unknown feature is refused
        /// even on an enterprise plan.
        /// </summary>
        [Theory]
        [InlineData(null, "DeleteTeam", false)]
        [InlineData("", "DeleteTeam", false)]
        [InlineData("free", "DeleteTeam", false)]
        [InlineData("basic", "ActivateUser", false)]
        [InlineData("trial", "ActivateUser", false)]
        [InlineData("basic_premium", "DeleteTeam", false)]
        [InlineData("Premium", "DeleteTeam", true)]
        [InlineData("Business Plus", "ActivateUser", true)]
        [InlineData("enterprise_annual", "ActivateUser", true)]
        [InlineData("enterprise", "SomethingUnknown", false)]
        public void CheckFeatureIsSupportedByDomainPlan_OnlyPaidPlansGetPaidFeatures(string plan, string feature, bool supported)
        {
            Assert.Equal(supported, Helper.CheckFeatureIsSupportedByDomainPlan(plan, feature));
        }

        [Fact]
        public void IsEnterpriseAccount_OnlyForEnterprisePlans()
        {
            Assert.True(Helper.IsEnterpriseAccount("Enterprise"));
            Assert.False(Helper.IsEnterpriseAccount("premium"));
            // null gives false rather than throwing.
            Assert.False(Helper.IsEnterpriseAccount(null));
        }

        [Fact]
        public void Crypto_RoundTripsAndRejectsTheWrongKey()
        {
            // TripleDES with the helper's key and IV must restore the text, accented character
            // included.
            string cipher = Crypto.TripleDESEncrypt("message body é", Helper.GetCryptoKey(), Helper.GetCryptoIV());
            Assert.NotEqual("message body é", cipher);
            Assert.Equal("message body é", Crypto.TripleDESDecrypt(cipher, Helper.GetCryptoKey(), Helper.GetCryptoIV()));

            // SHA-256 yields 32 bytes, a valid AES key length.
            byte[] key = SHA256.Create().ComputeHash(new byte[] { 1, 2, 3 });
            string aes1 = AESCrypto.Encrypt("secret", key);
            string aes2 = AESCrypto.Encrypt("secret", key);
            // The same text under the same key must encrypt differently each time.
            Assert.NotEqual(aes1, aes2);
            Assert.Equal("secret", AESCrypto.Decrypt(aes1, key));
            byte[] otherKey = SHA256.Create().ComputeHash(new byte[] { 4, 5, 6 });
            // No MAC: the wrong key fails on padding, or (about 1 in 256) yields other bytes.
            string wrong = null;
            try { wrong = AESCrypto.Decrypt(aes1, otherKey); } catch (CryptographicException) { }
            // wrong stays null when decryption throws, which also differs from the plaintext.
            Assert.NotEqual("secret", wrong);
        }

        [Fact]
        public void FileSizes_AreWrittenAndReadBack()
        {
            Assert.Equal("512 bytes", Helper.GetFileSize(512));
            // 1536 is 1.5 × 1024 and 2.25 MB is 2,359,296 bytes, while 512 stays in bytes.
            Assert.Equal("1.5 KB", Helper.GetFileSize(1536));
            Assert.Equal("2.25 MB", Helper.GetFileSize(2.25 * 1024 * 1024));
            Assert.Equal(1536, Helper.GetFileBytesusingString("1.5 KB"));
            // A bare number is read as bytes; text that is no size gives 0.
            Assert.Equal(4096, Helper.GetFileBytesusingString("4096"));
            Assert.Equal(0, Helper.GetFileBytesusingString("lots"));
        }

        [Fact]
        public void LinkFinder_FindsAnchorsWithTheirAddress()
        {
            // The second anchor puts target before href and uses single quotes, so both forms must
            // be found.
            var links = LinkFinder.Find("Join <a href=\"/huddle/7?x=1\">here</a> or <a target='_blank' href='https://e.example/'>there</a>.");
            Assert.Equal(2, links.Count);
            Assert.Equal("/huddle/7?x=1", links[0].Href);
            // Value holds the whole anchor element, Href only the attribute's content.
            Assert.Equal("<a href=\"/huddle/7?x=1\">here</a>", links[0].Value);
            Assert.Equal("https://e.example/", links[1].Href);
        }

        [Fact]
        public void ChatRowTypes_AreTheNumbersTheListsSelectBy()
        {
            // A person is chatType 1, a team 2, an Outlook contact 3, a Google contact googleUser.
            Assert.Equal(1, (int)Constants.eNetworkContactsType.OneToOne);
            Assert.Equal(2, (int)Constants.eNetworkContactsType.GroupChat);
            // Compared as int because the two enums are separate types whose values must agree.
            Assert.Equal((int)Constants.eChatType.OutlookUser, (int)Constants.eNetworkContactsType.Outlook);
            Assert.Equal((int)Constants.eChatType.googleUser, (int)AccountType.GoogleAccount);
        }
    }

    /// <summary>
    /// Root comes from TempDataFolder and is the data path the helpers build on.
    /// </summary>
    [Collection(DataFolderCollection.Name)]
    public class PathAndLogTests : TempDataFolder
    {
        [Fact]
        public void Paths_FollowTheDataFolderAndFallBackToAppData()
        {
            Assert.Equal(Path.Combine(Root, "FenroDor for Windows", "AccountConfig.xml"), Helper.GetAccountPublishingConfigFile());
            // The recent list name is the application name in capitals followed by
            // _RecentList.xml.
            Assert.Equal(Path.Combine(Root, "FenroDor for Windows", "POWERPOINT_RecentList.xml"), Helper.GetRecentListConfigFile("PowerPoint"));

            // A program that never sets the data root (the launcher) uses the client's per-user default.
            Constants.FENRODOR_APPDATA_PATH = string.Empty;
            // An empty data path makes GetAppDataRoot use the ApplicationData folder.
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Helper.GetAppDataRoot());
            // Restores the data path for the other tests in the collection.
            Constants.FENRODOR_APPDATA_PATH = Root;
        }

        [Fact]
        public void ConfigFile_WithTrueIsDeleted()
        {
            string file = Helper.GetChatHistoryConfigFile();
            File.WriteAllText(file, "<x/>");
            // false just returns the path; true returns the same path and deletes the file.
            Assert.Equal(file, Helper.GetChatHistoryConfigFile(false));
            Assert.True(File.Exists(file));
            Assert.Equal(file, Helper.GetChatHistoryConfigFile(true));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void Log_WritesLinesWithinTheChosenLevel()
        {
            // Three overloads with different argument orders; the level in effect writes errors
            // and important messages but drops debug lines.
            Helper.WriteToLogFile("an error line", LoggingLevel.Error, null, true);
            Helper.WriteToLogFile("a debug line", LoggingLevel.DEBUG);
            Helper.WriteToLogFile("an important line", true, LoggingLevel.ImportantMessages, null, false);

            string log = File.ReadAllText(Helper.GetLogFilePath());
            Assert.Contains("[ERROR]", log);
            Assert.Contains("an error line", log);
            Assert.Contains("an important line", log);
            Assert.DoesNotContain("a debug line", log);
        }
    }
}
