/*
 * Signs in by loading serverUrl in a WinForms WebBrowser, then reading the FedAuth cookie stored
 * for that URL through WinINet and keeping it as the response token. GetToken starts the
 * navigation. IsValidResponse, given a navigation event, looks up the cookie through GetCookie and
 * reports success once a non-empty value exists.
 */
using SeldaTra;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace OfficeConnectUI
{
    class Office365Authentication : RepositoryAuthenticate
    {
        /// <summary>
        /// Lets InternetGetCookieEx return cookies marked HttpOnly, which it otherwise leaves out.
        /// </summary>
        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;


        [DllImport("wininet.dll", EntryPoint = "InternetGetCookieEx", SetLastError = true)]
        private static extern bool InternetGetCookieEx(
      string url,
      string cookieName,
      StringBuilder cookieData,
      ref int size,
      Int32 flags,
      IntPtr pReserved);

        private static string GetCookie(string url, string cookieName)
        {
            int datasize = 512;
            StringBuilder cookieData = new StringBuilder(datasize);
            // The first try uses a 512-character buffer; if it fails, the retry below uses
            // whatever size the call wrote back into datasize.
            if (!InternetGetCookieEx(url, cookieName, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                // A negative size cannot size a StringBuilder, so the lookup gives up and returns
                // null instead.
                if (datasize < 0) return null;
                // Allocate stringbuilder large enough to hold the cookie
                cookieData = new StringBuilder(datasize);
                // The retry passes the same cookie name, so it reads only the cookie asked for.
                if (!InternetGetCookieEx(url, cookieName, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero)) return null;
            }
            return cookieData.ToString();
        }

        #region Constructors
        public Office365Authentication(string serverUrl)
        {
            this.repositoryType = SeldaTra.RepositoryType.MANGOSITEMSOL365;
            this.serverUrl = serverUrl;
            this.responseToken = string.Empty;
            this.accessToken = string.Empty;
        }
        #endregion

        #region Methods

        public override void GetToken(WebBrowser browserControl)
        {
            browserControl.Navigate(this.serverUrl);
        }

        public override bool IsValidResponse(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            bool returnVal = false;

            // Both handler arguments are ignored and only the cookie store is checked, so any
            // navigation after sign-in can succeed.
            string authorizationCode = GetCookie(this.serverUrl, "FedAuth");

            if (!string.IsNullOrEmpty(authorizationCode))
            {
                this.responseToken = authorizationCode;
                returnVal = true;
            }

            return returnVal;
        }
        #endregion
    }
}
