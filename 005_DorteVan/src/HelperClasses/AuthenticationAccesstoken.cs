/*
 * Exchanges OAuth 2.0 authorization codes and refresh tokens for Google and LinkedIn access
 * tokens, keeps them on the MainFrame control and saves them in the per-user document
 * configuration, and reads a LinkedIn profile to find a company name. GetAccessToken builds a
 * form-encoded body and sends it through GoogleWebRequest, which reads the reply through
 * WebResponseGet. The JSON reply is parsed with Newtonsoft.Json and copied onto MainFrame, and
 * SetDocumentConfigAccessToken then saves it. GetLinkedinCompanyname calls LinkedinWebRequest,
 * loads the XML reply into a DataSet and follows the person, positions, position and company
 * tables by their link columns. The MainFrame passed to the constructor is the state that all of
 * these methods share.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Data;
using System.Xml;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    class AuthenticationAccesstoken
    {
        /// <summary>
        /// Holds the token and company-name properties that GetAccessToken and
        /// GetLinkedinCompanyname write and that the SetDocumentConfig methods copy into
        /// DocUserConfig.
        /// </summary>
        private MainFrame MainFrameControl;

        public AuthenticationAccesstoken(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
        }

        /// <summary>
        /// Sends one request and returns the whole response body as a string. For GET, HeaderData
        /// becomes the Authorization header. For POST, postData is sent as a form-urlencoded body
        /// and HeaderData is ignored. Any other method gets neither. GetAccessToken also uses this
        /// method for the LinkedIn token endpoint, because that endpoint expects a form body as
        /// well.
        /// </summary>
        public string GoogleWebRequest(string method, string url, string postData, string HeaderData)
        {
            string responseValue = "";

            try
            {
                HttpWebRequest webRequest = null;
                StreamWriter requestWriter = null;
                webRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = method.ToString();
                // With Expect100Continue off, the body is sent at once instead of after waiting
                // for a 100 Continue reply from the server.
                webRequest.ServicePoint.Expect100Continue = false;
                if (method == "GET")
                {
                    webRequest.Headers.Add("Authorization", HeaderData);
                }
                if (method == "POST")
                {
                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    //POST the data.
                    requestWriter = new StreamWriter(webRequest.GetRequestStream());
                    // Write errors are only logged here and are not rethrown, so the method still
                    // goes on to read a response.
                    try
                    {
                        requestWriter.Write(postData);
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("GoogleWebRequest Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                    }
                    finally
                    {
                        // Closing the writer also closes the request stream, which finishes the
                        // body. The response is read only after this point.
                        requestWriter.Close();
                        requestWriter = null;
                    }
                }

                // On a non-success status, GetResponse throws inside WebResponseGet, and the catch
                // below logs that exception and passes it on to the caller.
                responseValue = WebResponseGet(webRequest);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GoogleWebRequest Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                throw;
            }

            return responseValue;
        }

        /// <summary>
        /// Works like GoogleWebRequest, with two differences. POST bodies are sent as
        /// application/xml, and no Authorization header is added for GET, so a token has to travel
        /// in the url, as GetLinkedinCompanyname does with oauth2_access_token.
        /// </summary>
        public string LinkedinWebRequest(string method, string url, string postData, string HeaderData)
        {
            string responseValue = "";

            try
            {
                HttpWebRequest webRequest = null;
                StreamWriter requestWriter = null;
                webRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = method.ToString();
                webRequest.ServicePoint.Expect100Continue = false;

                if (method == "POST")
                {
                    webRequest.ContentType = "application/xml";
                    //POST the data.
                    requestWriter = new StreamWriter(webRequest.GetRequestStream());
                    try
                    {
                        requestWriter.Write(postData);
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("LinkedinWebRequest Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                    }
                    finally
                    {
                        requestWriter.Close();
                        requestWriter = null;
                    }
                }

                responseValue = WebResponseGet(webRequest);
                // An empty body is replaced by the name of the status code, for example "Created"
                // for 201, so the caller still gets a non-empty result.
                if (responseValue == string.Empty)
                {
                    HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                    responseValue = response.StatusCode.ToString();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("LinkedinWebRequest Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                throw;
            }
            return responseValue;
        }


        /// <summary>
        /// AuthpinType selects the flow. "Google" and "Linkedin" exchange an authorization code
        /// held in Authpin, while "ReauthenticateGoogle" treats Authpin as a refresh token. The
        /// method returns the new access token. It returns string.Empty for an unknown type, an
        /// empty reply, an empty token or any exception; exceptions are logged and not rethrown.
        /// </summary>
        public string GetAccessToken(string Authpin, string AuthpinType)
        {
            try
            {
                if (AuthpinType == "Google")
                {
                    // urn:ietf:wg:oauth:2.0:oob is Google's out-of-band redirect value for
                    // installed applications. It must match the redirect used when the code was
                    // issued, or the exchange is refused.
                    string postData = "grant_type=authorization_code" +
                                                        "&code=" + Authpin +
                                                        "&client_id=YOUR_GOOGLE_CLIENT_ID" +
                                                        "&client_secret=YOUR_GOOGLE_CLIENT_SECRET" +
                                                        "&redirect_uri=urn:ietf:wg:oauth:2.0:oob";

                    string responseValue = GoogleWebRequest("POST", "https://accounts.google.com/o/oauth2/token", postData, string.Empty);

                    if (responseValue.Length > 0)
                    {
                        new FenroDorJsonConnector("");
                        // The reply is parsed into a JSON object whose fields are read as dynamic
                        // members, so a wrong field name only fails at run time, inside the
                        // surrounding try.
                        dynamic accesstokenresult = Newtonsoft.Json.JsonConvert.DeserializeObject(responseValue);

                        if (accesstokenresult.access_token != "")
                        {
                            // The code exchange stores both tokens. The refresh token kept here is
                            // the kind of value the ReauthenticateGoogle branch expects as
                            // Authpin.
                            MainFrameControl.Google_AccessToken = accesstokenresult.access_token;
                            MainFrameControl.Google_RefreshToken = accesstokenresult.refresh_token;
                            // Saves all three token properties from MainFrame, not only the ones
                            // just set, so a stale LinkedIn token is written again unchanged.
                            SetDocumentConfigAccessToken();
                            return accesstokenresult.access_token;
                        }
                    }
                }
                else if (AuthpinType == "Linkedin")
                {
                    // The redirect uri is derived from the current domain name and must equal the
                    // one sent when the user obtained the code.
                    string postData = "grant_type=authorization_code" +
                                                "&code=" + Authpin +
                                                "&client_id=YOUR_LINKEDIN_CLIENT_ID" +
                                                "&client_secret=YOUR_LINKEDIN_CLIENT_SECRET" +
                                                "&redirect_uri=" + SeldaTra.Helper.GetLinedinRedirectURI(MainFrameControl.Getdomainname());

                    // This call goes through GoogleWebRequest because LinkedinWebRequest would
                    // label the form body as XML.
                    string responseValue = GoogleWebRequest("POST", "https://www.linkedin.com/uas/oauth2/accessToken", postData, string.Empty);

                    if (responseValue.Length > 0)
                    {
                        new FenroDorJsonConnector("");
                        dynamic accesstokenresult = Newtonsoft.Json.JsonConvert.DeserializeObject(responseValue);

                        if (accesstokenresult.access_token != "")
                        {
                            MainFrameControl.Linkedin_AccessToken = accesstokenresult.access_token;
                            SetDocumentConfigAccessToken();
                            return accesstokenresult.access_token;
                        }
                    }

                }
                else if (AuthpinType == "ReauthenticateGoogle")
                {
                    // The refresh flow sends no redirect_uri. Only Google_AccessToken is updated
                    // from its reply, so the stored refresh token stays as it was.
                    string postData = "grant_type=refresh_token" +

                                            "&refresh_token=" + Authpin +

                                            "&client_id=YOUR_GOOGLE_CLIENT_ID" +

                                            "&client_secret=YOUR_GOOGLE_CLIENT_SECRET";

                    string responseValue = GoogleWebRequest("POST", "https://accounts.google.com/o/oauth2/token", postData, string.Empty);

                    if (responseValue.Length > 0)
                    {
                        new FenroDorJsonConnector("");
                        dynamic accesstokenresult = Newtonsoft.Json.JsonConvert.DeserializeObject(responseValue);

                        if (accesstokenresult.access_token != "")
                        {
                            MainFrameControl.Google_AccessToken = accesstokenresult.access_token;
                            SetDocumentConfigAccessToken();
                            return accesstokenresult.access_token;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetAccessToken Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return string.Empty;
        }

        /// <summary>
        /// Fetches the profile as XML and stores the company name found for the first person row.
        /// That value goes onto MainFrame and into DocUserConfig. Errors are logged and not
        /// rethrown; if one occurs before the store, the previous name is left in place.
        /// </summary>
        public void GetLinkedinCompanyname(string AccessToken)
        {
            try
            {
                string responseValue = LinkedinWebRequest("GET", "https://api.linkedin.com/v1/people/~:(id,first-name,last-name,industry,positions:(company:(id,name)))?oauth2_access_token=" + AccessToken, string.Empty, string.Empty);

                XmlTextReader reader = new XmlTextReader(new StringReader(responseValue));  //read string using XMLTextReader object
                // Prohibiting DTDs makes the reader throw on any document type declaration, and
                // the catch below logs that.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.Read();

                DataSet ds = new DataSet();
                // With XmlReadMode.Auto, ReadXml infers one table per nested element and adds
                // generated link columns such as person_id and positions_id, which the loops below
                // match on. For example, person, positions, position and company nested in that
                // order become four tables, where each company row's position_id equals its parent
                // position row's position_id.
                ds.ReadXml(reader, XmlReadMode.Auto);

                if (ds != null)
                {
                    if (ds.Tables["person"] != null)
                    {
                        DataTable _position = null;
                        DataTable _positions = null;
                        DataTable _company = null;
                        DataTable _person = ds.Tables["person"];
                        if (ds.Tables["position"] != null)
                        {
                            _position = ds.Tables["position"];
                        }
                        if (ds.Tables["positions"] != null)
                        {
                            _positions = ds.Tables["positions"];
                        }

                        if (ds.Tables["company"] != null)
                        {
                            _company = ds.Tables["company"];
                        }


                        // Only the first person row is handled, because the break after the store
                        // ends the loop.
                        for (int p = 0; p < _person.Rows.Count; p++)
                        {

                            string _person_id = _person.Rows[p]["person_id"].ToString();
                            string _positions_id = "";
                            string _position_id = "";
                            string companyname = "";



                            if (_positions != null)
                            {
                                if (_person_id != null && _person_id != "")
                                {
                                    // Finds the positions element that belongs to this person; the
                                    // first matching row wins.
                                    for (int s = 0; s < _positions.Rows.Count; s++)
                                    {
                                        if (_positions.Rows[s]["person_id"] != null)
                                        {
                                            if (_positions.Rows[s]["person_id"].ToString() == _person_id.ToString())
                                            {
                                                _positions_id = _positions.Rows[s]["positions_id"].ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (_position != null)
                            {
                                if (_positions_id != null && _positions_id != "")
                                {
                                    // Takes the first position under that positions element, so
                                    // the name found is the company of the first listed position
                                    // only.
                                    for (int i = 0; i < _position.Rows.Count; i++)
                                    {
                                        if (_position.Rows[i]["positions_id"] != null)
                                        {
                                            if (_position.Rows[i]["positions_id"].ToString() == _positions_id.ToString())
                                            {
                                                _position_id = _position.Rows[i]["position_id"].ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }


                            if (_company != null)
                            {
                                if (_position_id != null && _position_id != "")
                                {
                                    // If any step of the chain finds no match, companyname stays
                                    // empty.
                                    for (int j = 0; j < _company.Rows.Count; j++)
                                    {
                                        if (_company.Rows[j]["position_id"] != null)
                                        {
                                            if (_company.Rows[j]["position_id"].ToString() == _position_id.ToString())
                                            {
                                                if (_company.Rows[j]["name"] != null)
                                                {
                                                    companyname = _company.Rows[j]["name"].ToString();
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // The name is stored even when it is empty, so an unmatched profile
                            // overwrites a previously saved name.
                            this.MainFrameControl.Linkedin_CompanyName = companyname;
                            this.SetDocumentConfigCompanyName();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetLinkedinCompanyname Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Copies the two Google tokens and the LinkedIn token from MainFrame into
        /// DocUserConfig.document and saves. A failed save is only logged, so GetAccessToken still
        /// returns the new token.
        /// </summary>
        public void SetDocumentConfigAccessToken()
        {
            try
            {
                DocUserConfig.document.Google_AccessToken = this.MainFrameControl.Google_AccessToken;
                DocUserConfig.document.Google_RefreshToken = this.MainFrameControl.Google_RefreshToken;

                DocUserConfig.document.Linkedin_AccessToken = this.MainFrameControl.Linkedin_AccessToken;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetDocumentConfigAccessToken Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies only the LinkedIn company name into DocUserConfig.document and saves it. Errors
        /// are logged and not rethrown.
        /// </summary>
        public void SetDocumentConfigCompanyName()
        {
            try
            {
                DocUserConfig.document.Linkedin_CompanyName = this.MainFrameControl.Linkedin_CompanyName;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetDocumentConfigCompanyName Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns the open response stream rather than a string, so the caller must read it and
        /// close it. An exception whose message contains "Not Found", such as the WebException for
        /// a 404 reply, is rethrown. Any other exception is logged and the method returns null.
        /// </summary>
        public Stream GoogleWebRequest_image(string method, string url, string postData, string HeaderData)
        {
            Stream responseValue = null;

            try
            {
                HttpWebRequest webRequest = null;
                webRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
                webRequest.Method = method.ToString();
                webRequest.ServicePoint.Expect100Continue = false;
                // As in GoogleWebRequest, HeaderData is added only for GET. postData is not sent
                // for any method.
                if (method == "GET")
                {
                    webRequest.Headers.Add("Authorization", HeaderData);
                }
                responseValue = WebResponseGet_googleimage(webRequest);
            }
            catch (Exception ex)
            {
                if (ex.Message != null && ex.Message.ToString().Contains("Not Found"))
                {
                    throw;
                }
                SeldaTra.Helper.WriteToLogFile("GoogleWebRequest_image Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                responseValue = null;
            }
            return responseValue;
        }

        public Stream WebResponseGet_googleimage(HttpWebRequest webRequest)
        {
            Stream responseValue = null;

            try
            {
                // The response object itself is not kept, so closing the returned stream is what
                // releases the connection.
                responseValue = webRequest.GetResponse().GetResponseStream();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("AuthenticationAccessToken.cs - WebResponseGet_googleimage - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
                throw;
            }
            return responseValue;
        }

        /// <summary>
        /// Reads the whole body with a StreamReader and returns it as a string. Exceptions are
        /// logged with their stack trace and rethrown to the calling request method.
        /// </summary>
        public string WebResponseGet(HttpWebRequest webRequest)
        {
            StreamReader stream = null;
            string responseValue = "";
            try
            {
                stream = new StreamReader(webRequest.GetResponse().GetResponseStream());
                responseValue = stream.ReadToEnd();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("AuthenticationAccessToken.cs - WebResponseGet - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
                throw;
            }
            finally
            {
                // The closes run only when a response was obtained. GetResponse then returns that
                // same response, so a failed request is not sent again here.
                if (stream != null)
                {
                    // Closes the response stream directly as well as through the reader that wraps
                    // it.
                    webRequest.GetResponse().GetResponseStream().Close();
                    stream.Close();
                    stream = null;
                }
            }
            return responseValue;
        }
    }
}
