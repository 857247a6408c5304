/*
 * Routes server calls to SoldaFen only while two static flags, network connected and online mode,
 * are both set; these flags are shared by every instance. Each call creates a fresh SoldaFen from
 * the stored URLs, so no connection state carries over between calls. When a WebException carries
 * HTTP 401 and a Connector is set, ReAuthenticate supplies a new cookie and the same method runs
 * once more with isRetry true. Other errors are logged and, for non-timer requests on a connected
 * network, shown in message boxes.
 */
using System;
using System.Data;
using System.Windows;
using System.Net;
using System.IO;
using System.ComponentModel;

using SeldaTra;
using System.Windows.Forms;

namespace OfficeConnectUI
{
    public class SoldaFenWrapper
    {
        //Status variables
        public string FromName { get; set; }
        /// <summary>
        /// Timer-driven requests suppress the error dialogs so that background polling does not
        /// interrupt the user.
        /// </summary>
        private bool mblnIsTimerRequest;
        /// <summary>
        /// Static, so setting it on one instance gates calls made through every instance.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;
        public static bool mblnIsOnlineMode = false;
        public Connector mobjConnector;
        /// <summary>
        /// When true, GetResponse skips its 401 re-authentication retry; the other methods do not
        /// check it.
        /// </summary>
        public bool isRepositoryCall = false;

        private string mstrServerURL;
        private string mstrRequestURL;
        /// <summary>
        /// A non-empty form name suppresses GetResponse's generic error dialogs.
        /// </summary>
        public string mstrFormName = string.Empty;
        /// <summary>
        /// Applied only on the online path of GetResponse; the offline coauthor_end path always
        /// uses the form-encoded type.
        /// </summary>
        public string mstrContentType = "application/x-www-form-urlencoded";

        public SoldaFenWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            ServerURL = pstrServerURL;

            RequestURL = pstrRequestURL;

            mblnIsTimerRequest = pblnIsTimerRequest;
        }

