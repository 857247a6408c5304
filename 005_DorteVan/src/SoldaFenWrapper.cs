/*
 * Lets the rest of the program share one request gateway. GetInstance creates the static instance
 * once and re-applies the connector, the timer flag and the https-normalised URLs on every fetch,
 * so the most recent caller decides where the next request goes. Direct calls build a fresh
 * SoldaFen each time and answer at once with text, a stream or an upload result; when the static
 * flags forbid the call they throw or return empty text. Queued calls copy the wrapper's loose
 * properties into a RequestData, place the request in the queue under a lock, and start the
 * worker. The worker hands each request to Process_Request, which either sends it or records why
 * not, and then to NotifyReponse, which post-processes login and upgrade replies before raising
 * the matching event.
 */
namespace DorteVan
{
    using SeldaTra;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
    using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
    using System.Windows;

    /// <summary>
    /// Wraps SoldaFen calls behind the network and online-mode flags. It maps WebException
    /// outcomes to error strings, and for asynchronous calls it keeps a queue drained by a single
    /// BackgroundWorker that raises one connector event per transaction type.
    /// </summary>
    public class SoldaFenWrapper
    {
        /// <summary>
        /// When true, the fallback error mapping in the catch blocks is skipped. Timer-driven calls
        /// therefore never show a message box and never get the SERVERTIMEOUT, 404NOTFOUND or
        /// folder codes. The value is overwritten by the three-argument constructor and by every
        /// setParameters call.
        /// </summary>
        private bool mblnIsTimerRequest;
        /// <summary>
        /// Passed to every SoldaFen this wrapper builds, and used by NotifyReponse as the JSON
        /// parser for login replies. The parameterless and three-argument constructors leave it
        /// null; only setParameters assigns it.
        /// </summary>
        public FenroDorJsonConnector mobjConnector;
        

        public int transactionType;
        /// <summary>
        /// When true, a 401 reply never triggers ReAuthenticate, in both the direct GetResponse
        /// path and the queued Process_Request path.
        /// </summary>
        public bool isRepositoryCall;

        /// <summary>
        /// Creates the single static instance lazily with the parameterless constructor and then
        /// always runs setParameters. Every caller therefore shares one queue and one worker, and
        /// each call replaces the connector, timer flag and URLs for all holders of the instance.
        /// Requests already queued are unaffected, because their SoldaFen was built from the values
        /// current at queue time. Example: two screens fetch the instance with different request
        /// URLs, and the next direct call from either screen uses the second URL.
        /// </summary>
        public static SoldaFenWrapper GetInstance(FenroDorJsonConnector pobjConnector, bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            if (_instance == null)
            {
                _instance = new SoldaFenWrapper();
            }
            _instance.setParameters(pobjConnector, pblnIsTimerRequest,pstrServerURL,pstrRequestURL);
            return _instance;
        } 
        
        /// <summary>
        /// Holds pending asynchronous requests and is also the lock object for every enqueue and
        /// dequeue. It stays null after the parameterless constructor until setParameters creates
        /// it.
        /// </summary>
        public Queue<SoldaFen> backgroundQueue;
        /// <summary>
        /// The single worker that drains backgroundQueue. Its DoWork and RunWorkerCompleted
        /// handlers are attached only where the queue is created, so repeated setParameters calls
        /// do not attach them twice.
        /// </summary>
        public BackgroundWorker backroundWorker;

        #region Request Parameters
        private string mstrServerURL;

        private string mstrRequestURL;

        /// <summary>
        /// A non-empty value turns off the fallback error mapping and the cancel message box in
        /// both GetResponse and Process_Request.
        /// </summary>
        public string mstrFormName = string.Empty;
        /// <summary>
        /// Content type used by GetResponse when online, and copied into every queued request. The
        /// coauthor_end offline path ignores it and always sends form-url-encoded.
        /// </summary>
        public string mstrContentType = "application/x-www-form-urlencoded";

        /// <summary>
        /// Backing field for GetInstance. Because it is static, one wrapper and one queue are
        /// shared across the process.
        /// </summary>
        private static SoldaFenWrapper _instance;

        #endregion

        /// <summary>
        /// Leaves the queue, the worker and the connector null. GetInstance relies on setParameters
        /// to create them before any queued call is made.
        /// </summary>
        public SoldaFenWrapper()
        {
        }

        /// <summary>
        /// Builds its own queue and worker and normalises both URLs, but never sets mobjConnector.
        /// Every SoldaFen created from such an instance is constructed with a null connector unless
        /// setParameters runs first.
        /// </summary>
        public SoldaFenWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            backgroundQueue = new Queue<SoldaFen>();
            backroundWorker = new BackgroundWorker();
            backroundWorker.DoWork += new DoWorkEventHandler(backroundWorker_DoWork);
            backroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);

            #region  ServerURL
            string lstrServerURL = pstrServerURL;
            bool lblnhttp = true;
            if (!lstrServerURL.ToLower().StartsWith("http://"))
            {
                if (!lstrServerURL.ToLower().StartsWith("https://"))
                {
                    lblnhttp = false;
                }
            }
            else
            {
                lblnhttp = true;
                if (lstrServerURL.ToLower().StartsWith("http://"))
                {
                    lstrServerURL = lstrServerURL.Replace("http://", "https://");
                }
            }

            if (!lblnhttp)
            {
                // The prefix is added to the original argument, which equals lstrServerURL on this
                // path because nothing was rewritten.
                lstrServerURL = "https://" + pstrServerURL;
            }
            ServerURL = lstrServerURL;
            #endregion

            #region RequestURL
            string lstrRequestURL = pstrRequestURL;
            bool lblnhttpr = true;
            if (!lstrRequestURL.ToLower().StartsWith("http://"))
            {
                if (!lstrRequestURL.ToLower().StartsWith("https://"))
                {
                    lblnhttpr = false;
                }
            }
            else
            {
                lblnhttpr = true;
                if (lstrRequestURL.ToLower().StartsWith("http://"))
                {
                    lstrRequestURL = lstrRequestURL.Replace("http://", "https://");
                }
            }

