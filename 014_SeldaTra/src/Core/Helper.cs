using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace SeldaTra
{
    /// <summary>
    /// Helpers shared by every part: text, numbers, dates, versions, plans, crypto keys, proxy,
    /// processes and files. Other parts may add members in files of their own.
    /// </summary>
    public static partial class Helper
    {
        #region Shared state of the Office add-ins
        public static bool mblnIsOverwriteLocalVersionRibbonClick = false;
        public static bool mblnIsPowerpoint2007 = false;
        public static bool mblnIsPreviewDocument = false;
        public static int mintIsOpenDialogCalled = 0;
        public static string mstrOfficeVersion = string.Empty;
        #endregion

        /// <summary>
        /// Background colours of the initials shown in place of a missing profile photo.
        /// </summary>
        public static readonly string[] ProfilePlaceHolderGridColor =
        {
            "#FF1ABC9C", "#FF2ECC71", "#FF3498DB", "#FF9B59B6", "#FF34495E",
            "#FFF39C12", "#FFE67E22", "#FFE74C3C", "#FF16A085", "#FF7F8C8D"
        };

        #region Crypto key material
        private const string CRYPTO_SECRET = "FenroDor for Windows";

        /// <summary>
        /// The product's TripleDES key (24 bytes) for config files, older config fields and chat
        /// message bodies: derived from the product secret, so every part and every run has the same.
        /// </summary>
        public static byte[] GetCryptoKey()
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(CRYPTO_SECRET)).Take(24).ToArray();
            }
        }

        /// <summary>
        /// The product's TripleDES IV (8 bytes), derived like the key.
        /// </summary>
        public static byte[] GetCryptoIV()
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(CRYPTO_SECRET)).Take(8).ToArray();
            }
        }

        public static SecureString convertToSecureString(string pstrValue)
        {
            SecureString secure = new SecureString();
            foreach (char c in pstrValue ?? string.Empty)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }
        #endregion

        #region Text
        /// <summary>
        /// Decodes the entities the server uses for special characters: &amp;#92; &amp;#39;
        /// &amp;#34; &amp;#47; &amp;gt; &amp;lt; (others stay as they are). The text is trimmed.
        /// </summary>
        public static string GetSpecialCharactersFromString(string pstrText)
        {
            if (pstrText == null)
            {
                return string.Empty;
            }
            return pstrText.Trim()
                .Replace("&#92;", "\\")
                .Replace("&#39;", "\'")
                .Replace("&#34;", "\"")
                .Replace("&#47;", "/")
                .Replace("&gt;", ">")
                .Replace("&lt;", "<");
        }

        /// <summary>
        /// The reverse of GetSpecialCharactersFromString, for text sent to the server.
        /// </summary>
        public static string SetSpecialCharactersFromString(string pstrText)
        {
            if (pstrText == null)
            {
                return string.Empty;
            }
            return pstrText
                .Replace("\\", "&#92;")
                .Replace("\'", "&#39;")
                .Replace("\"", "&#34;")
                .Replace("/", "&#47;")
                .Replace(">", "&gt;")
                .Replace("<", "&lt;");
        }

        public static string escapeSpecialXMLCharacter(string pstrText)
        {
            return SecurityElement.Escape(pstrText ?? string.Empty);
        }

        public static string UrlEncode(string pstrText)
        {
            return Uri.EscapeDataString(pstrText ?? string.Empty);
        }

        public static string RemoveApostrophe(string pstrText)
        {
            return (pstrText ?? string.Empty).Replace("'", string.Empty);
        }

        /// <summary>
        /// Initials shown in place of a missing photo: the first letters of the first two words
        /// ("John Smith" gives "JS"), or the first two letters of a single word.
        /// </summary>
        public static string GetUserNameForPlaceHolder(string pstrName, string pstrType)
        {
            string name = GetSpecialCharactersFromString(Uri.UnescapeDataString(pstrName ?? string.Empty));
            string[] words = name.Split(new[] { ' ', '\t', '.', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            if (words.Length == 1)
            {
                return words[0].Substring(0, Math.Min(2, words[0].Length)).ToUpper();
            }
            return (words[0].Substring(0, 1) + words[1].Substring(0, 1)).ToUpper();
        }

        /// <summary>
        /// Repeated sum of the digits of the value until one digit is left (0 to 9); other
        /// characters are ignored. Picks one of the placeholder colours for an id.
        /// </summary>
        public static long getSumOfDigits(string pstrValue)
        {
            long sum = 0;
            foreach (char c in pstrValue ?? string.Empty)
            {
                if (c >= '0' && c <= '9')
                {
                    sum += c - '0';
                }
            }
            while (sum > 9)
            {
                sum = getSumOfDigits(sum.ToString());
            }
            return sum;
        }

        public static long getSumOfDigits(long plngValue)
        {
            return getSumOfDigits(Math.Abs(plngValue).ToString());
        }

        public static string GetOfflineMessage(string pstrName, string pstrPath)
        {
            return string.Format("You are offline. \"{0}\" is saved locally in {1} and kept in your drafts; save it online when you are connected again.", pstrName, pstrPath);
        }

        public static string GetSaveOnlineMessage(string pstrFileName)
        {
            return string.Format("Saving \"{0}\" online...", pstrFileName);
        }
        #endregion

        #region Versions and plans
        /// <summary>
        /// True when pstrOtherVersion is newer than pstrCurrentVersion. The parts are compared as
        /// numbers ("2.10" is newer than "2.9"); missing parts count as 0, and so does an empty
        /// current version (nothing downloaded yet); an other version that cannot be read is never newer.
        /// </summary>
        public static bool GetCompareVerionNumber(string pstrCurrentVersion, string pstrOtherVersion)
        {
            long[] current = string.IsNullOrWhiteSpace(pstrCurrentVersion) ? new long[0] : ParseVersion(pstrCurrentVersion);
            long[] other = ParseVersion(pstrOtherVersion);
            if (current == null || other == null)
            {
                return false;
            }
            for (int i = 0; i < Math.Max(current.Length, other.Length); i++)
            {
                long a = i < current.Length ? current[i] : 0;
                long b = i < other.Length ? other[i] : 0;
                if (b != a)
                {
                    return b > a;
                }
            }
            return false;
        }

        private static long[] ParseVersion(string pstrVersion)
        {
            if (string.IsNullOrWhiteSpace(pstrVersion))
            {
                return null;
            }
            string[] parts = pstrVersion.Trim().Split('.');
            long[] numbers = new long[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!long.TryParse(parts[i], out numbers[i]))
                {
                    return null;
                }
            }
            return numbers;
        }

        /// <summary>
        /// Major version of a program file, 0 when it cannot be read.
        /// </summary>
        public static int GetMajorVersion(string pstrFilePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(pstrFilePath) && File.Exists(pstrFilePath))
                {
                    return FileVersionInfo.GetVersionInfo(pstrFilePath).FileMajorPart;
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("GetMajorVersion " + ex.Message, LoggingLevel.Error);
            }
            return 0;
        }

        /// <summary>
        /// Plan families, read from the plan name the server sent in the order the client reads
        /// them: a name with "enterprise" is Enterprise, else one with "basic" is the free plan,
        /// else one with "premium" or "business" is Premium. Any other name is unknown.
        /// </summary>
        private enum DomainPlan { Unknown, Free, Premium, Enterprise }

        private static DomainPlan GetDomainPlan(string pstrDomainPlan)
        {
            string plan = (pstrDomainPlan ?? string.Empty).Trim().ToLowerInvariant();
            if (plan.Contains("enterprise")) return DomainPlan.Enterprise;
            if (plan.Contains("basic")) return DomainPlan.Free;
            if (plan.Contains("premium") || plan.Contains("business")) return DomainPlan.Premium;
            return DomainPlan.Unknown;
        }

        /// <summary>
        /// Paid features and the lowest plan that includes each.
        /// </summary>
        private static readonly Dictionary<string, DomainPlan> mobjPlanFeatures = new Dictionary<string, DomainPlan>(StringComparer.OrdinalIgnoreCase)
        {
            { "DeleteTeam", DomainPlan.Premium },
            { "ActivateUser", DomainPlan.Premium }
        };

        /// <summary>
        /// True when the domain's plan includes the feature. A free, unknown or missing plan, and
        /// an unknown feature, get none.
        /// </summary>
        public static bool CheckFeatureIsSupportedByDomainPlan(string pstrDomainPlan, string pstrFeature)
        {
            DomainPlan lowest;
            if (string.IsNullOrEmpty(pstrFeature) || !mobjPlanFeatures.TryGetValue(pstrFeature, out lowest))
            {
                return false;
            }
            return GetDomainPlan(pstrDomainPlan) >= lowest;
        }

        /// <summary>
        /// True only for an enterprise plan.
        /// </summary>
        public static bool IsEnterpriseAccount(string pstrDomainPlan)
        {
            return GetDomainPlan(pstrDomainPlan) == DomainPlan.Enterprise;
        }
        #endregion

        #region Sizes, dates and times
        /// <summary>
        /// A byte count as text: "512 bytes", "1.5 KB", "2.25 MB", "1 GB".
        /// </summary>
        public static string GetFileSize(double pdblBytes)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            if (pdblBytes < 1024)
            {
                return Math.Max(0, Math.Round(pdblBytes)) + " bytes";
            }
            double size = pdblBytes;
            int unit = -1;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return Math.Round(size, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + units[unit];
        }

        public static string FileSizeToWords(long plngBytes)
        {
            return GetFileSize(plngBytes);
        }

        /// <summary>
        /// Bytes from a plain byte count or from a size written by GetFileSize; 0 when unreadable.
        /// </summary>
        public static long GetFileBytesusingString(string pstrSize)
        {
            if (string.IsNullOrWhiteSpace(pstrSize))
            {
                return 0;
            }
            string[] parts = pstrSize.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double value;
            if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            string unit = parts.Length > 1 ? parts[1].ToUpperInvariant() : "BYTES";
            switch (unit)
            {
                case "KB": value *= 1024; break;
                case "MB": value *= 1024d * 1024; break;
                case "GB": value *= 1024d * 1024 * 1024; break;
                case "TB": value *= 1024d * 1024 * 1024 * 1024; break;
            }
            return (long)Math.Round(value);
        }

        /// <summary>
        /// Seconds left to download the rest, from {total, done} bytes and the download's start,
        /// at the speed so far; -1 while nothing is known yet.
        /// </summary>
        public static double CalculateTotalFileDownloadTime(double[] parrBytes, DateTime pobjStartTime)
        {
            double total = parrBytes[0];
            double done = parrBytes[1];
            double elapsed = (DateTime.Now - pobjStartTime).TotalSeconds;
            if (done <= 0 || elapsed <= 0)
            {
                return -1;
            }
            return Math.Max(0, (total - done) / (done / elapsed));
        }

        public static string GetTotalTimeleftString(double pdblSeconds)
        {
            if (pdblSeconds < 0)
            {
                return "Calculating time left...";
            }
            TimeSpan left = TimeSpan.FromSeconds(Math.Ceiling(pdblSeconds));
            if (left.TotalHours >= 1)
            {
                return string.Format("{0} hr {1} min left", (int)left.TotalHours, left.Minutes);
            }
            if (left.TotalMinutes >= 1)
            {
                return string.Format("{0} min {1} sec left", left.Minutes, left.Seconds);
            }
            return string.Format("{0} sec left", left.Seconds);
        }

        /// <summary>
        /// Local time of a Unix time in seconds.
        /// </summary>
        public static DateTime GetDateTime(long plngUnixSeconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(plngUnixSeconds).ToLocalTime();
        }

        /// <summary>
        /// "Active ..." text of a time the server sent (Unix seconds or milliseconds, or a date):
        /// "just now" (also for no time), "5 min ago", "3 hr ago", "yesterday", or the date.
        /// </summary>
        public static string formatMessegeTime(string pstrTime)
        {
            if (string.IsNullOrWhiteSpace(pstrTime))
            {
                return "just now";
            }
            DateTime time;
            long number;
            if (long.TryParse(pstrTime, out number))
            {
                time = GetDateTime(number > 99999999999 ? number / 1000 : number);
            }
            else if (!DateTime.TryParse(pstrTime, out time))
            {
                return pstrTime ?? string.Empty;
            }
            TimeSpan ago = DateTime.Now - time;
            if (ago.TotalMinutes < 1) return "just now";
            if (ago.TotalHours < 1) return (int)ago.TotalMinutes + " min ago";
            if (ago.TotalDays < 1 && time.Date == DateTime.Today) return (int)ago.TotalHours + " hr ago";
            if (time.Date == DateTime.Today.AddDays(-1)) return "yesterday";
            return time.ToString("MMM d, yyyy");
        }
        #endregion

        #region Proxy and network
        /// <summary>
        /// The proxy the user chose in the saved settings: none ("NoProxy"), the system's
        /// ("InternetProxy", the default) or the given server ("ManualProxy"), with its
        /// credentials when it needs a password.
        /// </summary>
        public static IWebProxy CreateProxyFromSettings()
        {
            Document document = DocUserConfig.document ?? new DocumentConfiguration().GetDocumentDetails();
            if (document == null || document.isNoProxySelected == "InternetProxy" || string.IsNullOrEmpty(document.isNoProxySelected))
            {
                IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
                systemProxy.Credentials = CredentialCache.DefaultCredentials;
                return systemProxy;
            }
            if (document.isNoProxySelected == "ManualProxy" && !string.IsNullOrEmpty(document.proxyServerURL))
            {
                string address = document.proxyServerURL;
                if (!string.IsNullOrEmpty(document.proxyServerPort))
                {
                    address = address + ":" + document.proxyServerPort;
                }
                if (!address.Contains("://"))
                {
                    address = (string.Equals(document.proxyType, "HTTPS", StringComparison.OrdinalIgnoreCase) ? "https://" : "http://") + address;
                }
                WebProxy proxy = new WebProxy(address, true);
                if (document.isProxyRequiresPassword)
                {
                    proxy.Credentials = new NetworkCredential(document.proxyUserName, document.proxyUserPassword);
                }
                return proxy;
            }
            return null;
        }

        /// <summary>
        /// Called at sign-out. Each request builds its proxy from the saved settings
        /// (CreateProxyFromSettings), so nothing is held to reset; the saved proxy stays for the next sign-in.
        /// </summary>
        public static void resetProxySetting()
        {
        }

        /// <summary>
        /// True when the server answers a request (through the saved proxy) within 10 seconds.
        /// </summary>
        public static bool CheckConnection(string pstrURL)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pstrURL);
                request.Method = "HEAD";
                request.Timeout = 10000;
                request.Proxy = CreateProxyFromSettings();
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // The server answered, only not with success.
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void GetMACAddress(ref string pstrMacAddress, ref string pstrOSVersion)
        {
            pstrOSVersion = GetOperatingSystemName();
            try
            {
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                         && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
                pstrMacAddress = nic != null ? nic.GetPhysicalAddress().ToString() : string.Empty;
            }
            catch (Exception ex)
            {
                pstrMacAddress = string.Empty;
                WriteToLogFile("GetMACAddress " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Base of a URL: scheme, host and port ("https://host:8443"); the text itself when it is
        /// not an absolute URL.
        /// </summary>
        public static string GetBaseURL(string pstrURL)
        {
            Uri uri;
            if (Uri.TryCreate(pstrURL, UriKind.Absolute, out uri))
            {
                return uri.GetLeftPart(UriPartial.Authority);
            }
            return pstrURL;
        }

        /// <summary>
        /// The get_mlink query of a local sync path, or of several joined by "|": "path=" and the
        /// paths relative to the sync folder with '/' separators, escaped.
        /// </summary>
        public static string GetRelativePath(string pstrPath)
        {
            return "path=" + Uri.EscapeDataString(pstrPath.Replace(Constants.FENRODORSYNCFOLDERPATH, "").Replace('\\', '/'));
        }

        /// <summary>
        /// The LinkedIn return address with the session cookie, escaped for a query string.
        /// </summary>
        public static string GetLinedinRedirectURI(string pstrDomainName)
        {
            string uri = GetLinedinRedirectURI_WithoutCookie(pstrDomainName);
            if (!string.IsNullOrEmpty(Constants.COOKIE))
            {
                uri = uri + "?" + Constants.COOKIE;
            }
            return Uri.EscapeDataString(uri);
        }

        /// <summary>
        /// Address the LinkedIn sign-in returns to: the domain's LinkedIn callback page.
        /// </summary>
        public static string GetLinedinRedirectURI_WithoutCookie(string pstrDomainName)
        {
            string domain = (pstrDomainName ?? string.Empty).TrimEnd('/');
            if (!domain.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                domain = "https://" + domain;
            }
            return domain + "/linkedin/callback";
        }
        #endregion

        #region Files
        private static readonly Dictionary<string, string> mobjContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".xml", "text/xml" }, { ".csv", "text/csv" },
            { ".pdf", "application/pdf" }, { ".zip", "application/zip" }, { ".rtf", "application/rtf" },
            { ".doc", "application/msword" }, { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" }, { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" }, { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" }, { ".bmp", "image/bmp" },
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".mp4", "video/mp4" }, { ".avi", "video/x-msvideo" }
        };

        /// <summary>
        /// MIME type of a file (by its extension), "application/octet-stream" when unknown.
        /// </summary>
        public static string GetContentType(string pstrFileName)
        {
            string type;
            return mobjContentTypes.TryGetValue(Path.GetExtension(pstrFileName ?? string.Empty), out type) ? type : "application/octet-stream";
        }

        /// <summary>
        /// Kind of a document: its extension without the dot, in upper case ("DOCX").
        /// </summary>
        public static string GetFileType(string pstrFilePath)
        {
            return Path.GetExtension(pstrFilePath ?? string.Empty).TrimStart('.').ToUpperInvariant();
        }

        public static bool HasValidExtension(string pstrFileName, string pstrExtension)
        {
            if (string.IsNullOrEmpty(pstrFileName) || string.IsNullOrEmpty(pstrExtension))
            {
                return false;
            }
            return string.Equals(Path.GetExtension(pstrFileName).TrimStart('.'), pstrExtension.TrimStart('.'), StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsFileExists(string pstrFilePath)
        {
            return !string.IsNullOrEmpty(pstrFilePath) && File.Exists(pstrFilePath);
        }

        /// <summary>
        /// True when the file exists and its CRC-32 (hex or decimal) is the given one; with no CRC
        /// given, the file only needs to exist.
        /// </summary>
        public static bool CheckCRC(string pstrFilePath, string pstrCRC)
        {
            if (!IsFileExists(pstrFilePath))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(pstrCRC))
            {
                return true;
            }
            uint crc = ComputeCrc32(File.ReadAllBytes(pstrFilePath));
            string expected = pstrCRC.Trim();
            return string.Equals(expected, crc.ToString("X8"), StringComparison.OrdinalIgnoreCase)
                || string.Equals(expected.TrimStart('0'), crc.ToString("X").TrimStart('0'), StringComparison.OrdinalIgnoreCase)
                || expected == crc.ToString();
        }

        internal static uint ComputeCrc32(byte[] pbytData)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in pbytData)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        public static void DirectoryCopy(string pstrSourceFolder, string pstrDestinationFolder, bool pblnCopySubFolders)
        {
            DirectoryInfo source = new DirectoryInfo(pstrSourceFolder);
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException("Source folder not found: " + pstrSourceFolder);
            }
            Directory.CreateDirectory(pstrDestinationFolder);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(pstrDestinationFolder, file.Name), true);
            }
            if (pblnCopySubFolders)
            {
                foreach (DirectoryInfo folder in source.GetDirectories())
                {
                    DirectoryCopy(folder.FullName, Path.Combine(pstrDestinationFolder, folder.Name), true);
                }
            }
        }

        /// <summary>
        /// True when nothing in the folder is held open by another program.
        /// </summary>
        public static bool IsFolderDeleteable(string pstrFolder)
        {
            try
            {
                if (!Directory.Exists(pstrFolder))
                {
                    return true;
                }
                foreach (string file in Directory.GetFiles(pstrFolder, "*", SearchOption.AllDirectories))
                {
                    using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves a file or folder to the recycle bin (deletes it where there is none).
        /// </summary>
        public static void MoveToRecycleBin(string pstrPath)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    if (Directory.Exists(pstrPath))
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(pstrPath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    else if (File.Exists(pstrPath))
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(pstrPath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
                else if (Directory.Exists(pstrPath))
                {
                    Directory.Delete(pstrPath, true);
                }
                else if (File.Exists(pstrPath))
                {
                    File.Delete(pstrPath);
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("MoveToRecycleBin " + pstrPath + " " + ex.Message, LoggingLevel.Error);
            }
        }

        public static void createDefaultDownloadFolder()
        {
            try
            {
                string folder = DocUserConfig.document != null && !string.IsNullOrEmpty(DocUserConfig.document.downloadLocation)
                    ? DocUserConfig.document.downloadLocation : Constants.STR_DEFAULT_DOWNLOAD_LOCATION;
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                WriteToLogFile("createDefaultDownloadFolder " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Clears the sync settings and summary kept by this machine's sync client.
        /// </summary>
        public static void FenroDorSyncData_Clear()
        {
            try
            {
                GetFenroDorSyncFolderListFile(true);
                GetMangoSyncSummaryPath(true);
                if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                {
                    Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, true);
                }
                Constants.FENRODORSYNC_ACTIVITY = null;
            }
            catch (Exception ex)
            {
                WriteToLogFile("FenroDorSyncData_Clear " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Cached picture of a user or image id in the Temp folder ("id.png", or the newest
        /// "id_n.png"); empty when there is none.
        /// </summary>
        public static string GetImagePath_FromTemp(string pstrID)
        {
            if (string.IsNullOrEmpty(pstrID))
            {
                return string.Empty;
            }
            string path = Path.Combine(GetTempPath(), pstrID + ".png");
            string latest = GetMaxImagePathID(path);
            if (File.Exists(latest))
            {
                return latest;
            }
            return File.Exists(path) ? path : string.Empty;
        }

        /// <summary>
        /// Newest numbered copy ("name_n.ext" with the highest n) of a cached image; the path
        /// itself when there is none.
        /// </summary>
        public static string GetMaxImagePathID(string pstrImagePath)
        {
            try
            {
                string folder = Path.GetDirectoryName(pstrImagePath);
                string name = Path.GetFileNameWithoutExtension(pstrImagePath);
                string extension = Path.GetExtension(pstrImagePath);
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    return pstrImagePath;
                }
                string best = pstrImagePath;
                long bestNumber = -1;
                foreach (string file in Directory.GetFiles(folder, name + "_*" + extension))
                {
                    long number;
                    string suffix = Path.GetFileNameWithoutExtension(file).Substring(name.Length + 1);
                    if (long.TryParse(suffix, out number) && number > bestNumber)
                    {
                        bestNumber = number;
                        best = file;
                    }
                }
                return best;
            }
            catch (Exception)
            {
                return pstrImagePath;
            }
        }

        /// <summary>
        /// An image address without its query (the cache key of the image).
        /// </summary>
        public static string RemoveUnUsedImagePath(string pstrImagePath)
        {
            if (string.IsNullOrEmpty(pstrImagePath))
            {
                return string.Empty;
            }
            int index = pstrImagePath.IndexOf('?');
            return index >= 0 ? pstrImagePath.Substring(0, index) : pstrImagePath;
        }

        /// <summary>
        /// Zips the log folder (with a text file holding pstrDetails) into the Temp folder and
        /// gives the zip's path.
        /// </summary>
        public static string createLogFolderAsZIP(string pstrDetails)
        {
            saveWriteToLogFileOnExit();
            string logFolder = GetLogFolderPath();
            File.WriteAllText(Path.Combine(logFolder, "Environment.txt"), pstrDetails ?? string.Empty);
            string zipPath = Path.Combine(GetTempPath(), "FenroDorLogs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(zipPath, logFolder, true, null);
            return zipPath;
        }

        private static readonly Dictionary<string, string> mobjFileIcons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "doc", "word" }, { "docx", "word" }, { "rtf", "word" }, { "xls", "excel" }, { "xlsx", "excel" }, { "csv", "excel" },
            { "ppt", "powerpoint" }, { "pptx", "powerpoint" }, { "pdf", "pdf" }, { "txt", "text" }, { "zip", "zip" }, { "rar", "zip" },
            { "png", "image" }, { "jpg", "image" }, { "jpeg", "image" }, { "gif", "image" }, { "bmp", "image" },
            { "mp3", "audio" }, { "wav", "audio" }, { "mp4", "video" }, { "avi", "video" }, { "wmv", "video" }, { "htm", "html" }, { "html", "html" }
        };

        private static string IconName(string pstrExtension)
        {
            string kind;
            return mobjFileIcons.TryGetValue((pstrExtension ?? string.Empty).Trim().TrimStart('.'), out kind) ? kind : "file";
        }

        /// <summary>
        /// File name of the icon for a file extension; the large variant when pblnLarge.
        /// </summary>
        public static string GetFileIconFromExtension(string pstrExtension, bool pblnLarge)
        {
            return IconName(pstrExtension) + (pblnLarge ? "_large" : string.Empty) + ".png";
        }

        public static string GetFileIconFromExtension_Downloadfiles(string pstrExtension, bool pblnLarge)
        {
            return "download_" + GetFileIconFromExtension(pstrExtension, pblnLarge);
        }

        public static string GetFileIconFromExtensionForOutlook(string pstrExtension, bool pblnLarge)
        {
            return "outlook_" + GetFileIconFromExtension(pstrExtension, pblnLarge);
        }

        public static string GetChatMediaFileIconFromExtension(string pstrExtension, bool pblnLarge)
        {
            return "chat_" + GetFileIconFromExtension(pstrExtension, pblnLarge);
        }
        #endregion

        #region Machine
        public static string determineOS_CS()
        {
            return GetOperatingSystemName();
        }

        public static string GetOperatingSystemName()
        {
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit");
        }

        public static string getComputerName()
        {
            return Environment.MachineName;
        }

        public static string getComputerProcessorID()
        {
            return QueryWmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
        }

        public static string getComputerHardDiskID()
        {
            return QueryWmi("SELECT SerialNumber FROM Win32_PhysicalMedia", "SerialNumber");
        }

        private static string QueryWmi(string pstrQuery, string pstrProperty)
        {
            try
            {
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(pstrQuery))
                {
                    foreach (System.Management.ManagementBaseObject item in searcher.Get())
                    {
                        object value = item[pstrProperty];
                        if (value != null && value.ToString().Trim() != string.Empty)
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("QueryWmi " + pstrQuery + " " + ex.Message, LoggingLevel.Debug);
            }
            return string.Empty;
        }
        #endregion
    }
}