        public SoldaFenWrapper(Connector pobjConnector, bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            mobjConnector = pobjConnector;
            ServerURL = pstrServerURL;

            RequestURL = pstrRequestURL;

            mblnIsTimerRequest = pblnIsTimerRequest;
        }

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
        /// Returns the response text, an empty string when offline, or, after a WebException, the
        /// error body or exception text that SoldaFen wrote to its out parameter before throwing.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie, bool isRetry = false)
        {
            Helper.WriteToLogFile("SoldaFenWrapper.cs-  GetResponse start", LoggingLevel.Trace);

            SoldaFen lobjSoldaFen;
            string strReturnValue = string.Empty;

            try
            {
                if (mblnIsNetWorkConnected == true && mblnIsOnlineMode == true)
                {
                    lobjSoldaFen = new SoldaFen(mstrServerURL, mstrRequestURL);
                    return lobjSoldaFen.GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out strReturnValue, this.mstrContentType);
                }
                else if (mblnIsNetWorkConnected == true && mblnIsOnlineMode == false && mstrRequestURL.Trim().Contains("coauthor_end"))
                {
                    // While connected but offline, only a request URL containing "coauthor_end"
                    // still reaches the server.
                    lobjSoldaFen = new SoldaFen(mstrServerURL, mstrRequestURL);
                    return lobjSoldaFen.GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out strReturnValue, "application/x-www-form-urlencoded");
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (WebException lobjWebException)
            {
                Helper.WriteToLogFile("Office Plugin getResponse()::  " + lobjWebException.Status + "::" + lobjWebException.Message, LoggingLevel.Error);

                // A connect failure shows its inner exception's message rather than the outer one.
                if (lobjWebException.Status == WebExceptionStatus.ConnectFailure)
                {
                    System.Windows.Forms.MessageBox.Show(lobjWebException.InnerException.Message, "Connection Failed", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                else if (lobjWebException.Response is HttpWebResponse && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Unauthorized)
                {
                    if ((isRepositoryCall == false) && (isRetry == false) && mobjConnector != null)
                    {
                        isRetry = true;
                        // A new cookie from re-authentication replaces the caller's cookie through
                        // the ref parameter, and one retry follows; a second 401 skips this branch
                        // because isRetry is then true.
                        string lstrCookie = mobjConnector.ReAuthenticate();
                        if (lstrCookie != string.Empty)
                        {
                            pstrCookie = lstrCookie;
                            return GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, isRetry);
                        }
                    }
                }
                else if (mblnIsNetWorkConnected == true && mblnIsTimerRequest == false && mstrFormName == string.Empty)
                {
                    // The WebExceptionStatus name is compared in upper case, so RequestCanceled
                    // and Timeout get their own dialogs and every other status gets the generic
                    // one.
                    if (lobjWebException.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("Request canceled. Please try again.", "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (lobjWebException.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // Holds the text SoldaFen assigned to its out parameter before rethrowing, because
                // out writes remain visible after the exception.
                return strReturnValue;
            }
            catch (Exception lobjException)
            {
                // Non-web exceptions return their message as the response text with no dialog.
                strReturnValue = lobjException.Message;
                return strReturnValue;
            }
            finally
            {
                Helper.WriteToLogFile("SoldaFenWrapper.cs-  GetResponse end", LoggingLevel.Trace);
            }
        }

        /// <summary>
        /// Convenience overload that discards the version number.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int j;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out j, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Wraps SoldaFen.GetResponseStream; on a WebException it may retry once after
        /// re-authenticating, show a dialog, or hand back the error response stream with status -1.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngContentLength, bool isRetry = false)
        {
            SoldaFen lobjSoldaFen;

            try
            {
                if (mblnIsNetWorkConnected == true && mblnIsOnlineMode == true)
                {
                    lobjSoldaFen = new SoldaFen(mstrServerURL, mstrRequestURL);
                    return lobjSoldaFen.GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength);
                }
                // Offline gives the same outputs as a failure: status -1, version -1, no stream.
                pintStatus = -1;
                pintCurrentVersion = -1;
                plngContentLength = 0;
                return null;

            }
            catch (WebException lobjWebException)
            {
                Helper.WriteToLogFile("Office Plugin GetResponseStream()::  " + lobjWebException.Status + "::" + lobjWebException.Message, LoggingLevel.Error);
                if (lobjWebException.Response is HttpWebResponse && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (isRetry == false)
                    {
                        if (mobjConnector != null)
                        {
                            isRetry = true;
                            string lstrCookie = mobjConnector.ReAuthenticate();
                            if (lstrCookie != string.Empty)
                            {
                                pstrCookie = lstrCookie;
                                return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength, true);
                            }
                        }
                    }
                    else
                    {
                        // A second 401 shows the exception message and then still falls through to
                        // the handling below.
                        System.Windows.Forms.MessageBox.Show(lobjWebException.Message, "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // A 401 whose retry did not happen or gave no cookie also falls through to this
                // block.
                if (mblnIsNetWorkConnected == true && mblnIsTimerRequest == false)
                {
                    if (lobjWebException.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        // A canceled request is rethrown so the caller can end its download
                        // without a dialog.
                        throw;
                    }
                    else if (lobjWebException.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        string lstrErrorMessage = Constants.UNEXPECTED_ERROR_MESSAGE;
                        if ((pstrResponse != string.Empty) && (mobjConnector != null))
                        {
                            // When the server's error body parses as JSON with an "ms_response"
                            // table, the first table's "info" value from its first row replaces
                            // the generic message.
                            DataSet ds = mobjConnector.GetDataSetFromJSON(pstrResponse);
                            if (ds != null)
                            {
                                if (ds.Tables.Contains("ms_response") && ds.Tables[0].Columns.Contains("info"))
                                {
                                    lstrErrorMessage = ds.Tables[0].Rows[0]["info"].ToString();
                                }
                            }
                        }
                        System.Windows.Forms.MessageBox.Show(lstrErrorMessage, "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                pintStatus = -1;
                pintCurrentVersion = -1;
                plngContentLength = 0;
                if (lobjWebException.Response != null)
                {
                    // The error body stream is handed back even though the status is -1, so
                    // callers must check the status before treating the stream as content.
                    return lobjWebException.Response.GetResponseStream();
                }
                return null;
            }
        }

        /// <summary>
        /// Uploads only while connected and online; returns the server's reply, or an error string
        /// after a WebException.
        /// </summary>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker, bool isRetry = false)
        {
            string lstrResponseText = string.Empty;
            SoldaFen lobjSoldaFen;
            try
            {
                if (mblnIsNetWorkConnected == true && mblnIsOnlineMode == true)
                {

                    lobjSoldaFen = new SoldaFen(mstrServerURL, mstrRequestURL);
                    // lstrResponseText receives SoldaFen's error text by ref, so after a
                    // WebException it holds the server body or a WebExceptionStatus name that the
                    // checks below compare.
                    return lobjSoldaFen.HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, pstrCookie, ref lstrResponseText, ref pobjBackgroundWorker);
                }
                return lstrResponseText;
            }
            catch (WebException lobjWebException)
            {
                Helper.WriteToLogFile("Office Plugin HttpUploadFile()::  " + lobjWebException.Status + "::" + lobjWebException.Message, LoggingLevel.Error);
                if (lobjWebException.Response is HttpWebResponse && ((HttpWebResponse)lobjWebException.Response).StatusCode == HttpStatusCode.Unauthorized && isRetry == false && mobjConnector != null)
                {

                    isRetry = true;
                    string lstrCookie = mobjConnector.ReAuthenticate();
                    if (lstrCookie != string.Empty)
                    {
                        pstrCookie = lstrCookie;
                        // The retry passes isRetry true, so a second 401 goes to the dialog
                        // handling below instead of re-authenticating again.
                        return HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, pstrCookie, ref pobjBackgroundWorker, true);
                    }

                }

                if (mblnIsNetWorkConnected == true && mblnIsTimerRequest == false)
                {
                    if (lstrResponseText.ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file " + pstrHeaderFileName + "' could not be uploaded. Please try again", "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (lstrResponseText.ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        // This text matches the message of the cancellation exception in
                        // SoldaFen.HttpUploadFile, and the method returns empty without showing a
                        // dialog.
                        if (lstrResponseText.ToUpper() == "OPERATION CANCELLED")
                        {
                            return string.Empty;
                        }
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                // For timer requests, or when the network flag is off, the error string is
                // returned with no dialog.
                return lstrResponseText;
            }
        }
    }
}