            if (!lblnhttpr)
            {
                lstrRequestURL = "https://" + pstrRequestURL;
            }
            RequestURL = lstrRequestURL;
            #endregion
            mblnIsTimerRequest = pblnIsTimerRequest;
        }

        /// <summary>
        /// Runs after DoWork returns. A request enqueued while the worker was still busy finds
        /// IsBusy true in RunBackgroundWorker and is not started there. This restart picks up
        /// anything left in the queue, including items left behind when DoWork stopped on an
        /// exception.
        /// </summary>
        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("Inside - mobjBackgroundWorker_RunWorkerCompleted");
            if (backgroundQueue.Count > 0)
            {
                RunBackgroundWorker();
            }
        }

        /// <summary>
        /// Called by GetInstance on every fetch. It creates the queue and the worker only the first
        /// time, then always overwrites the connector, both URLs and the timer flag, using the same
        /// https normalisation as the three-argument constructor.
        /// </summary>
        public void setParameters(FenroDorJsonConnector pobjConnector, bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL )
        {
            if (this.backgroundQueue == null)
            {
                this.backgroundQueue = new Queue<SoldaFen>();
                this.backroundWorker = new BackgroundWorker();
                backroundWorker.DoWork += new DoWorkEventHandler(backroundWorker_DoWork);
                backroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            }

            // Replaced unconditionally, even with null. SoldaFen objects already in the queue were
            // constructed with the earlier connector.
            this.mobjConnector = pobjConnector;
            #region  ServerURL
            string lstrServerURL = pstrServerURL;
            bool lblnhttp = true;
            if (!lstrServerURL.ToLower().StartsWith("http://"))
            {
                if (!lstrServerURL.ToLower().StartsWith("https://"))
                {
                    lblnhttp = false;
                }
            }
            else
            {
                lblnhttp = true;
                if (lstrServerURL.ToLower().StartsWith("http://"))
                {
                    lstrServerURL = lstrServerURL.Replace("http://", "https://");
                }
            }

            if (!lblnhttp)
            {
                lstrServerURL = "https://" + pstrServerURL;
            }
            ServerURL = lstrServerURL;
            #endregion

            #region RequestURL
            string lstrRequestURL = pstrRequestURL;
            bool lblnhttpr = true;
            if (!lstrRequestURL.ToLower().StartsWith("http://"))
            {
                if (!lstrRequestURL.ToLower().StartsWith("https://"))
                {
                    lblnhttpr = false;
                }
            }
            else
            {
                lblnhttpr = true;
                if (lstrRequestURL.ToLower().StartsWith("http://"))
                {
                    lstrRequestURL = lstrRequestURL.Replace("http://", "https://");
                }
            }

            if (!lblnhttpr)
            {
                lstrRequestURL = "https://" + pstrRequestURL;
            }
            RequestURL = lstrRequestURL;
            #endregion

            mblnIsTimerRequest = pblnIsTimerRequest;
        }

        /// <summary>
        /// Plain accessor. Assigning it directly skips the https normalisation applied by the
        /// constructor and by setParameters.
        /// </summary>
        public string ServerURL
        {
            get
            {
                return mstrServerURL;
            }
            set
            {
                mstrServerURL = value;
            }
        }

        public string FromName { get; set; }

        /// <summary>
        /// userID and password are copied into a queued request only for ETransLogin; no other
        /// transaction type carries them.
        /// </summary>
        public string userID { get; set; }

        /// <summary>
        /// FollowName and updateUI are copied into every queued request. Several types copy
        /// updateUI again, using the same value.
        /// </summary>
        public string FollowName { get; set; }

        public string password { get; set; }

        public bool updateUI { get; set; }

        /// <summary>
        /// associateObject and associateObject1 carry caller context through the queue so that the
        /// response handler can read it back. GetResponseUsingQueue decides which of the two
        /// travels, depending on the transaction type.
        /// </summary>
        public object associateObject { get; set; }

        public object associateObject1 { get; set; }

        /// <summary>
        /// The offset travels with the two feed-list types, with conversation messages and with
        /// invite responses. strUpdated_at travels only with the two feed-list types.
        /// </summary>
        public string strOffsetValue { get; set; }
        public string strUpdated_at { get; set; }

        /// <summary>
        /// Copied only for the two mark-as-read feed types.
        /// </summary>
        public string strFeedIDForMarkRead { get; set; }

        /// <summary>
        /// Copied only for ETransSharePermission.
        /// </summary>
        public string strattachmentIDForPermission { get; set; }

        /// <summary>
        /// Copied only for ETransSharePermissionWithRelativePath.
        /// </summary>
        public string strRelativePathForPermission { get; set; }

        /// <summary>
        /// Copied for ETransGetTeamAll, ETransSetUserState and ETransGetMLinkSingle.
        /// </summary>
        public bool ISSearchCall { get; set; }

        /// <summary>
        /// Copied only for ETransSetAddMemberSetting.
        /// </summary>
        public string addMemberSettingValue { get; set; }

        /// <summary>
        /// Its text controls the offline exception. If it contains coauthor_end, requests are still
        /// sent while the network flag is set but online mode is off. Assigning it here skips the
        /// https normalisation.
        /// </summary>
        public string RequestURL
        {
            get
            {
                return mstrRequestURL;
            }
            set
            {
                mstrRequestURL = value;
            }
        }
        /// <summary>
        /// Static and false by default, so until other code sets it every call is treated as
        /// disconnected. GetResponse returns empty, streams and uploads throw, and queued requests
        /// receive the generic help text as their error.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;

     
        /// <summary>
        /// Also static. When the network flag is true and this flag is false, only request URLs
        /// containing coauthor_end are sent.
        /// </summary>
        public static bool mblnIsOnlineMode = false;

        /// <summary>
        /// Synchronous call. It returns the server text from a new SoldaFen when the flags allow
        /// sending, and an empty string when they block it. On failure it returns a description and
        /// sets pserverError to a code. Example: a refused connection sets pserverError to
        /// 'SOCKETFORBIDDEN' and returns the inner exception message. A 403 with an Error-Message
        /// header returns that header text, and pserverError keeps the status name.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, out string pserverError, bool isRetry = false )
        {
            // Cleared first, so a successful or a blocked call always reports no error.
            pserverError = string.Empty;
            SoldaFen lmegRequest = null;
            // Passed as the out argument. On a WebException it holds whatever SoldaFen assigned
            // before failing, and the catch returns that text when no branch overwrites it.
            string lstrResponse = string.Empty;

            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    lmegRequest = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
                    // The caller receives the method's return value; the out string only matters
                    // if an exception is thrown.
                    return lmegRequest.GetResponse(pstrRequestMethod, pstrRequestText, out lstrResponse, mstrContentType);
                }
                else if (mblnIsNetWorkConnected && !mblnIsOnlineMode && mstrRequestURL.Trim().Contains("coauthor_end"))
                {
                    lmegRequest = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
                    // Offline exception for coauthor_end. The request is sent with a fixed
                    // form-url-encoded type, whatever mstrContentType holds.
                    return lmegRequest.GetResponse(pstrRequestMethod, pstrRequestText, out lstrResponse,"application/x-www-form-urlencoded");
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (WebException lobjWebException)
            {
                // The status is logged together with the request URL before any branch rewrites
                // pserverError, so the log keeps the raw status.
                Helper.WriteToLogFile("GetResponse ::" + lobjWebException.Status + "::" + mstrRequestURL, LoggingLevel.Exception);
                // The default code is the status name, for example 'Timeout' or 'ProtocolError'.
                // The branches below may replace it.
                pserverError = lobjWebException.Status.ToString();

                // The branches are tested in order and only the first match applies. The HTTP
                // status checks need a Response object, which is present only when the server
                // answered.
                if (lobjWebException.Status == WebExceptionStatus.ConnectFailure)
                {
                    pserverError = "SOCKETFORBIDDEN";
                    lstrResponse = lobjWebException.InnerException.Message;
                }
                else if ((lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Unauthorized))
                {
                        // Only the first 401 of a call re-authenticates. If the caller passed
                        // isRetry true, if this is a repository call, or if there is no connector,
                        // the caller gets the current response text back and pserverError stays
                        // the status name.
                        if (!isRepositoryCall && !isRetry && mobjConnector != null)
                        {
                            isRetry = true;
                            Helper.WriteToLogFile("Calling ReAuthenticate()----1", LoggingLevel.Debugging);
                            // Re-authentication only queues the relogin; the new cookie is set
                            // when its reply arrives. This call itself still returns an empty
                            // response.
                            mobjConnector.ReAuthenticate(lmegRequest, true);
                        }
                }
                else if (lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Forbidden)
                {
                    Helper.WriteToLogFile("GetResponse ::Forbidden", LoggingLevel.Exception);
                    // A server-supplied Error-Message header takes precedence over the generic 403
                    // text.
                    lstrResponse = lobjWebException.Response.Headers["Error-Message"] != null ? lobjWebException.Response.Headers["Error-Message"].ToString() : "403: Forbidden";
                }
                else if (lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.InternalServerError)
                {
                    Helper.WriteToLogFile("GetResponse ::InternalServerError", LoggingLevel.Exception);
                    // The 500 branch follows the same header rule. Without the header, the caller
                    // receives the long help text instead.
                    if (lobjWebException.Response.Headers["Error-Message"] != null)
                    {
                        lstrResponse = lobjWebException.Response.Headers["Error-Message"].ToString();
                    }
                    else
                    {
                        lstrResponse = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    }
                }

                else if (mblnIsNetWorkConnected && !mblnIsTimerRequest && mstrFormName == string.Empty)
                {
                    // Reached only for other failures while connected, not timer-driven and with
                    // no form name. Otherwise pserverError stays the status name and the returned
                    // text is left as it was.
                    Helper.WriteToLogFile("GetResponse ::Else", LoggingLevel.Exception);
                    if ((lobjWebException.Status).ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        // Shown on the thread running this call and blocks it until the user
                        // closes the box. pserverError remains 'RequestCanceled'.
                        System.Windows.Forms.MessageBox.Show("Request canceled. Please try again.", "Request Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if ((lobjWebException.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        // A timeout is reported as SERVERTIMEOUT, and the returned text is
                        // whatever lstrResponse already held.
                        pserverError = "SERVERTIMEOUT";
                    }
                    else if (lobjWebException.Message.Contains("(40418)"))
                    {
                        // These checks search the exception message for the code in parentheses,
                        // so they match only when the message carries that code.
                        pserverError = "Folder does not exists on the web any more due to merge.";
                    }
                    else if (lobjWebException.Message.Contains("(40419)"))
                    {
                        pserverError = "Folder does not exists on the web any more due to delete.";
                    }
                    else if (lobjWebException.Message.Contains("(404)"))
                    {
                        pserverError = "404NOTFOUND";
                    }
                }
                // Every WebException path ends here with a return; nothing is rethrown.
                return lstrResponse;
            }
            catch (Exception te)
            {
                // Any other exception becomes the returned text while pserverError stays empty. A
                // caller has to inspect the text as well as the error code.
                lstrResponse = te.Message;
                Helper.WriteToLogFile("GetResponse ::lstrResponse::" + lstrResponse, LoggingLevel.Exception, null, true);
                return lstrResponse;
            }
        }

        /// <summary>
        /// Overload that drops the current-version output. It has the same offline and error
        /// behaviour as the full overload.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int i2;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, out pintStatus, out i2, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Returns the response stream only when both flags are true. Any other state throws a
        /// WebException with status NameResolutionFailure, so callers must catch the exception
        /// instead of testing the result for null.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, out int pintCurrentVersion,
                                    ref string pstrResponse, out long plngContentLength)
        {
            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    SoldaFen lmegRequest = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
                    return lmegRequest.GetResponseStream(pstrRequestMethod, pstrRequestText, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength);
                }

                pintStatus = -1;
                pintCurrentVersion = -1;
                plngContentLength = (long)0;

                // Synthetic failure for the blocked case. It is caught below and rethrown, so
                // blocked calls and real network failures reach the caller the same way.
                throw new WebException("Network Error", new Exception("Network Failure"), System.Net.WebExceptionStatus.NameResolutionFailure, null);
            }
            catch (WebException ex)
            {
                // A canceled request, while connected and not timer-driven, is rethrown at once
                // and keeps whatever outputs SoldaFen set. Every other failure first resets the
                // outputs to -1, -1 and 0. Both paths rethrow the original exception.
                if (mblnIsNetWorkConnected && !mblnIsTimerRequest)
                {
                    if ((ex.Status).ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        throw;
                    }
                }
                pintStatus = -1;
                pintCurrentVersion = -1;
                plngContentLength = (long)0;

                throw;
            }
        }

        /// <summary>
        /// Uploads a file through SoldaFen. pstrResponse is filled by reference there, and the
        /// catch block inspects that value rather than the exception.
        /// </summary>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType,
                                    ref BackgroundWorker pobjBackgroundWorker)
        {
            // Stays empty unless SoldaFen writes to it. The blocked path therefore reaches the
            // catch with no text, matches no branch and rethrows.
            string pstrResponse = string.Empty;

            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    SoldaFen lmegRequest = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
                    // Returns SoldaFen's result directly. The caller's worker is passed by
                    // reference down to the upload.
                    return lmegRequest.HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, ref pstrResponse, ref pobjBackgroundWorker);
                }
                // The blocked case is raised here so it passes through the same catch as real
                // network errors.
                throw new WebException("Network Error", new Exception("Network Failure"), System.Net.WebExceptionStatus.NameResolutionFailure, null);
            }
            catch (WebException)
            {
                if (mblnIsNetWorkConnected && !mblnIsTimerRequest)
                {
                    // pstrResponse holds whatever SoldaFen wrote before failing. It is
                    // compared upper-cased, so only those exact words trigger a message.
                    if (pstrResponse.ToUpper() == "REQUESTCANCELED")
                    {
                        // The file name from pstrHeaderFileName is inserted into the text. The
                        // exception is still rethrown after the box is closed.
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file " + pstrHeaderFileName + "' could not be uploaded. Please try again", "Request Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if (pstrResponse.ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if (pstrResponse.ToUpper() == "OPERATION CANCELLED")
                    {
                        // The only failure path that returns normally: a cancelled upload hands
                        // back its text instead of throwing.
                        return pstrResponse;
                    }
                }
                // All remaining cases rethrow the original WebException with its stack trace
                // intact.
                throw;
            }
        }
        /// <summary>
        /// Used for asynchronous request only ie. Login, FileBrowser,MLink, FolderSyncList
        /// </summary>
        /// <param name="pstrRequestMethod"></param>
        /// <param name="pstrRequestText"></param>
        /// <param name="pserverError"></param>
        /// <param name="transactionType"></param>
        /// <param name="isRetry"></param>
        public void GetResponseUsingQueue(string pstrRequestMethod, string pstrRequestText, string pserverError, TransactionType transactionType,
            bool isRetry = false )
        {
            // Built now from the current URLs and connector, so later GetInstance calls that
            // change them do not affect this request.
            SoldaFen lmegRequest = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
            // RequestData is a snapshot of the wrapper's shared properties at this moment. Values
            // set on the wrapper after this call are not seen by the queued request.
            RequestData lobjRequestData = new RequestData();
            lobjRequestData.strRequestMethod = pstrRequestMethod;
            lobjRequestData.strRequestText = pstrRequestText;
            lobjRequestData.strContentType = mstrContentType;
            lobjRequestData.isRetry = isRetry;
            // The caller's error string is stored as the starting strServerError; Process_Request
            // may overwrite it.
            lobjRequestData.strServerError = pserverError;
            lobjRequestData.transactionType = transactionType;
            lobjRequestData.strFollowName = FollowName;
            lobjRequestData.updateUI = updateUI;

            lmegRequest.requestData = lobjRequestData;

            // Each block below copies only the properties that its type needs. A property not
            // copied for a type is missing from that RequestData, even if it is set on the
            // wrapper.
            if (transactionType == TransactionType.ETransLogin)
            {
                lobjRequestData.domainURL = mstrServerURL;
                lobjRequestData.userID = userID;
                lobjRequestData.password = password;
            }

            // Google login records only the server URL as its domain and carries no credentials.
            if (transactionType == TransactionType.ETransGoogleLogin)
            {
                lobjRequestData.domainURL = mstrServerURL;
            }
            if (transactionType == TransactionType.ETransNotificationFeedList || transactionType == TransactionType.ETransNotificationUnReadFeedList)
            {
                lobjRequestData.updateUI = updateUI;
                lobjRequestData.strOffsetValue = strOffsetValue;
                lobjRequestData.strUpdated_at = strUpdated_at;
            }

            if (transactionType == TransactionType.ETransMarkAsReadFeed || transactionType == TransactionType.ETransMarkAsReadFeedFromPopup)
            {
                lobjRequestData.strFeedIDForMarkRead = strFeedIDForMarkRead;
            }

            if (transactionType == TransactionType.ETransSharePermission)
            {
                lobjRequestData.strattachmentIDForPermission = strattachmentIDForPermission;
            }

            if (transactionType == TransactionType.ETransSharePermissionWithRelativePath)
            {
                lobjRequestData.strRelativePathForPermission = strRelativePathForPermission;
            }

            if (transactionType == TransactionType.ETransGetTeamAll)
            {
                lobjRequestData.ISSearchCall = ISSearchCall;
            }

            // added for collages view and group info
            if (transactionType == TransactionType.ETransGetTeamGroup || transactionType == TransactionType.ETransGetUserInfo ||
                transactionType == TransactionType.ETransGetUserInfoCS)
            {
                lobjRequestData.associateObject = associateObject;
                lobjRequestData.associateObject1 = associateObject1;
            }

            if (transactionType == TransactionType.ETransSetAddMemberSetting)
            {
                lobjRequestData.addMemberSettingValue = addMemberSettingValue;
            }

            // Unlink, new ad hoc conversation and document-info requests need only
            // associateObject.
            if (transactionType == TransactionType.ETransUnLinkSync ||
                transactionType == TransactionType.ETransStartNewAdhocConversation ||
                transactionType == TransactionType.ETransGetDocumetInfo)
            {
                lobjRequestData.associateObject = associateObject;
            }

            if (transactionType == TransactionType.ETransGetConversationMessages)
            {
                lobjRequestData.associateObject = associateObject;
                lobjRequestData.strOffsetValue = strOffsetValue;
            }

            if (transactionType == TransactionType.ETransUpgradeToEnterprise || transactionType == TransactionType.ETransGetConversationData)
            {
                lobjRequestData.associateObject = associateObject;
            }
            if (transactionType == TransactionType.ETransSetUserState || transactionType == TransactionType.ETransGetMLinkSingle)
            {
                lobjRequestData.updateUI = updateUI;
                lobjRequestData.ISSearchCall = ISSearchCall;
            }

            if (transactionType == TransactionType.ETransDeleteMessage)
            {
                lobjRequestData.associateObject = associateObject;
                lobjRequestData.associateObject1 = associateObject1;
            }

            // These acknowledgement and rich-text search types need only associateObject.
            if (transactionType == TransactionType.ETransAckMessageInitials || transactionType == TransactionType.ETransAckMessage || transactionType == TransactionType.ETransSendAckMessageReport || transactionType == TransactionType.ETransReceiveAckMessageReport || transactionType == TransactionType.ETransSearchColleagueListRichTextBoxScreen)
            {
                lobjRequestData.associateObject = associateObject;
            }

            if (transactionType == TransactionType.ETransInviteResponse)
            {
                lobjRequestData.strOffsetValue = strOffsetValue;
            }
            // Re-login carries the caller's associateObject and updateUI flag.
            if (transactionType == TransactionType.ETransReLogin)
            {
                lobjRequestData.associateObject = associateObject;
                lobjRequestData.updateUI = updateUI;
            }
            if (transactionType == TransactionType.ETransUpdateFeedSettings)
            {
                lobjRequestData.updateUI = updateUI;
            }

            try
            {
                // Insertion order rule: login, re-login and the follower, team-group and ad hoc
                // list requests go to the head of the queue, logout discards everything pending,
                // and all others are appended. Example: with [A, B] pending, a login L gives [L,
                // A, B], and a logout O after that gives [O].
                lock (this.backgroundQueue)
                {

                    if (transactionType == TransactionType.ETransLogin || transactionType == TransactionType.ETransReLogin ||
                        transactionType == TransactionType.ETransGetFollowerList || transactionType == TransactionType.ETransGetTeamGroupList ||
                        transactionType == TransactionType.ETransGetAdhocList)
                    {
                        // The queue is rebuilt through an array because Queue can only append. The
                        // earlier items keep their relative order behind the new request.
                        SoldaFen[] requests = backgroundQueue.ToArray();
                        backgroundQueue.Clear();
                        backgroundQueue.Enqueue(lmegRequest);
                        foreach (SoldaFen request in requests)
                        {
                            backgroundQueue.Enqueue(request);
                        }
                    }
                    else if (transactionType == TransactionType.ETransLogout)
                    {
                        // Requests discarded here are never processed and raise no response event.
                        backgroundQueue.Clear();
                        backgroundQueue.Enqueue(lmegRequest);
                    }
                    else
                    {
                        backgroundQueue.Enqueue(lmegRequest);
                    }

                }
            }
            catch (Exception)
            {
                // Failures inside the lock are logged and swallowed; the worker is still started
                // below.
                Helper.WriteToLogFile("FenroDorSyncHandler.AddListRequest():-Lock ", LoggingLevel.Exception, null, true);
            }
            finally
            {
                Helper.WriteToLogFileForLock("Released Lock AddListRequest backgroundQueue");
            }
            // Started outside the lock. If the worker is already running, the new item is taken by
            // the current loop or by the restart in RunWorkerCompleted.
            RunBackgroundWorker();
        }

        /// <summary>
        /// Starts the worker only when it is idle, because RunWorkerAsync throws while the worker
        /// is busy. Any exception is logged and not rethrown.
        /// </summary>
        public void RunBackgroundWorker()
        {
            try
            {
                if (!this.backroundWorker.IsBusy)
                {
                    this.backroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("RunBackgroundWorker :: " + lobjException.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so every response event raised through Process_Request and
        /// NotifyReponse fires off the UI thread. It takes one request at a time until it sees the
        /// queue empty.
        /// </summary>
        private void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Count is read outside the lock; only the dequeue itself runs under it.
                while (backgroundQueue.Count > 0)
                {
                    SoldaFen message = null;
                    lock (this.backgroundQueue)
                    {
                        try
                        {
                            message = this.backgroundQueue.Dequeue();
                        }
                        catch (Exception)
                        {
                            Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():-Lock ", LoggingLevel.Exception, null, true);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock backroundWorker_DoWork backgroundQueue");
                        }
                    }

                    // Queue items are processed only when logged in, except for login-related requests.
                    if (Constants.loggedInState == 1 || message.requestData.transactionType == TransactionType.ETransLogin || message.requestData.transactionType == TransactionType.ETransGoogleLogin ||
                        message.requestData.transactionType == TransactionType.ETransChangePassword || message.requestData.transactionType == TransactionType.ETransClientUpgrade)
                    {
                        // A request that fails the logged-in test above has already been dequeued,
                        // so it is dropped without any event.
                        Process_Request(message);                     
                    }
                }
            }
            catch (Exception te)
            {
                // An exception that escapes Process_Request ends the loop. The completed handler
                // then restarts the worker if items remain.
                Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():- " + te.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Sends one queued request and always finishes in NotifyReponse. A processed request
        /// therefore raises its event whether the call succeeded, was blocked or failed.
        /// </summary>
        private void Process_Request(SoldaFen message)
        {
            SoldaFen request = message;
                
            try
            {
                if (mblnIsNetWorkConnected && mblnIsOnlineMode)
                {
                    // GetResponseQueue receives the stored method, text, response and content type
                    // from the RequestData built at queue time. NotifyReponse then reads the
                    // outcome from requestData.
                    request.GetResponseQueue(request.requestData.strRequestMethod, request.requestData.strRequestText, request.requestData.strResponse, request.requestData.strContentType);
                }
                else if (mblnIsNetWorkConnected && !mblnIsOnlineMode)
                {
                    // Connected but offline: only a coauthor_end request is sent, and any other
                    // request goes to NotifyReponse with its queued data unchanged. The test reads
                    // the wrapper's current request URL, not the URL the request was queued with.
                    if (mstrRequestURL.Trim().Contains("coauthor_end"))
                    {
                        // For "coauthor_end" in offline mode, the queued request is replaced by a
                        // fresh one built from the wrapper's current URLs and connector, carrying
                        // the queued request's data. The event is then raised for that fresh request.
                        request = new SoldaFen(mstrServerURL, mstrRequestURL, mobjConnector);
                        request.requestData = message.requestData;
                        request.GetResponseQueue(request.requestData.strRequestMethod, request.requestData.strRequestText, request.requestData.strResponse, "application/x-www-form-urlencoded");
                    }
                }
                else
                {
                    // Not connected: the request is not sent, and the generic help text is stored
                    // as its server error.
                    request.requestData.strServerError = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                }
                // This call sits inside the try. An exception from NotifyReponse or from an event
                // handler therefore lands in the catches below, which call NotifyReponse again
                // with the error recorded.
                NotifyReponse(request);
            }
            catch (WebException lobjWebException)
            {
                Helper.WriteToLogFile("GetResponse ::" + lobjWebException.Status + "::" + mstrRequestURL, LoggingLevel.Exception, null, true);
                // Same mapping as GetResponse, but written into requestData so the response event
                // carries the result.
                request.requestData.strServerError = lobjWebException.Status.ToString();
                if (lobjWebException.Status == WebExceptionStatus.ConnectFailure)
                {
                    request.requestData.strServerError = "SOCKETFORBIDDEN";
                    request.requestData.strResponse = lobjWebException.InnerException.Message;
                }
                else if ((lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Unauthorized))
                {
                        // Re-authenticates at most once per request, because isRetry is stored on
                        // its RequestData. The queued request itself is handed to ReAuthenticate.
                        if (!isRepositoryCall && !request.requestData.isRetry && mobjConnector != null)
                        {
                            request.requestData.isRetry = true;
                            Helper.WriteToLogFile("Calling ReAuthenticate()----2", LoggingLevel.Debugging);
                            mobjConnector.ReAuthenticate(request, true);
                        }
                }
                else if (lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Forbidden)
                {
                    Helper.WriteToLogFile("GetResponse ::Forbidden", LoggingLevel.Exception);
                    request.requestData.strResponse = lobjWebException.Response.Headers["Error-Message"] != null ? lobjWebException.Response.Headers["Error-Message"].ToString() : "403: Forbidden";
                }
                else if (lobjWebException.Response != null && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.InternalServerError)
                {
                    Helper.WriteToLogFile("GetResponse ::InternalServerError", LoggingLevel.Exception);
                    if (lobjWebException.Response.Headers["Error-Message"] != null)
                    {
                        request.requestData.strResponse = lobjWebException.Response.Headers["Error-Message"].ToString();
                    }

                    else
                    {
                        request.requestData.strResponse = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    }
                }
                else if (mblnIsNetWorkConnected && !mblnIsTimerRequest && mstrFormName == string.Empty)
                {
                    // Same guards as GetResponse: only while connected, not timer-driven and with
                    // no form name.
                    Helper.WriteToLogFile("GetResponse ::Else", LoggingLevel.Exception);
                    if ((lobjWebException.Status).ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        // Runs on the worker thread and blocks it, and with it the rest of the
                        // queue, until the box is closed.
                        System.Windows.Forms.MessageBox.Show("Request canceled. Please try again.", "Request Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if ((lobjWebException.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        request.requestData.strServerError = "SERVERTIMEOUT";
                    }
                    else if (lobjWebException.Message.Contains("(40418)"))
                    {
                        request.requestData.strServerError = "Folder does not exists on the web any more due to merge.";
                    }
                    else if (lobjWebException.Message.Contains("(40419)"))
                    {
                        request.requestData.strServerError = "Folder does not exists on the web any more due to delete.";
                    }
                    else if (lobjWebException.Message.Contains("(404)"))
                    {
                        request.requestData.strServerError = "404NOTFOUND";
                    }
                }
                // Raised after the mapping, so handlers see the final error code and text.
                NotifyReponse(request);
            }
            catch (Exception te)
            {
                // The previous response is logged before the exception message replaces it.
                Helper.WriteToLogFile("GetResponse ::lstrResponse::" + request.requestData.strResponse, LoggingLevel.Exception, null, true);
                request.requestData.strResponse = te.Message;
                NotifyReponse(request);
            }
        }

        /// <summary>
        /// Selects the connector event for the request's transaction type and raises it on the
        /// request's own connector. Login, Google login, client upgrade and re-login first
        /// post-process the response. A type with no case in this switch raises no event. Login
        /// JSON is parsed with the wrapper's current mobjConnector, not the request's connector.
        /// </summary>
        public void NotifyReponse(SoldaFen lobjRequest)
        {
            switch (lobjRequest.requestData.transactionType)
            {
                case TransactionType.ETransLogin:
                    // An empty response skips the credential check and goes straight to parsing.
                    if (lobjRequest.requestData.strResponse != string.Empty)
                    {
                        if (lobjRequest.requestData.strResponse.Contains("AUTHENTICATION_ERROR") ||
                            lobjRequest.requestData.strResponse.Contains("DOMAIN_SUSPENDED") ||
                            lobjRequest.requestData.strResponse.Contains("ACCOUNT_SUSPENDED"))
                        {
                            // On the first attempt only, a credential or suspension error clears
                            // the shared cookie and session, stores the text on the connector,
                            // raises the invalid-credentials event and marks the request
                            // AUTHENTICATION_ERROR. A retried request keeps its text and is parsed
                            // below.
                            if (!lobjRequest.requestData.isRetry)
                            {
                                Constants.COOKIE = string.Empty;
                                Constants.SESSION_ID = string.Empty;
                                lobjRequest.mobjConnector.serverError = lobjRequest.requestData.strResponse;
                                InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                                lobjRequest.requestData.strServerError = "AUTHENTICATION_ERROR";
                            }
                        }
                    }

                    // A marked failure skips parsing and the cookie check and goes straight to the
                    // login event.
                    if (lobjRequest.requestData.strServerError != "AUTHENTICATION_ERROR")
                    {
                        // The connector is used here only as a JSON parser. A null DataSet leaves
                        // the response unchanged.
                        DataSet loginDS = mobjConnector.GetDataSetFromJSON(lobjRequest.requestData.strResponse);
                        if (loginDS != null)
                        {
                            if (loginDS.Tables.Contains("error"))
                            {
                                // Only the first row of the error table is read, and a missing
                                // column contributes an empty string. Example: error_code E12 with
                                // message 'Bad password' gives 'E12‡Bad password'. A table with
                                // only a message column gives '‡' followed by the message.
                                DataTable lRespTable = loginDS.Tables["error"];
                                string lstrErrorCode = string.Empty;
                                if (lRespTable.Columns.Contains("error_code"))
                                {
                                    lstrErrorCode = lRespTable.Rows[0]["error_code"].ToString();
                                }

                                string lstrErrorMessage = string.Empty;
                                if (lRespTable.Columns.Contains("message"))
                                {
                                    lstrErrorMessage = lRespTable.Rows[0]["message"].ToString();
                                }

                                lobjRequest.requestData.strResponse = lstrErrorCode + "‡" + lstrErrorMessage;
                            }
                        }

                        // When a cookie is present, a fresh connector asks the server whether
                        // authentication holds. Any reply other than OK, in any letter case, turns
                        // the response into 'Login Failed', unless the cookie contains
                        // IP_NOT_ALLOWED or DESKTOP_NOT_ALLOWED. This overrides any error text
                        // built above.
                        if (Constants.COOKIE.Trim() != string.Empty)
                        {
                            FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(mstrServerURL);
                            string lstrStatus = lobjConnector.GetServerResponseForAuthenticate(mstrServerURL.Trim());
                            if (lstrStatus.ToUpper() != "OK" &&
                                !Constants.COOKIE.Contains("IP_NOT_ALLOWED") &&
                                !Constants.COOKIE.Contains("DESKTOP_NOT_ALLOWED"))
                            {
                                Helper.WriteToLogFile("NotifyReponse ETransLogin::Login Failed", LoggingLevel.Exception);
                                lobjRequest.requestData.strResponse = "Login Failed";
                            }
                        }

                    }
                    // Raised for every login outcome, including AUTHENTICATION_ERROR.
                    lobjRequest.mobjConnector.RaiseLoginResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGoogleLogin:
                    {
                        // Differs from Login in three ways: ACCOUNT_SUSPENDED is not checked, the
                        // cookie and session are not cleared, and parsing and the cookie check
                        // still run after AUTHENTICATION_ERROR is marked.
                        if (lobjRequest.requestData.strResponse != string.Empty)
                        {
                            if (lobjRequest.requestData.strResponse.Contains("AUTHENTICATION_ERROR") ||
                                lobjRequest.requestData.strResponse.Contains("DOMAIN_SUSPENDED"))
                            {
                                if (!lobjRequest.requestData.isRetry)
                                {
                                    InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                                    lobjRequest.requestData.strServerError = "AUTHENTICATION_ERROR";
                                }
                            }
                        }

                        DataSet loginDS = mobjConnector.GetDataSetFromJSON(lobjRequest.requestData.strResponse);
                        if (loginDS != null)
                        {
                            if (loginDS.Tables.Contains("error"))
                            {
                                DataTable lRespTable = loginDS.Tables["error"];
                                string lstrErrorCode = string.Empty;
                                if (lRespTable.Columns.Contains("error_code"))
                                {
                                    lstrErrorCode = lRespTable.Rows[0]["error_code"].ToString();
                                }

                                string lstrErrorMessage = string.Empty;
                                if (lRespTable.Columns.Contains("message"))
                                {
                                    lstrErrorMessage = lRespTable.Rows[0]["message"].ToString();
                                }

                                lobjRequest.requestData.strResponse = lstrErrorCode + "‡" + lstrErrorMessage;
                            }
                        }

                        if (Constants.COOKIE.Trim() != string.Empty)
                        {
                            FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(mstrServerURL);
                            string lstrStatus = lobjConnector.GetServerResponseForAuthenticate(mstrServerURL.Trim());
                            if (lstrStatus.ToUpper() != "OK" &&
                                !Constants.COOKIE.Contains("IP_NOT_ALLOWED") &&
                                !Constants.COOKIE.Contains("DESKTOP_NOT_ALLOWED"))
                            {
                                Helper.WriteToLogFile("NotifyReponse ETransGoogleLogin::Login Failed", LoggingLevel.Exception);
                                lobjRequest.requestData.strResponse = "Login Failed";
                            }
                        }
                        // Raised for every outcome, like the login event.
                        lobjRequest.mobjConnector.RaiseGoogleAuthLoginResponseEvent(lobjRequest);
                        break;
                    }
                // Most remaining cases only forward the request to the connector event named for
                // the type, with requestData unchanged.
                case TransactionType.ETransNotificationFeedList:
                    lobjRequest.mobjConnector.RaiseNotificationFeedListResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransNotificationUnReadFeedList:
                    lobjRequest.mobjConnector.RaiseNotificationUnReadFeedListResponseEvent(lobjRequest);
                    break;
                // Client upgrade is one of the types DoWork processes even while logged out.
                case TransactionType.ETransClientUpgrade:

                    #region ClientUpgrade

                    // Client-upgrade replies are parsed as XML, not JSON. A blank response skips
                    // parsing, and the event is raised with the version fields left as they were.
                    if (lobjRequest.requestData.strResponse.Trim() != string.Empty)
                    {
                        string lstrClientResponse = lobjRequest.requestData.strResponse;
                        // The first Read positions the reader, then ReadXml loads the tables.
                        // Malformed XML throws out of NotifyReponse.
                        System.Xml.XmlTextReader lxtrClientRequest = new System.Xml.XmlTextReader(new StringReader(lstrClientResponse));
                        lxtrClientRequest.Read();
                        DataSet lactClientRequest = new DataSet();
                        lactClientRequest.ReadXml(lxtrClientRequest, System.Data.XmlReadMode.Auto);

                        if (lactClientRequest != null)
                        {
                            if (lactClientRequest.Tables.Contains("version"))
                            {
                                // greater_version_found decides the path. If the column exists,
                                // 'true' in any letter case sets versionFound, and app_version,
                                // description and url are read from the first row. If the column
                                // is missing, the message column becomes the server error and
                                // forceUpdate is cleared.
                                if (lactClientRequest.Tables["version"].Columns.Contains("greater_version_found"))
                                {
                                    string lstrGreaterVersionfound = lactClientRequest.Tables["version"].Rows[0]["greater_version_found"].ToString();
                                    if (lstrGreaterVersionfound.ToUpper() == "TRUE")
                                    {
                                        lobjRequest.requestData.versionFound = true;
                                    }
                                    if (lobjRequest.requestData.versionFound)
                                    {
                                        lobjRequest.requestData.strVersionNumber = lactClientRequest.Tables["version"].Rows[0]["app_version"].ToString();
                                        lobjRequest.requestData.strDescription = lactClientRequest.Tables["version"].Rows[0]["description"].ToString();
                                        lobjRequest.requestData.strVersionURL = lactClientRequest.Tables["version"].Rows[0]["url"].ToString();
                                        // force_update, crc and silent_update are optional. When a
                                        // column is absent, the matching field keeps its prior
                                        // value.
                                        if (lactClientRequest.Tables["version"].Columns.Contains("force_update"))
                                        {
                                            if (lactClientRequest.Tables["version"].Rows[0]["force_update"].ToString().ToUpper() == "TRUE")
                                            {
                                                lobjRequest.requestData.forceUpdate = true;
                                            }
                                            else
                                            {
                                                lobjRequest.requestData.forceUpdate = false;
                                            }
                                        }

                                        if (lactClientRequest.Tables["version"].Columns.Contains("crc"))
                                        {
                                            lobjRequest.requestData.crc = lactClientRequest.Tables["version"].Rows[0]["crc"].ToString();
                                        }

                                        if (lactClientRequest.Tables["version"].Columns.Contains("silent_update"))
                                        {
                                            if (lactClientRequest.Tables["version"].Rows[0]["silent_update"].ToString().ToUpper() == "TRUE")
                                            {
                                                lobjRequest.requestData.silentUpdate = true;
                                            }
                                            else
                                            {
                                                lobjRequest.requestData.silentUpdate = false;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string lstrClientResponseMsg = string.Empty;
                                    if (lactClientRequest.Tables["version"].Columns.Contains("message"))
                                    {
                                        lstrClientResponseMsg = lactClientRequest.Tables["version"].Rows[0]["message"].ToString();
                                    }
                                    lobjRequest.requestData.forceUpdate = false;
                                    lobjRequest.requestData.strServerError = lstrClientResponseMsg;
                                }
                            }
                        }
                    }

                    #endregion
                    // Raised whether or not a newer version was found.
                    lobjRequest.mobjConnector.RaiseClientUpgradeResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransFollowActionNotificationScreen:
                    lobjRequest.mobjConnector.RaiseFollowNotificationScreenResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransFollowActionChatScreen:
                    lobjRequest.mobjConnector.RaiseFollowChatScreenResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransFollowActionProfileScreen:
                    lobjRequest.mobjConnector.RaiseFollowProfileScreenResponseEvent(lobjRequest);
                    break;
                // Private messages and new feed posts share one event; ETransPostNewFeedInGroup
                // further down uses it as well.
                case TransactionType.ETransPostPrivateMessage:
                case TransactionType.ETransPostNewFeed:
                    lobjRequest.mobjConnector.RaisePostPrivateMessageResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransMarkAsReadFeed:
                    lobjRequest.mobjConnector.RaisemarkFeedAsReadResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransMarkAsReadFeedFromPopup:
                    lobjRequest.mobjConnector.RaisemarkFeedAsReadFromPopupResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransMarkAllAsReadFeed:
                    lobjRequest.mobjConnector.RaiseMarkAllFeedsAsReadResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetFollowerList:
                    lobjRequest.mobjConnector.RaiseFollowerListResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetTeamGroupList:
                    lobjRequest.mobjConnector.RaiseTeamGroupListResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetAdhocList:
                    lobjRequest.mobjConnector.RaiseAdhocListResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransWhatsNewChat:
                    lobjRequest.mobjConnector.RaiseWhtsNewChatResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueList:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueListChatScreen:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListChatScreenResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueListComposeWindowScreen:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListComposeWindowScreenResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueListComposeTeamWindowScreen:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListComposeTeamWindowScreenResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueListShareFileScreen:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListShareFileScreenResponseEvent(lobjRequest);
                    break;
                // ETransGetMLink and ETransGetMLinkSingle raise two different connector methods
                // whose names differ only in letter case.
                case TransactionType.ETransGetMLink:
                    lobjRequest.mobjConnector.RaiseGetMLinkResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetDocumetInfo:
                    lobjRequest.mobjConnector.RaiseGetDocumentInfoResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSharePermission:
                    lobjRequest.mobjConnector.RaiseSharePermissionResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSharePermissionWithRelativePath:
                    lobjRequest.mobjConnector.RaiseSharePermissionRelativePathResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransRestoreDocumentVersion:
                    lobjRequest.mobjConnector.RaiseRestoreDocumentVerResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetRole:
                    lobjRequest.mobjConnector.RaiseShareRoleResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetTeamAll:
                    lobjRequest.mobjConnector.RaiseGetTeamAllResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetTeamGroup:
                    lobjRequest.mobjConnector.RaiseGetTeamGroupResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetUserInfo:
                    lobjRequest.mobjConnector.RaiseGetUserInfoResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetUserInfoCS:
                    lobjRequest.mobjConnector.RaiseGetUserInfoCSResponseEvent(lobjRequest);
                    break;
                // Change password is another type that DoWork processes while logged out.
                case TransactionType.ETransChangePassword:
                    lobjRequest.mobjConnector.RaiseChangePasswordResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransStartNewConversation:
                    lobjRequest.mobjConnector.RaiseStartNewConversationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSetProfile:
                    lobjRequest.mobjConnector.RaiseSetProfileResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetProfileDate:
                    lobjRequest.mobjConnector.RaiseGetProfileDateResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetProfileDatePS:
                    lobjRequest.mobjConnector.RaiseGetProfileDatePSResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransRenameConversation:
                    lobjRequest.mobjConnector.RaiseRenameConversationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransRemoveMember:
                    lobjRequest.mobjConnector.RaiseRemoveMembersResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransAddMember:
                    lobjRequest.mobjConnector.RaiseAddMembersResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransInviteSetting:
                    lobjRequest.mobjConnector.RaiseGetMemberInviteSettingResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSetAddMemberSetting:
                    lobjRequest.mobjConnector.RaiseSetMemberSettingEvent(lobjRequest);
                    break;
                case TransactionType.ETransLeaveConversation:
                    lobjRequest.mobjConnector.RaiseLeaveConversationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransStartNewAdhocConversation:
                    lobjRequest.mobjConnector.RaiseStartNewAdhocConversationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransMuteConversation:
                    lobjRequest.mobjConnector.RaiseSetMuteConvResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransUnMuteConversation:
                    lobjRequest.mobjConnector.RaiseSetUnMuteConvResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetFolderSyncListIfZero:
                    lobjRequest.mobjConnector.RaiseGetFolderSyncListIfZeroResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetFolderSyncListRefresh:
                    lobjRequest.mobjConnector.RaiseGetFolderSyncListRefreshResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetFolderSyncListSetup:
                    lobjRequest.mobjConnector.RaiseGetFolderSyncListSetupResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetFolderSyncListSelectiveSync:
                    lobjRequest.mobjConnector.RaiseGetFolderSyncListSelectiveResponseEvent(lobjRequest);
                    break;
                #region LinkSync
                // Each link-sync variant has its own event, including the relink after an unlink.
                case TransactionType.ETransReLinkSync:
                    lobjRequest.mobjConnector.RaiseCallLinkSyncApiResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransLinkSyncSummary:
                    lobjRequest.mobjConnector.RaiseCallLinkSyncApiSyncSummaryResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransLinkSyncSetup:
                    lobjRequest.mobjConnector.RaiseCallLinkSyncApiSyncSetupResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransUnLinkSync:
                    lobjRequest.mobjConnector.RaiseCallUnLinkSyncApiResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransUnLinkReSync:
                    lobjRequest.mobjConnector.RaiseCallUnLinkSyncApiReLinkResponseEvent(lobjRequest);
                    break;
                #endregion
                case TransactionType.ETransUpgradeToEnterprise:
                    lobjRequest.mobjConnector.RaisecallUpgradeToEnterpriseAPIResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetProfileInfo:
                    lobjRequest.mobjConnector.RaiseGetProfileInfoResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSetUserState:
                    lobjRequest.mobjConnector.RaiseSetUserStateResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransDeleteMessage:
                    lobjRequest.mobjConnector.RaiseDeleteChatMessageResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransDeleteConversation:
                    lobjRequest.mobjConnector.RaiseDeleteConversationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransAckMessageInitials:
                    lobjRequest.mobjConnector.RaiseGetAcknowledgedMessageForInitialsResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransAckMessage:
                    lobjRequest.mobjConnector.RaiseGetAcknowledgedMessageResponseEvent(lobjRequest);
                    break;

                case TransactionType.ETransSendAckMessageReport:
                    lobjRequest.mobjConnector.RaiseGetSendAckReportResponseEvent(lobjRequest);
                    break;

                case TransactionType.ETransReceiveAckMessageReport:
                    lobjRequest.mobjConnector.RaiseGetReceiveAckReportResponseEvent(lobjRequest);
                    break;

                case TransactionType.ETransGetProfileLevelsAndPointsData:
                    lobjRequest.mobjConnector.RaiseGetProfileLevelsAndPointsDataResponseEvent(lobjRequest);
                    break;

                case TransactionType.ETransGetMLinkSingle:
                    lobjRequest.mobjConnector.RaisegetMLinkResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetTeamMemberList:
                    lobjRequest.mobjConnector.RaiseGetTeamMemberListResponseEvent(lobjRequest);
                    break;

                case TransactionType.ETransGetConversationData:
                    lobjRequest.mobjConnector.RaiseGetConversationDataResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransGetConversationMessages:
                    lobjRequest.mobjConnector.RaiseGetConversationMessagesResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransInviteResponse:
                    lobjRequest.mobjConnector.RaiseSendFenroDorInvitationResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransShareFileResponse:
                    lobjRequest.mobjConnector.RaiseShareFileResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransMakePublic:
                    lobjRequest.mobjConnector.RaiseMakePublicResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransShareFile1Response:
                    lobjRequest.mobjConnector.RaiseShareFile1ResponseEvent(lobjRequest);
                    break;
                // Logout raises its event like any other type; the queue was already emptied when
                // the logout was queued.
                case TransactionType.ETransLogout:
                    lobjRequest.mobjConnector.RaiseLogoutResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSearchColleagueListRichTextBoxScreen:
                    lobjRequest.mobjConnector.RaiseSearchColleaguesListRichTextBoxResponseEvent(lobjRequest);
                    break;

                // Re-login skips the JSON parsing and credential handling of Login. It only
                // repeats the cookie check before raising its event.
                case TransactionType.ETransReLogin:
                    #region Re-Login

                    // Same rule as Login: a non-OK authenticate reply turns the response into
                    // 'Login Failed', unless the cookie contains either exemption marker.
                    if (Constants.COOKIE.Trim() != string.Empty)
                    {
                        FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(mstrServerURL);
                        string lstrStatus = lobjConnector.GetServerResponseForAuthenticate(mstrServerURL.Trim());
                        if (lstrStatus.ToUpper() != "OK" &&
                            !Constants.COOKIE.Contains("IP_NOT_ALLOWED") &&
                            !Constants.COOKIE.Contains("DESKTOP_NOT_ALLOWED"))
                        {
                            Helper.WriteToLogFile("NotifyReponse ETransReLogin::Login Failed", LoggingLevel.Exception);
                            lobjRequest.requestData.strResponse = "Login Failed";
                        }
                    }

                    #endregion
                    lobjRequest.mobjConnector.RaiseReLoginResponseEvent(lobjRequest);
                    break;
                // Group posts reuse the private-message event.
                case TransactionType.ETransPostNewFeedInGroup:
                    lobjRequest.mobjConnector.RaisePostPrivateMessageResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransForgotPassword:
                    lobjRequest.mobjConnector.RaiseForgotPasswordResponseEvent(lobjRequest);
                    break;
                // Feed-settings updates raise the push-on-desktop event.
                case TransactionType.ETransUpdateFeedSettings:
                    lobjRequest.mobjConnector.RaisePushOnDesktopFeedResponseEvent(lobjRequest);
                    break;
                #region folderSync Transaction Handling
                
                // Marking a folder as synced and listing pending sync folders each have their own
                // event.
                case TransactionType.ETransMarkFolderSynched:
                    lobjRequest.mobjConnector.RaiseMarkFolderSynchedResponseEvent(lobjRequest);
                    break;
                    
                case TransactionType.ETransGetPendingSyncFoldersList:
                    lobjRequest.mobjConnector.RaisePendingSyncFoldersResponseEvent(lobjRequest);
                    break;
                #endregion
                #region Collecting hashtag 
                    
                case TransactionType.ETransGetHashTagList:
                    lobjRequest.mobjConnector.RaiseHashTagResponseEvent(lobjRequest);
                    break;
                case TransactionType.ETransSpecialFeedList:
                    lobjRequest.mobjConnector.RaiseSpecialFeedListResponseEvent(lobjRequest);
                    break;
                #endregion
                // Last case. Any transaction type not named in this switch completes without
                // raising an event.
                case TransactionType.ETransMarkEverythingAsRead:
                    lobjRequest.mobjConnector.RaiseMarkEverythingAsReadResponseEvent(lobjRequest);
                    break;
            }
        }

    }
}
