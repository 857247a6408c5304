using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using SeldaTra;
using System.IO.Compression;
using System.Net.Security;
using System.Windows.Forms;

namespace JSONConnector
{
    /// <summary>
    /// This call handles all exception in SoldaFen
    /// </summary>
    public class SoldaFenWrapper
    {
        #region Attributes
        private string mstrServerURL;

        private string mstrRequestURL;

        private bool mblnIsTimerRequest;

        public static bool mblnIsNetWorkConnected = false;

        public static bool mblnIsOnlineMode = false;

        #endregion

        public FenroDorJsonConnector mobjConnector;

        public string mstrFormName = string.Empty;

        public bool isRepositoryCall;

        public string mstrContentType = "application/x-www-form-urlencoded";

        #region Constructors

        /// <summary>
        /// Constructor with ServerURL RequestURL
        /// </summary>
        /// <param name="pstrServerURL">Server URL where the request will be made</param>
        /// <param name="pstrRequestURL">RequestURL to Server</param>
        /// <param name="pblnIsTimerRequest">bool value indicating whether the request is a timerRequest </param>
        public SoldaFenWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            string lstrURL = pstrServerURL;
            bool lblnIsHttp = true;
            #region HTTPS Change
            if (!lstrURL.ToLower().StartsWith("http://"))
            {
                //It means URL don't starts with http:// and https://
                //So we should first check if it is HTTPS and enable it.

                if (!lstrURL.ToLower().StartsWith("https://"))
                {
                    lblnIsHttp = false;
                }
            }
            else
            {
                lblnIsHttp = true;

                //by default http will be converted into https
                if (lstrURL.ToLower().StartsWith("http://"))
                {
                    lstrURL = lstrURL.Replace("http://", "https://");
                }
            }
            if (!lblnIsHttp)
            {
                lstrURL = "https://" + pstrServerURL;
            }
            #endregion

            this.ServerURL = lstrURL;
            lstrURL = pstrRequestURL;
            lblnIsHttp = true;
            #region HTTPS Change

            if (!lstrURL.ToLower().StartsWith("http://"))
            {
                //It means URL don't starts with http:// and https://
                //So we should first check if it is HTTPS and enable it.

                if (!lstrURL.ToLower().StartsWith("https://"))
                {
                    lblnIsHttp = false;
                }
            }
            else
            {
                lblnIsHttp = true;

                //by default http will be converted into https
                if (lstrURL.ToLower().StartsWith("http://"))
                {
                    lstrURL = lstrURL.Replace("http://", "https://");
                }
            }
            if (!lblnIsHttp)
            {
                lstrURL = "https://" + pstrRequestURL;
            }
            #endregion
            this.RequestURL = lstrURL;
            this.mblnIsTimerRequest = pblnIsTimerRequest;
        }

