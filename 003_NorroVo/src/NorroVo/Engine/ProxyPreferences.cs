using Microsoft.Win32;

namespace NorroVo.Engine
{
    public static class ProxyPreferences
    {
        /// <summary>
        /// Proxy is used only when this exactly equals
        /// ProxyPreferencesTypes.ManualProxy.ToString().
        /// </summary>
        public static string IsNoProxySelected { get; set; }
        public static string ProxyServerPort { get; set; }
        public static string ProxyServerUrl { get; set; }
        public static string ProxyUserName { get; set; }
        public static string ProxyUserPassword { get; set; }
    }

    /// <summary>
    /// The proxy modes the client stores as text in isNoProxySelected.
    /// </summary>
    public enum ProxyPreferencesTypes
    {
        NoProxy,
        InternetProxy,
        ManualProxy
    }
}
