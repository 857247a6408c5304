/*
 * Holds one flat set of options: update checking, logging, per-application online/offline flags
 * and no-network states, proxy details, credentials and per-service token strings. The constructor
 * fills in defaults, including a version string read from the executing assembly. Every property
 * is a plain auto-property with no validation, so a value assigned later replaces the default
 * exactly as given. SettingsConfig creates one instance and writes its proxy fields through
 * AddProxySettings.
 */
using System;

namespace SeldaTra
{
    public class Settings
    {
        /// <summary>
        /// Sets CheckForUpdates, EnabledDetailedLogging, SaveToCloud and the three online/offline
        /// flags to true and EnableProxyAuth to false. Every string property except SocksProxy
        /// starts as empty or, for VersionNumber, as a computed value. SocksProxy, SocksProxyPort
        /// and UseProxyForSSL are never assigned here, so they keep the language defaults of null,
        /// 0 and false.
        /// </summary>
        public Settings()
        {
            this.CheckForUpdates = true;
            this.EnabledDetailedLogging = true;
            // GetExecutingAssembly returns the assembly that contains this class, so the version
            // is that of this library and not necessarily of the host executable.
            Version localVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.VersionNumber = localVersion.Major.ToString().Trim() + "." + localVersion.Minor.ToString().Trim() + "." + localVersion.Build.ToString().Trim();
            this.Date = string.Empty;
            this.MOCDownloadURL = string.Empty;
            this.CoAuthorCheckTimeSpan = 30;
            this.BufferSize = 8192;
            this.SaveToCloud = true;
            this.WordOnlineOffLine = true;
            this.ExcelOnlineOffLine = true;
            this.PowerPointOnlineOffLine = true;
            // This is local time taken at construction, so a new instance carries the moment it
            // was created rather than DateTime.MinValue.
            this.LastCheckForUpdateTime =DateTime.Now;
            this.WordNoNetWorkState = string.Empty;
            this.ExcelNoNetWorkState = string.Empty;
            this.PowerPointNoNetWorkState = string.Empty;
            this.CredentialConfiguration = string.Empty;
            this.HTTPProxy = string.Empty;
            // Both proxy ports default to 0, and nothing in this class checks port ranges, so any
            // int can be assigned later.
            this.HTTPProxyPort=0;
            this.SSLProxy = string.Empty;
            this.SSLProxyPort=0;
            this.EnableProxyAuth = false;
            this.NoProxyHost = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.BoxToken =string.Empty;
            this.DropBoxToken=string.Empty;
            this.SkyDriveToken=string.Empty;
            this.Office365Token=string.Empty;
            this.GoogleDocsToken=string.Empty;
        }

        public DateTime LastCheckForUpdateTime
        {
            get;
            set;
        }

        public bool SaveToCloud
        {
            get;
            set;
        }
        public string WordNoNetWorkState
        {
            get;
            set;
        }

        public string ExcelNoNetWorkState
        {
            get;
            set;
        }
        public string PowerPointNoNetWorkState
        {
            get;
            set;
        }
        public bool WordOnlineOffLine
        {
            get;
            set;
        }
        public bool ExcelOnlineOffLine
        {
            get;
            set;
        }
        public bool PowerPointOnlineOffLine
        {
            get;
            set;
        }
        public int BufferSize
        {
            get;
            set;
        }
        public double CoAuthorCheckTimeSpan
        {
            get;
            set;
        }
        public bool CheckForUpdates
        {
            get;
            set;
        }

        public bool EnabledDetailedLogging
        {
            get;
            set;
        }

        public string VersionNumber
        {
            get;
            set;
        }

        public string Date
        {
            get;
            set;
        }

        public string MOCDownloadURL
        {
            get;
            set;
        }

        public string CredentialConfiguration
        {
            get;
            set;
        }

        public string HTTPProxy
        {
            get;
            set;
        }

        public int HTTPProxyPort
        {
            get;
            set;
        }

        public bool EnableProxyAuth
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string SSLProxy
        {
            get;
            set;
        }

        public int SSLProxyPort
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the other proxy strings, this one starts null because the constructor never sets
        /// it, so callers that read it before AddProxySettings runs get null.
        /// </summary>
        public string SocksProxy
        {
            get;
            set;
        }

        public int SocksProxyPort
        {
            get;
            set;
        }

        public string NoProxyHost
        {
            get;
            set;
        }

        public bool UseProxyForSSL
        {
            get;
            set;
        }

        public string BoxToken
        {
            get;
            set;
        }

        public string DropBoxToken
        {
            get;
            set;
        }

        public string SkyDriveToken
        {
            get;
            set;
        }

        public string Office365Token
        {
            get;
            set;
        }

        public string GoogleDocsToken
        {
            get;
            set;
        }
    }
}