        /// <summary>
        /// Constructor with ServerURL RequestURL
        /// </summary>
        /// <param name="pstrServerURL">Server URL where the request will be made</param>
        /// <param name="pstrRequestURL">RequestURL to Server</param>
        public SoldaFenWrapper(FenroDorJsonConnector pobjConnector, bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            this.mobjConnector = pobjConnector;
            string lstrURL = pstrServerURL;
            bool lblnIsHttp = true;
            #region HTTPS Change
            if (!lstrURL.ToLower().StartsWith("http://"))
            {
                //It means URL don't starts with http:// and https://
                //So we should first check if it is HTTPS and enable it.

                if (!lstrURL.ToLower().StartsWith("https://"))
                {
                    lblnIsHttp = false;
                }
            }
            else
            {
                lblnIsHttp = true;

                //by default http will be converted into https
                if (lstrURL.ToLower().StartsWith("http://"))
                {
                    lstrURL = lstrURL.Replace("http://", "https://");
                }
            }
            if (!lblnIsHttp)
            {
                lstrURL = "https://" + pstrServerURL;
            }
            #endregion

            this.ServerURL = lstrURL;
            lstrURL = pstrRequestURL;
            lblnIsHttp = true;
            #region HTTPS Change
            if (!lstrURL.ToLower().StartsWith("http://"))
            {
                //It means URL don't starts with http:// and https://
                //So we should first check if it is HTTPS and enable it.

                if (!lstrURL.ToLower().StartsWith("https://"))
                {
                    lblnIsHttp = false;
                }
            }
            else
            {
                lblnIsHttp = true;

                //by default http will be converted into https
                if (lstrURL.ToLower().StartsWith("http://"))
                {
                    lstrURL = lstrURL.Replace("http://", "https://");
                }
            }
            if (!lblnIsHttp)
            {
                lstrURL = "https://" + pstrRequestURL;
            }
            #endregion
            this.RequestURL = lstrURL;
            this.mblnIsTimerRequest = pblnIsTimerRequest;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and Sets Server URL to which the request will be made
        /// </summary>
        public string ServerURL
        {
            get
            {
                return this.mstrServerURL;
            }
            set
            {
                this.mstrServerURL = value;
            }
        }

        public string FromName { get; set; }

        /// <summary>
        /// Gets and Sets Request URL to Server
        /// </summary>
        public string RequestURL
        {
            get
            {
                return this.mstrRequestURL;
            }
            set
            {
                this.mstrRequestURL = value;
            }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Wrapper method for the GetResponse call to server in SoldaFen class
        /// </summary>
        /// <param name="pstrRequestMethod">Request Method - GET / POST</param>
        /// <param name="pstrRequestText">Request Method</param>
        /// <param name="pstrResponse"></param>
        /// <returns></returns>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie, out string pserverError, bool isRetry = false)
        {
            pserverError = string.Empty;
            SoldaFen lobjWebRequest;
            string lstrResponse = string.Empty;
            try
            {
                // Both static flags must be true; when offline, only a "coauthor_end" call still
                // goes out, always form-encoded.
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    lobjWebRequest = new SoldaFen(this.mstrServerURL, this.mstrRequestURL, this.mobjConnector);
                    return lobjWebRequest.GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out lstrResponse, this.mstrContentType);
                }
                else if (mblnIsNetWorkConnected && !mblnIsOnlineMode && this.mstrRequestURL.Trim().Contains("coauthor_end"))
                {
                    lobjWebRequest = new SoldaFen(this.mstrServerURL, this.mstrRequestURL, this.mobjConnector);
                    return lobjWebRequest.GetResponse(pstrRequestMethod, pstrRequestText, ref  pstrCookie, out lstrResponse, "application/x-www-form-urlencoded");
                }
                else
                {
                    // Offline calls return an empty string with no error set.
                    return string.Empty;
                }
            }
            catch (WebException e)
            {
                Helper.WriteToLogFile("GetResponse Ex_::" + e.Status + "::" + this.mstrRequestURL, LoggingLevel.MED);
                pserverError = e.Status.ToString();
                if (e.Status == WebExceptionStatus.ConnectFailure)
                {
                    pserverError = "SOCKETFORBIDDEN";
                    // The inner exception may be null for a connect failure, and then this line
                    // throws a NullReferenceException out of this catch.
                    lstrResponse = e.InnerException.Message;
                }
                else if (e.Response != null && ((HttpWebResponse)e.Response).StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // A 401 starts one fresh login and one retry; isRetry stops a loop and
                    // repository calls are never retried.
                    if (!isRepositoryCall && !isRetry && mobjConnector != null)
                    {
                        isRetry = true;
                        Constants.COOKIE = mobjConnector.ReAuthenticate(true);
                        if (Constants.COOKIE != string.Empty)
                            Constants.SESSION_ID = Constants.COOKIE.Split('=')[1];
                        if (Constants.COOKIE != string.Empty)
                        {
                            pstrCookie = Constants.COOKIE;
                            return GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out pserverError, isRetry);
                        }
                        else
                        {
                            // "Login Error" is not reported while a new login is already running.
                            if (!FenroDorJsonConnector.isInReauthenticationProcess)
                                lstrResponse = "Login Error";
                        }
                    }
                }
                else if (e.Response != null && ((HttpWebResponse)e.Response).StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    Helper.WriteToLogFile("GetResponse ::Forbidden", LoggingLevel.MED, null, false);
                    // The server's Error-Message header is shown in preference to the stock text
                    // when present.
                    lstrResponse = e.Response.Headers["Error-Message"] != null ? e.Response.Headers["Error-Message"].ToString() : "403: Forbidden";
                }
                else if (e.Response != null && ((HttpWebResponse)e.Response).StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    Helper.WriteToLogFile("GetResponse ::InternalServerError", LoggingLevel.MED, null, false);
                    lstrResponse = e.Response.Headers["Error-Message"] != null ? e.Response.Headers["Error-Message"].ToString() : "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.yourcompany.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                }
                else if (mblnIsNetWorkConnected && !mblnIsTimerRequest && this.mstrFormName == string.Empty)
                {
                    Helper.WriteToLogFile("GetResponse ::Else", LoggingLevel.MED, null, false);
                    if (e.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("Request canceled. Please try again.", "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (e.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        pserverError = "SERVERTIMEOUT";
                    }
                    else if (e.Message.Contains("(40418)"))
                    {
                        pserverError = "Folder does not exists on the web any more due to merge.";
                    }
                    else if (e.Message.Contains("(40419)"))
                    {
                        pserverError = "Folder does not exists on the web any more due to delete.";
                    }
                    else if (e.Message.Contains("(404)"))
                    {
                        pserverError = "404NOTFOUND";
                    }
                }

                return lstrResponse;
            }
            catch (System.Exception e)
            {
                // Errors other than WebException come back as the message text, and the caller
                // can't tell it from a real response.
                lstrResponse = e.Message;
                Helper.WriteToLogFile("GetResponse Ex_::lstrResponse::" + lstrResponse, LoggingLevel.MED);
                return lstrResponse;
            }
        }



        /// <summary>
        /// Wrapper method for the GetResponseStream call to server
        /// </summary>
        /// <param name="pstrRequestMethod"></param>
        /// <param name="pstrRequestText"></param>
        /// <param name="pstrCookie"></param>
        /// <param name="pintStatus"></param>
        /// <param name="plngContentLength"></param>
        /// <returns></returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int lintCurrentVersion = -1;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out lintCurrentVersion, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Wrapper method for the GetResponseStream call to server
        /// </summary>
        /// <param name="pstrRequestMethod"></param>
        /// <param name="pstrRequestText"></param>
        /// <param name="pstrCookie"></param>
        /// <param name="pintStatus"></param>
        /// <param name="pstrResponse"></param>
        /// <param name="plngContentLength"></param>
        /// <returns></returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngContentLength)
        {
            SoldaFen lobjWebRequest;
            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    lobjWebRequest = new SoldaFen(this.mstrServerURL, this.mstrRequestURL, this.mobjConnector);
                    return lobjWebRequest.GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength);

                }
                else
                {
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    plngContentLength = 0;

                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);

                }
            }
            catch (WebException e)
            {
                // A user's cancel is rethrown as is; every other WebException is also rethrown,
                // after the out values are reset.
                if (mblnIsNetWorkConnected && !this.mblnIsTimerRequest && e.Status.ToString().ToUpper() == "REQUESTCANCELED")
                {
                    throw;
                }
                else
                {
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    plngContentLength = 0;
                    if (e.Response != null)
                    {
                        throw;
                    }
                    else
                    {
                        throw;
                    }
                }

            }
        }

        /// <summary>
        /// Wrapper method for the FileUpload
        /// </summary>
        /// <param name="file">Path of the file to be uploaded</param>
        /// <param name="paramName">Parameter name for that file at the server 
        /// side. For .NET uses, enter ‘file’</param>
        /// <param name="contentType">MIME Content-Type of the file, examples 
        /// are
        /// image/jpeg or application/octet-stream</param>
        /// <param name="cookie">Set-Cookie: string returned from an ASP.NET login 
        /// page</param>
        /// <returns>Text returned from Web Server</returns>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            string serverResponse = string.Empty;
            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    SoldaFen lobjWebRequest = new SoldaFen(this.mstrServerURL, this.mstrRequestURL, this.mobjConnector);
                    // serverResponse gets the error text from SoldaFen before an exception
                    // reaches the catch below.
                    return lobjWebRequest.HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, pstrCookie, ref serverResponse, ref pobjBackgroundWorker);
                }
                else
                {
                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
            }
            catch (System.Net.WebException)
            {
                if (mblnIsNetWorkConnected && !this.mblnIsTimerRequest)
                {
                    // Checks run in upper case, so the "Operation Cancelled" message matches
                    // "OPERATION CANCELLED".
                    if (serverResponse.ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("An unknown error has occurred. The file " + pstrHeaderFileName + "' could not be uploaded. Please try again",
                        "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (serverResponse.ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.",
                        "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    }
                    else if (serverResponse.ToUpper() == "OPERATION CANCELLED")
                    {
                        // A user cancel returns its message instead of throwing, and callers must
                        // check for this string.
                        return serverResponse;
                    }
                }
                throw;
            }
        }

        #endregion
    }
}
