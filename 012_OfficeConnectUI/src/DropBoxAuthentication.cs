/*
 * Runs an OAuth 1.0 sign-in against the Dropbox API, with HMAC-SHA1 signatures built by OAuthBase.
 * GetToken fetches a request token and its secret, keeps them in temptoken and tempSecretToken,
 * and sends the browser to the authorize page with that token. IsValidResponse waits for the
 * browser to reach the authorize or home page. It then signs an access_token request with the
 * consumer key and secret plus the stored request token pair, and stores the results in
 * responseToken and secretResponseToken. GetToken must therefore run first. Both methods close
 * parentWindow when the server call fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using SeldaTra;

namespace OfficeConnectUI
{
    class DropBoxAuthentication : RepositoryAuthenticate
    {
        /// <summary>
        /// This is the consumer secret. Together with accessToken, which holds the app key, it
        /// signs both requests.
        /// </summary>
        public string secretToken;
        /// <summary>
        /// This is the request token from the first step. It is sent as oauth_token on the
        /// authorize page and again in the access-token call.
        /// </summary>
        private string temptoken;
        /// <summary>
        /// This is the request token secret. It is used as the token secret when signing the
        /// access-token request.
        /// </summary>
        private string tempSecretToken;
        /// <summary>
        /// This is the access token secret from the final exchange. The access token itself goes to
        /// responseToken.
        /// </summary>
        public string secretResponseToken = string.Empty;

        public DropBoxAuthentication(string appkey, string appSecretKey)
        {
            repositoryType = RepositoryType.OAUTH_DROPBOX;
            serverUrl = "https://api.dropbox.com/1/oauth/";
            responseToken = string.Empty;
            accessToken = appkey;
            secretToken = appSecretKey;
        }

        public override void GetToken(WebBrowser browserControl)
        {
            try
            {
                // The first step is a signed GET with an empty token and an empty token secret.
                Uri uri = new Uri(serverUrl + "request_token");

                OAuthBase objOauthBase = new OAuthBase();
                string nonce = objOauthBase.GenerateNonce();
                string timeStamp = objOauthBase.GenerateTimeStamp();
                string parameters;
                string normalizedUrl;

                //Creating a SIngature Base with all the parameters and operation required
                string signature = objOauthBase.GenerateSignature(uri, accessToken, secretToken, string.Empty, string.Empty, "GET", timeStamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out parameters);
                // The signature is percent-escaped and then HTML-encoded before it goes into the
                // query string.
                signature = WebUtility.HtmlEncode(Uri.EscapeDataString(signature));

                //url with the GET operation html code
                StringBuilder url = new StringBuilder(uri.ToString());
                // Parameters go in the query string. The timestamp and nonce must be the same ones
                // passed to GenerateSignature, or the signature would not match the request.
                url.AppendFormat("?oauth_consumer_key={0}&", accessToken);
                url.AppendFormat("oauth_nonce={0}&", nonce);
                url.AppendFormat("oauth_timestamp={0}&", timeStamp);
                url.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
                url.AppendFormat("oauth_version={0}&", "1.0");
                url.AppendFormat("oauth_signature={0}", signature);

                String requestResult;
                Boolean isError;

                SoldaFen objSoldaFen = new SoldaFen(string.Empty, url.ToString());

                //get the response of request api  from server
                objSoldaFen.GetResponse("GET", "", out requestResult, out isError, null);
                if (!isError)
                {
                    string result = requestResult;

                    // The reply is split on '&' and read by position. The first pair gives the
                    // token secret and the second gives the token, each taken from after its '='.
                    // For example, a reply a=s&b=t gives tempSecretToken s and temptoken t.
                    string[] resultArr = result.Split(new[] { '&' });

                    //After getting the request token proceeding with user authentication process i.e getting the access token

                    if (resultArr.Length > 0)
                    {
                        string token = resultArr[1].Substring(resultArr[1].IndexOf('=') + 1);
                        temptoken = token;

                        tempSecretToken = resultArr[0].Substring(resultArr[0].IndexOf('=') + 1);

                        //creating URL with request token obtained
                        result = string.Format("oauth_token={0}", token);
                        // Only the request token goes to the authorize page. The user signs in
                        // there, and the browser's later navigations reach IsValidResponse.
                        String strURL = serverUrl + "authorize?" + result;
                        //navigate the user to get the access token
                        browserControl.Navigate(strURL);
                    }
                }
                else
                {
                    // Any server error text is shown modally through Helper.CreateModalDialog. The
                    // sign-in window is closed whether or not text was shown.
                    if (requestResult != string.Empty)
                    {
                        ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                        Helper.CreateModalDialog(lobjErrorMessageWindow);
                        lobjErrorMessageWindow.ErrorMessage = requestResult;
                        lobjErrorMessageWindow.Title = "Error";
                        lobjErrorMessageWindow.SetImageProperty("ERROR");
                        lobjErrorMessageWindow.ShowDialog();
                    }
                    if (parentWindow != null) parentWindow.Close();
                }
            }
            catch (Exception)
            {
                // Any exception, such as one from a reply with too few pairs, just closes the
                // sign-in window. Nothing is shown or logged.
                if (parentWindow != null) parentWindow.Close();
            }
        }

        public override Boolean IsValidResponse(Object sender, WebBrowserNavigatedEventArgs e)
        {
            Boolean retVal = false;
            string targetUrl = e.Url.ToString();

            // Only exact matches to these two URLs start the exchange, and every other navigation
            // returns false. A trailing slash or query string would not match.
            if (targetUrl == "https://www.dropbox.com/1/oauth/authorize" || targetUrl == "https://www.dropbox.com/home")
            {

                // This call is signed with the request token pair that GetToken stored. If
                // GetToken never ran, those fields are still unset.
                Uri uri2 = new Uri("https://api.dropbox.com/1/oauth/access_token");

                OAuthBase objOauthBase = new OAuthBase();
                string nonce = objOauthBase.GenerateNonce();
                string timeStamp = objOauthBase.GenerateTimeStamp();
                string parameters;
                string normalizedUrl;

                //Creating a SIngature Base with all the parameters and operation required
                string Csignature = objOauthBase.GenerateSignature(uri2, accessToken, secretToken, temptoken, tempSecretToken, "POST", timeStamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out parameters);
                // Unlike the first step, the signature now covers the request token and its
                // secret, and the request is a POST.
                Csignature = WebUtility.HtmlEncode(Uri.EscapeDataString(Csignature));

                StringBuilder url2 = new StringBuilder(uri2.ToString());
                url2.AppendFormat("?oauth_consumer_key={0}&", accessToken);
                // oauth_token carries the request token that the user approved in the browser.
                url2.AppendFormat("oauth_token={0}&", temptoken);
                url2.AppendFormat("oauth_nonce={0}&", nonce);
                url2.AppendFormat("oauth_timestamp={0}&", timeStamp);
                url2.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
                url2.AppendFormat("oauth_version={0}&", "1.0");
                url2.AppendFormat("oauth_signature={0}", Csignature);

                String strRequestResult = string.Empty;
                Boolean isError = false;

                SoldaFen objSoldaFen = new SoldaFen(string.Empty, url2.ToString());

                //get the response of request api from server
                objSoldaFen.GetResponse("POST", "", out strRequestResult, out isError, null);
                if (!isError)
                {
                    string result = strRequestResult;
                    // This uses the same positional split as GetToken: the first pair gives the
                    // secret and the second gives the access token.
                    string[] resultArr = result.Split(new[] { '&' });
                    if (resultArr.Length > 0)
                    {
                        responseToken = resultArr[1].Substring(resultArr[1].IndexOf('=') + 1);
                        secretResponseToken = resultArr[0].Substring(resultArr[0].IndexOf('=') + 1);

                        // This is set only when the POST succeeded and the reply was split.
                        retVal = true;

                    }
                }
                else
                {
                    // A failed exchange closes the sign-in window and returns false, without
                    // showing a message.
                    if (parentWindow != null)
                        parentWindow.Close();
                }
            }

            return retVal;
        }
    }
}
