/*
 * Wraps a single Settings instance that is created with its defaults when the config is
 * constructed. Its one method copies a full set of proxy and credential values into that instance
 * in a single call.
 */
namespace SeldaTra
{
    public class SettingsConfig
    {
        public SettingsConfig()
        {
            MOCSettings = new Settings(); 
        }

        public Settings MOCSettings
        {
            get;
            set;
        }

        #region Methods
        /// <summary>
        /// Assigns all twelve arguments to their matching MOCSettings properties without checks,
        /// overwriting earlier values even with null. It writes to whatever instance MOCSettings
        /// holds at call time, so replacing MOCSettings afterwards discards these values, and a
        /// null MOCSettings makes the first assignment throw.
        /// </summary>
        public void AddProxySettings(string pstrCredentialConfiguration, string pstrHTTPProxy, int pintHTTPProxyPort,
                                     bool pblnEnableProxyAuth, string pstrUserName, string pstrPassword, string pstrSSLProxy,
                                     int pintSSLProxyPort, string pstrSocksProxy, int lintSocksProxyPort, string pstrNoProxyHost, bool pblnUseProxyForSSL)
        {
            MOCSettings.CredentialConfiguration = pstrCredentialConfiguration;
            MOCSettings.HTTPProxy = pstrHTTPProxy;
            MOCSettings.HTTPProxyPort = pintHTTPProxyPort;
            MOCSettings.SSLProxy = pstrSSLProxy;
            MOCSettings.SSLProxyPort = pintSSLProxyPort;
            MOCSettings.SocksProxy = pstrSocksProxy;
            MOCSettings.SocksProxyPort = lintSocksProxyPort;
            MOCSettings.NoProxyHost = pstrNoProxyHost;
            MOCSettings.EnableProxyAuth = pblnEnableProxyAuth;
            MOCSettings.UserName = pstrUserName;
            MOCSettings.Password = pstrPassword;
            MOCSettings.UseProxyForSSL= pblnUseProxyForSSL;
        }
        #endregion
    }
}
