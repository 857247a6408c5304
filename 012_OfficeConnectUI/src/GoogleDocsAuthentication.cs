/*
 * Runs the Google Drive authorization-code sign-in inside an embedded browser. The constructor
 * builds a consent URL asking for Drive scope with offline access and a forced approval prompt,
 * and GetToken navigates to it. IsValidResponse examines each completed navigation. Once the
 * redirect carries a code, it posts that code with the client ID, secret and redirect URI to the
 * token endpoint, then cuts the access and refresh tokens out of the reply by text search.
 * accessToken holds the client ID and responseToken holds the token that is obtained.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SeldaTra;

namespace OfficeConnectUI
{
    class GoogleDocsAuthentication : RepositoryAuthenticate
    {
        public string secretToken = string.Empty;
        /// <summary>
        /// This must equal the redirect URI sent in the consent URL, because the token request
        /// repeats it.
        /// </summary>
        public string redirectURL = string.Empty;
        public string code = string.Empty;
        public string refreshToken = string.Empty;

        public GoogleDocsAuthentication(string pstrClientID, string pstrClientSecretKey, string pstrGoogleDriveRedirectURL)
        {
            repositoryType = RepositoryType.OAUTH_GOOGLEDOCS;
            redirectURL = pstrGoogleDriveRedirectURL;
            // A random value is passed as the state value; the client secret stays out of the browser URL.
            serverUrl = string.Format("https://accounts.google.com/o/oauth2/auth?client_id={0}&approval_prompt=force&state={1}&scope=https://www.googleapis.com/auth/drive&access_type=offline&response_type=code&redirect_uri={2}", pstrClientID, Guid.NewGuid().ToString("N"), pstrGoogleDriveRedirectURL);
            responseToken = string.Empty;
            accessToken = pstrClientID; //client ID acquired form www.code.google.com
            secretToken = pstrClientSecretKey; //client Secret key from www.code.google.com

        }

        public override void GetToken(WebBrowser browserControl)
        {
            browserControl.Navigate(serverUrl);
        }

        public override Boolean IsValidResponse(Object sender, WebBrowserNavigatedEventArgs e)
        {
            Boolean retVal = false;
            string targetUrl = e.Url.ToString();

            // Only matches a code that comes after another query value; the value after "&code="
            // is taken up to a following '&'.
            if (targetUrl.Contains("&code="))
            {
                int startIndex = targetUrl.IndexOf("&code=");
                if (startIndex > -1)
                {
                    // 6 is the length of "&code=", so ...?state=x&code=abc&scope=y yields abc.
                    code = targetUrl.Substring(startIndex + 6);
                    if (code.Contains("&"))
                        code = code.Substring(0, code.IndexOf("&"));

                    string responseOfEachCall = string.Empty;
                    bool isError = false;

                    // In the exchange step, a form POST goes to the token endpoint. The result
                    // text and error flag come back through out parameters.
                    SoldaFen objSoldaFen = new SoldaFen(string.Empty, "https://www.googleapis.com/oauth2/v4/token");
                    string strPostData = "grant_type=authorization_code&code=" + code + "&client_id=" + accessToken + "&client_secret=" + secretToken + "&redirect_uri=" + redirectURL;
                    objSoldaFen.GetResponse("POST", strPostData, out responseOfEachCall, out isError, null);
                    if (!isError)
                    {
                        if (responseOfEachCall != string.Empty)
                        {
                            // The pattern expects a space after the colon, as in "access_token":
                            // ". 17 is the pattern's length, so the substring starts at the token,
                            // and it is cut at the next quote.
                            if (responseOfEachCall.Contains("\"access_token\": \""))
                            {
                                startIndex = responseOfEachCall.IndexOf("\"access_token\": \"");
                                if (startIndex > -1)
                                {
                                    responseToken = responseOfEachCall.Substring((startIndex + 17));

                                    if (responseToken.Contains("\""))
                                        responseToken = responseToken.Substring(0, responseToken.IndexOf("\""));
                                }

                            }
                            // The refresh token is cut out the same way, with a pattern length of
                            // 18. If it is absent, refreshToken keeps its earlier value.
                            if (responseOfEachCall.Contains("\"refresh_token\": \""))
                            {
                                startIndex = responseOfEachCall.IndexOf("\"refresh_token\": \"");
                                if (startIndex > -1)
                                {
                                    refreshToken = responseOfEachCall.Substring((startIndex + 18));

                                    if (refreshToken.Contains("\""))
                                        refreshToken = refreshToken.Substring(0, refreshToken.IndexOf("\""));
                                }

                            }

                        }
                    }
                    else
                    {
                        // Error text from a failed exchange is shown in a modal dialog kept out of
                        // the taskbar.
                        if (responseOfEachCall != string.Empty)
                        {
                            ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                            lobjErrorMessageWindow.ShowInTaskbar = false;
                            lobjErrorMessageWindow.ErrorMessage = responseOfEachCall;
                            lobjErrorMessageWindow.Title = "Error";
                            lobjErrorMessageWindow.SetImageProperty("ERROR");
                            lobjErrorMessageWindow.ShowDialog();
                        }
                    }
                    // true is returned as soon as a code was parsed, whatever the exchange result.
                    retVal = true;
                }
            }
            else if (targetUrl.Contains("The user has denied access to the scopes requested by the client application."))
            {
                if (parentWindow != null)
                    parentWindow.Close();
            }

            return retVal;
        }
    }
}
