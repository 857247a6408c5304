/*
 * Runs an OAuth authorization-code sign-in against the Microsoft Live login service inside a
 * WinForms WebBrowser. The constructor builds the authorize URL that the browser opens and a token
 * URL that still lacks its code. GetToken starts the navigation. IsValidResponse inspects the URL
 * of a navigation event; once it finds a code, it sends a GET to the token URL plus that code and
 * pulls the access and refresh tokens out of the reply text. A denial message in the URL closes
 * the parent window instead.
 */
using SeldaTra;
using System;
using System.Windows.Forms;

namespace OfficeConnectUI
{
    class SkyDriveAuthentication : RepositoryAuthenticate
    {
        #region Fields
        /// <summary>
        /// Token endpoint URL ending in "code=", so the authorization code can be appended
        /// directly.
        /// </summary>
        public string serverAuthUrl;
        public string secretToken = string.Empty;
        public string code = string.Empty;
        public string refreshToken = string.Empty;
        #endregion
        #region Constructors
        public SkyDriveAuthentication(string clientID, string secretKey)
        {
            this.repositoryType = SeldaTra.RepositoryType.MANGOSITEMSSKYDRIVE;

            this.serverUrl = "https://oauth.live.com/authorize?client_id=" +
                clientID + "&scope=wl.signin%20wl.photos%20wl.contacts_photos%20wl.skydrive%20wl.basic%20wl.skydrive_update%20wl.offline_access&response_type=code&redirect_uri=https%3a%2f%2foauth.live.com%2fdesktop";
            this.serverAuthUrl = "https://login.live.com/oauth20_token.srf?client_id=" +
                clientID + "&client_secret=" + secretKey + "&grant_type=authorization_code&redirect_uri=https%3a%2f%2foauth.live.com%2fdesktop&code=";

            this.responseToken = string.Empty;

            // accessToken holds the client ID here, not a token; the token itself ends up in
            // responseToken.
            this.accessToken = clientID;
            this.secretToken = secretKey;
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
            int index = -1;
            string returnURL = e.Url.ToString();

            if (returnURL.Contains("code="))
            {
                index = returnURL.IndexOf("code=");
                if (index > -1)
                {
                    //Extracting authorization code from the return url
                    code = returnURL.Substring(index + 5);

                    if (code.Contains("&"))
                    {
                        code = code.Substring(0, code.IndexOf("&"));
                    }
                    #region Fetching Access Token Request
                    string strResponseAccess = string.Empty;
                    bool blnIsError = false;
                    SoldaFen objFile = new SoldaFen(string.Empty, this.serverAuthUrl + code);

                    objFile.GetResponse("GET", string.Empty, out strResponseAccess, out blnIsError);
                    if (blnIsError == false)
                    {
                        if (strResponseAccess != string.Empty)
                        {
                            //Extracting token value form access_token
                            if (strResponseAccess.Contains("access_token\":\""))
                            {
                                index = strResponseAccess.IndexOf("access_token\":\"");
                                if (index > -1)
                                {
                                    // The offset 15 skips the key with its quote-colon-quote; in
                                    // {"access_token":"xyz",...} the rest is then cut at the
                                    // closing quote, leaving xyz.
                                    responseToken = strResponseAccess.Substring(index + 15);

                                    if (responseToken.Contains("\""))
                                    {
                                        responseToken = responseToken.Substring(0, responseToken.IndexOf("\""));
                                    }
                                }
                            }

                            if (strResponseAccess.Contains("refresh_token\":\""))
                            {
                                index = strResponseAccess.IndexOf("refresh_token\":\"");
                                if (index > -1)
                                {
                                    // The offset 16 is the length of the refresh_token key with
                                    // its quote-colon-quote; the value is cut the same way as the
                                    // access token.
                                    refreshToken = strResponseAccess.Substring(index + 16);

                                    if (refreshToken.Contains("\""))
                                    {
                                        refreshToken = refreshToken.Substring(0, refreshToken.IndexOf("\""));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // An error with empty text shows nothing, and both tokens keep their
                        // earlier values.
                        if (strResponseAccess != string.Empty)
                        {
                            ErrorMessageWindow objErrorMessageWindow = new ErrorMessageWindow();
                            Helper.CreateModalDialog(objErrorMessageWindow);
                            objErrorMessageWindow.ErrorMessage = strResponseAccess;
                            objErrorMessageWindow.Title = "Error";
                            objErrorMessageWindow.SetImageProperty("ERROR");
                            objErrorMessageWindow.ShowDialog();
                        }
                    }
                    #endregion 

                    // True is returned whenever a code was found, even if the token request failed
                    // or no token was found in the reply.
                    returnVal = true;
                }
            }
            else if (returnURL.Contains("The user has denied access to the scopes requested by the client application."))
            {
                if (parentWindow != null)
                {
                    parentWindow.Close();
                }
            }

            return returnVal;
        }
        #endregion
    }
}
