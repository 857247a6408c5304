/*
 * Runs the Box authorization-code sign-in inside an embedded browser. GetToken opens the authorize
 * URL built by the constructor, and IsValidResponse is handed each completed navigation. When a
 * navigated URL carries a code= value, the code, client ID and secret are posted to the token
 * endpoint, and the access and refresh tokens are cut out of the reply text. The base-class
 * accessToken field holds the client ID here, not a token, and the token that is obtained goes to
 * responseToken. If the URL carries a denial message, parentWindow is closed instead.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SeldaTra;

namespace OfficeConnectUI
{
    class BoxAuthentication : RepositoryAuthenticate
    {
        public string serverAuthUrl;
        public string secretToken = string.Empty;
        public string code = string.Empty;
        public string refreshToken = string.Empty;

        public BoxAuthentication(string clientID, string secretKey, string pserverURL)
        {
            repositoryType = RepositoryType.OAUTH_DROPBOX;
            string pserverURLNew = pserverURL;

            if (!pserverURLNew.StartsWith("http"))
                pserverURLNew = "https://" + pserverURL;
            // serverUrl is the page GetToken navigates to. The redirect URI points back at the
            // server's service settings page.
            serverUrl = string.Format("https://www.box.com/api/oauth2/authorize?client_id={0}&response_type=code&redirect_uri={1}/user/settings/services/update?provider=Box.Net", clientID, pserverURLNew);

            responseToken = string.Empty;
            accessToken = clientID; //Box.Net s client ID
            secretToken = secretKey; //Box.Net s secret key
        }

        public override void GetToken(WebBrowser browserControl)
        {
            browserControl.Navigate(serverUrl);
        }

        public override Boolean IsValidResponse(Object sender, WebBrowserNavigatedEventArgs e)
        {
            Boolean retVal = false;
            int startIndex = -1;
            String targetUrl = e.Url.ToString();
            // Any navigation without code= returns false. The code is read from just after the
            // first "code=" (offset 5 is its length) up to the next '&' or the end of the URL, so
            // ...?code=abc&state=x gives abc.
            if (targetUrl.Contains("code="))
            {
                startIndex = targetUrl.IndexOf("code=");
                if (startIndex > -1)
                {
                    code = targetUrl.Substring(startIndex + 5);
                    if (code.Contains("&"))
                        code = code.Substring(0, code.IndexOf("&"));


                    string responseOfEachCall = string.Empty;
                    bool isError = false;
                    // The code is exchanged at the token endpoint as form-style POST data. The
                    // response text and the error flag come back through out parameters.
                    SoldaFen objSoldaFen = new SoldaFen(string.Empty, "https://www.box.com/api/oauth2/token/");
                    string strPostData = "grant_type=authorization_code&code=" + code + "&client_id=" + accessToken + "&client_secret=" + secretToken;
                    objSoldaFen.GetResponse("POST", strPostData, out responseOfEachCall, out isError, null);
                    if (!isError)
                    {
                        if (responseOfEachCall != string.Empty)
                        {
                            // Tokens are found by plain text search, not JSON parsing. 15 is the
                            // length of access_token":" so the substring starts at the value, and
                            // it is then cut at the closing quote. The pattern only matches when
                            // there is no space after the colon.
                            if (responseOfEachCall.Contains("access_token\":\""))
                            {
                                startIndex = responseOfEachCall.IndexOf("access_token\":\"");
                                if (startIndex > -1)
                                {
                                    responseToken = responseOfEachCall.Substring((startIndex + 15));

                                    if (responseToken.Contains("\""))
                                        responseToken = responseToken.Substring(0, responseToken.IndexOf("\""));
                                }
                            }
                            // The refresh token is cut out the same way, and 16 is the length of
                            // refresh_token":". If the pattern is absent, refreshToken keeps its
                            // earlier value, which starts out empty.
                            if (responseOfEachCall.Contains("refresh_token\":\""))
                            {
                                startIndex = responseOfEachCall.IndexOf("refresh_token\":\"");
                                if (startIndex > -1)
                                {
                                    refreshToken = responseOfEachCall.Substring((startIndex + 16));

                                    if (refreshToken.Contains("\""))
                                        refreshToken = refreshToken.Substring(0, refreshToken.IndexOf("\""));
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the call fails, any returned text is shown in a modal error dialog.
                        // Empty error text shows nothing.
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
                    // This is set whenever a code was parsed, even if the exchange failed or no
                    // token was found. A true result therefore does not by itself mean
                    // responseToken was filled.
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
