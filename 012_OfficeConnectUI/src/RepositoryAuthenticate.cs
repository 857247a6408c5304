/*
 * Defines the contract for browser sign-in flows. GetToken starts navigation in a WebBrowser, and
 * IsValidResponse inspects each completed navigation, returning true when it accepts the response.
 */
using System;
using SeldaTra;
using System.Windows.Forms;


namespace OfficeConnectUI
{
    public abstract class RepositoryAuthenticate
    {
        public RepositoryType repositoryType;
        public string serverUrl;
        public string responseToken;
        public string accessToken;
        public BrowserAuthentication parentWindow;


        public abstract void GetToken(WebBrowser browserControl);

        public abstract Boolean IsValidResponse(Object sender, WebBrowserNavigatedEventArgs e);

    }
}
