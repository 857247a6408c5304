/*
 * Wraps a server's HTTP JSON API for a Windows client: sign-in, confirming a session, creating and
 * listing folders, downloading and uploading files, and renewing an expired session. The
 * constructor must run first, because it fixes the https base URL that every request URL is built
 * on. Each operation builds its URL and JSON body here and passes them to a new SoldaFenWrapper,
 * which sends the request and hands back the raw response text or stream. Static fields such as
 * serverError, the network flags and the reauthentication guard and counter are shared by all
 * instances, so the latest call from any instance overwrites them. GetXMLFromJSON,
 * GetDataSetFromJSON and GetDataFromJSON turn response JSON into XML and DataSet form, and
 * Authenticate uses them to find an "error" table.
 */
using SeldaTra;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Security.Authentication;
using System.Collections.Generic;

namespace JSONConnector
{
    public class FenroDorJsonConnector
    {
        #region "Variables & Declarations"


        public const string OUTPUT_TYPE_DATASET = "DATASET";
        public const string OUTPUT_TYPE_STRING = "STRING";
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        private const string DELETE = "DELETE";
        /// <summary>
        /// Static, so one setting applies to every instance and starts in DataSet mode.
        /// </summary>
        public static string strOutputType = OUTPUT_TYPE_DATASET;
        /// <summary>
        /// Static and shared. Most requests pass it as the out argument of
        /// SoldaFenWrapper.GetResponse, so it holds the error text of the most recent request from
        /// any instance. The constructor resets it, and Authenticate overwrites it with the full
        /// response when sign-in is rejected.
        /// </summary>
        public static string serverError = string.Empty;
        /// <summary>
        /// Base URL that always carries an https scheme once the constructor has run. Every request
        /// URL in this class is built by appending a path to it.
        /// </summary>
        private string mstrServerURL;
        private DataTable mdtFinalList = null;
        public string errorMessage = string.Empty;
        private string mstrCurrentID = string.Empty;
        private string mstrRelativeFolderPath = string.Empty;
        private string mstrLastFolderIDFromArray = string.Empty;
        private static string mstrLastFolderID = string.Empty;
        private string mstrSearchText = string.Empty;
        /// <summary>
        /// GetList sets the static start time and the instance end time around its request, so
        /// their difference gives that request's duration. Because the start is static, another
        /// instance's GetList can overwrite it in between.
        /// </summary>
        public static DateTime mdtStart = new DateTime();
        /// <summary>
        /// GetXMLFromJSON compares upper-cased, trimmed input against this text, so a folder list
        /// with no folders is treated as having no data.
        /// </summary>
        private const string EMPTY_FOLDER_JSON = "{\"MS_RESPONSE\":{\"TRANSACTION_ID\":NULL,\"FOLDERS\":[]}}";
        private const string EMPTY_FILES_JSON = "{\"MS_RESPONSE\":{\"FILES\":[],\"TRANSACTION_ID\":NULL,\"TOTAL_COUNT\":0}}";
        public DateTime mdtEnd = new DateTime();
        /// <summary>
        /// The constructor sets this to false, and every wrapper this instance creates receives it.
        /// </summary>
        private bool mblnIsTimerRequest;
        public static bool mblnIsOpenClicked = false;
        /// <summary>
        /// The WebException handlers in the download and upload methods show a message box only
        /// while this is true.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;
        /// <summary>
        /// Guard that stops ReAuthenticate from starting while another ReAuthenticate is still
        /// running. It is static, so the guard covers all instances.
        /// </summary>
        public static bool isInReauthenticationProcess = false;
        /// <summary>
        /// Starts at 1, and ReAuthenticate increments it before each attempt. Once it reaches 4,
        /// sign-in attempts stop until it is set back to 1.
        /// </summary>
        public static int loginRequestRetryCounter = 1;
        public string FormName = string.Empty;

        /// <summary>
        /// Binds the Win32 InternetCheckConnection function in wininet.dll, passing the URL, flag
        /// and reserved value straight through.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetCheckConnection")]
        private static extern bool InternetCheckConnection(string url, int flag, int ReservedValue);
        #endregion
        #region "Constructors"
        public FenroDorJsonConnector(string pstrServerURL)
        {
            serverError = string.Empty;
            string serverURL = pstrServerURL;
            bool isServerContainsProtocol = true;
            if (!(serverURL.ToLower().StartsWith("http://")))
            {
                if (!(serverURL.ToLower().StartsWith("https://")))
                {
                    isServerContainsProtocol = false;
                }
            }
            else
            {
                isServerContainsProtocol = true;
                if (serverURL.ToLower().StartsWith("http://"))
                {
                    serverURL = serverURL.Replace("http://", "https://");
                }
            }
            if (!isServerContainsProtocol)
            {
                // Prefixes the original argument. serverURL is still unchanged on this path, so
                // the result is the same either way.
                serverURL = "https://" + pstrServerURL;
            }
            this.mstrServerURL = serverURL;
            mblnIsTimerRequest = false;
            try
            {
                // Both this class and SoldaFenWrapper keep their own network flag, so both are set
                // from the same check. If the check throws, both flags and online mode fall back
                // to false.
                mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsOnlineMode = true; // set Online mode when application loads
            }
            catch (Exception ex)
            {
                mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsOnlineMode = false;
            }

        }
        #endregion

        #region "Functions And Subs"
        #region "Public Functions and Subs"
        /// <summary>
        /// Confirms a session by posting an empty body, together with the cookie, to
        /// /api/post_login.json under the given server. Authenticate treats any reply other than
        /// "OK" (in any case) as a failed login. If an exception occurs, it is logged and the
        /// method returns an empty string. The cookie is passed to the wrapper by ref, but it is a
        /// copy of the parameter, so any cookie the wrapper returns stays inside this method.
        /// </summary>
        public static string GetServerResponseForAuthenticate(string pstrCookies, string pstrServerURL)
        {
            string strRespHTML = string.Empty;
            string strUrl = string.Empty;

            try
            {
                SoldaFenWrapper objSoldaFenWrapper = new SoldaFenWrapper(false, pstrServerURL, pstrServerURL.Trim() + "/api/post_login.json");
                strRespHTML = objSoldaFenWrapper.GetResponse(POST_METHOD, string.Empty, ref pstrCookies, out JSONConnector.FenroDorJsonConnector.serverError, false);
                return strRespHTML;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Helper.cs -  GetServerResponseForAuthenticate " + ex.Message, LoggingLevel.Fatal);
            }

            return strRespHTML;
        }


        /// <summary>
        /// Authenticate user
        /// </summary>
        /// <param name="pstrRequestURL">Domain URL</param>
        /// <param name="pstrUserName">User name for AD account</param>
        /// <param name="pstrPassword">Password of AD account</param>
        /// <param name="pstrCookie"></param>
        /// <returns>Response xml retrieved by server</returns>
        /// <remarks></remarks>
        public string Authenticate(string pstrRequestURL, string pstrUserName, string pstrPassword, out string pstrCookie, bool isRetry = false)
        {
            string strJSONInput;
            string strResponse = string.Empty;
            SeldaTra.Constants.COOKIE = string.Empty;
            SeldaTra.Constants.SESSION_ID = string.Empty;
            pstrCookie = string.Empty;

            try
            {
                // Doubled braces are literal braces for string.Format, which fills {0} with the
                // application version and {1} with the user name. The password is Base64 of its
                // UTF-8 bytes and is joined in by concatenation. For example, "ab" becomes "YWI=".
                strJSONInput = string.Format("{{\"ms_request\":{{\"user\":{{\"api_key\":\"RalvoLiaForWindows\",\"password\":\"" + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(pstrPassword)) + "\",\"current_version\":\"{0}\",\"username\":\"{1}\"}}}}}}", Constants.APPLICATION_VERSION, pstrUserName);
                SoldaFenWrapper objRequestWrapper;
                objRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL) { mstrFormName = FormName }; 
                // The wrapper fills pstrCookie by ref. Only a successful sign-in leaves it
                // non-empty, and the confirmation step below depends on that.
                strResponse = objRequestWrapper.GetResponse(POST_METHOD, strJSONInput, ref pstrCookie, out serverError, isRetry);

                if (strResponse != string.Empty)
                {
                    // The raw text is searched for these markers before any parsing. On a first
                    // attempt the method clears the cookie, stores the response in serverError,
                    // raises the invalid-credentials event and returns the marker. When isRetry is
                    // true it skips that block and the response goes on to the parsing below.
                    if (strResponse.Contains("AUTHENTICATION_ERROR") || strResponse.Contains("DOMAIN_SUSPENDED") || strResponse.Contains("ACCOUNT_SUSPENDED"))
                    {
                        if (isRetry == false)
                        {
                            pstrCookie = string.Empty;
                            serverError = strResponse;
                            InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                            return "AUTHENTICATION_ERROR";
                        }
                    }
                }

                // If the parsed response has an "error" table, the method returns its code and
                // message joined by "‡". For example, error_code 401 with message "Bad" gives
                // "401‡Bad". The first row is read, so the table must have at least one row.
                DataSet ds = GetDataSetFromJSON(strResponse);
                if (ds != null)
                {
                    if (ds.Tables.Contains("error"))
                    {
                        DataTable dt = ds.Tables["error"];
                        string strErrorCode = string.Empty;
                        if (dt.Columns.Contains("error_code"))
                        {
                            strErrorCode = dt.Rows[0]["error_code"].ToString();
                        }

                        string strErrorMessage = string.Empty;
                        if (dt.Columns.Contains("message"))
                        {
                            strErrorMessage = dt.Rows[0]["message"].ToString();
                        }
                        return strErrorCode + "‡" + strErrorMessage;
                    }
                    // added again new session is successful 
                    else if (pstrCookie.Trim() != string.Empty)
                    {
                        // Every successful sign-in is confirmed with post_login. Any reply other
                        // than "OK" turns the result into "Login Failed" even though the cookie is
                        // already set.
                        if (FenroDorJsonConnector.GetServerResponseForAuthenticate(pstrCookie.Trim(), mstrServerURL.Trim()).ToUpper() != "OK")
                            return "Login Failed";
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception returns an empty string, which callers cannot tell apart from an
                // empty server reply.
                return string.Empty;
            }
            // On success the caller gets the raw JSON response, not a parsed result.
            return strResponse;
        }

        /// <summary>
        /// Authenticate user using Cookie from Google auth 
        /// </summary>
        /// <param name="pstrRequestURL">Domain URL</param>
        /// <param name="pstrCookie">Cookie from server to save login session</param>
        /// <param name="isRetry"></param>
        /// <returns>Response xml retrieved by server</returns>
        /// <remarks></remarks>
        public string AuthenticateUsingCookie(string pstrRequestURL, ref string pstrCookie, bool isRetry = false)
        {
            string strJSONInput;
            string strResponse = string.Empty;
            SeldaTra.Constants.COOKIE = string.Empty;
            SeldaTra.Constants.SESSION_ID = string.Empty;
            try
            {
                // Sends the same payload as Authenticate but with an empty user name and password.
                // The server identifies the session from the cookie passed by ref.
                strJSONInput = string.Format("{{\"ms_request\":{{\"user\":{{\"api_key\":\"RalvoLiaForWindows\",\"password\":\"" + string.Empty + "\",\"current_version\":\"{0}\",\"username\":\"{1}\"}}}}}}", Constants.APPLICATION_VERSION, string.Empty);
                SoldaFenWrapper objRequestWrapper;
                objRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL) { mstrFormName = FormName };
                // The wrapper is called with its retry flag set to true whatever isRetry is. Only
                // the marker check below uses isRetry.
                strResponse = objRequestWrapper.GetResponse(POST_METHOD, strJSONInput, ref pstrCookie, out serverError, true);

                if (strResponse != string.Empty)
                {
                    // Checks for AUTHENTICATION_ERROR and DOMAIN_SUSPENDED only, so
                    // ACCOUNT_SUSPENDED is left to the error-table parsing.
                    if (strResponse.Contains("AUTHENTICATION_ERROR") || strResponse.Contains("DOMAIN_SUSPENDED"))
                    {
                        if (isRetry == false)
                        {
                            pstrCookie = string.Empty;
                            InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                            return "AUTHENTICATION_ERROR";
                        }
                    }
                }
                // An "error" table is reported as "code‡message", the same way Authenticate
                // reports it.
                DataSet ds = GetDataSetFromJSON(strResponse);
                if (ds != null)
                {
                    if (ds.Tables.Contains("error"))
                    {
                        DataTable dt = ds.Tables["error"];
                        string strErrorCode = string.Empty;
                        if (dt.Columns.Contains("error_code"))
                        {
                            strErrorCode = dt.Rows[0]["error_code"].ToString();
                        }

                        string strErrorMessage = string.Empty;
                        if (dt.Columns.Contains("message"))
                        {
                            strErrorMessage = dt.Rows[0]["message"].ToString();
                        }
                        return strErrorCode + "‡" + strErrorMessage;
                    }
                }

            }
            catch (Exception ex)
            {
                return string.Empty;
            }
            finally
            {
                // The finally block confirms the session with post_login whenever a cookie is
                // left, even after an error return. Its reply is ignored.
                if (pstrCookie.Trim() != string.Empty)
                {
                    FenroDorJsonConnector.GetServerResponseForAuthenticate(pstrCookie.Trim(), mstrServerURL.Trim());
                }
            }
            // Returns the raw response. The renewed cookie reaches the caller through the ref
            // parameter.
            return strResponse;
        }


        /// <summary>
        /// New Folder creation
        /// </summary>
        /// <param name="pstrFolderName">Name of new folder</param>
        /// <param name="pstrParentFolderPath">Directory of new folder</param>
        /// <param name="pstrCookie">Token sent by login service</param>
        /// <returns>Response xml retrieved by server</returns>
        /// <remarks></remarks>
        public string createFolder(string pstrFolderName, string pstrParentFolderPath, string pstrCookie)
        {
            string strResponse = string.Empty;
            string strURL = mstrServerURL + "/api/folders.json";
            string strJSONInput = string.Empty;
            // A parent of "CLOUD", in any case, makes a top-level folder, and its payload has no
            // "parent" key. For example, name "Docs" with parent "123" gives
            // {"ms_request":{"folder":{"body":"","parent":"123","name":"Docs"}}}.
            if (pstrParentFolderPath.ToUpper() == "CLOUD")
            {
                strJSONInput = string.Format("{{\"ms_request\":{{\"folder\":{{\"body\":\"" + string.Empty + "\",\"name\":\"{0}\"}}}}}}", pstrFolderName);
            }
            else
            {
                strJSONInput = string.Format("{{\"ms_request\":{{\"folder\":{{\"body\":\"" + string.Empty + "\",\"parent\":\"{0}\",\"name\":\"{1}\"}}}}}}", pstrParentFolderPath, pstrFolderName);
            }
            SoldaFenWrapper obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strURL) { mstrFormName = FormName };
            // The raw server response goes back unparsed, and any error text goes into the shared
            // serverError.
            strResponse = obj.GetResponse(POST_METHOD, strJSONInput, ref pstrCookie, out JSONConnector.FenroDorJsonConnector.serverError, false);
            return strResponse;
        }
        /// <summary>
        /// Downloads required file from the server
        /// </summary>
        /// <param name="pstrFileURL">File download url</param>
        /// <param name="pstrLocalPath">Local PATH to save the excat file</param>
        /// <param name="pstrCookie">Token sent by login service</param>
        /// <param name="pintVersionNo">File Version number</param>
        /// <returns>Server response</returns>
        /// <remarks></remarks>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, out int pintVersionNo, ref BackgroundWorker lobjBackgroundWorker)
        {
            // Streams a file to pstrLocalPath in packets of Constants.DOWNLOAD_PACKET_SIZE bytes.
            // An empty return string means success, "REQUESTCANCELED" means the worker cancelled
            // midway, and "Operation Cancelled" means no stream was returned. A non-zero response
            // code gives back the server's text instead. Version number and content length come
            // from the wrapper.
            Stream lobjResponseStream = null;
            FileStream lobjFileStream = null;
            SoldaFenWrapper obj;
            string strResponse = string.Empty;
            string strResponseHeader = string.Empty;
            int bytesRead = 0;
            int lintResponseCode;
            var download = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            pintVersionNo = -1;
            int ByteProgress = 0;
            long ContentLength = 0;
            //For background worker process changed value
            Int64[] prgsChngValues = new Int64[2]; //index0 = Length, 1=Readbytes
            try
            {
                // The session is added as a query parameter unless the URL already carries
                // _felix_session_id. "&" is used when a query string already exists, otherwise
                // "?". For example, ".../file" becomes ".../file?" followed by Constants.COOKIE.
                if (pstrFileURL.Contains("_felix_session_id") == false)
                {
                    if (pstrFileURL.Contains("?") == true)
                        pstrFileURL = pstrFileURL + "&" + Constants.COOKIE;
                    else
                        pstrFileURL = pstrFileURL + "?" + Constants.COOKIE;
                }

                obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, pstrFileURL);

                // A response code of 0 is taken to mean file bytes follow. Any other code means
                // the stream holds a text reply that is read back below.
                lobjResponseStream = obj.GetResponseStream(GET_METHOD, string.Empty, pstrCookie, out lintResponseCode, out pintVersionNo, ref strResponseHeader, out ContentLength);

                if (lobjResponseStream != null)
                {
                    // Lets a slow read wait as long as possible instead of timing out partway
                    // through a large file.
                    lobjResponseStream.ReadTimeout = int.MaxValue;
                    if (lintResponseCode == 0)
                    {
                        prgsChngValues[0] = ContentLength;
                        // The file is opened with FileMode.Create, which truncates an existing
                        // file, and the first packet is read. If the worker is already cancelled,
                        // nothing is opened and bytesRead stays 0. The loop is then skipped and an
                        // empty string is returned.
                        if (lobjBackgroundWorker == null)
                        {
                            lobjFileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            bytesRead = lobjResponseStream.Read(download, 0, download.Length);     // Read the bytes which are returned from Gets the response
                        }
                        else if (!lobjBackgroundWorker.CancellationPending)
                        {
                            lobjFileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                            bytesRead = lobjResponseStream.Read(download, 0, download.Length);     // Read the bytes which are returned from Gets the response
                        }
                        // Each pass writes the packet already held and then reads the next one, so
                        // a read that returns 0 ends the loop. Progress is 100 * ByteProgress /
                        // ContentLength in long arithmetic. For example, 50,000 of 200,000 bytes
                        // reports 25.
                        while (bytesRead > 0)
                        {
                            if (lobjBackgroundWorker != null && !lobjBackgroundWorker.CancellationPending)
                            {
                                if (bytesRead > 0)
                                {
                                    lobjFileStream.Write(download, 0, bytesRead);                           // Writes any remaining bytes to the file
                                    bytesRead = lobjResponseStream.Read(download, 0, download.Length);      // Read the next packet
                                    ByteProgress = ByteProgress + bytesRead;
                                    prgsChngValues[1] = ByteProgress;
                                    lobjBackgroundWorker.ReportProgress(Convert.ToInt32(100L * ByteProgress / ContentLength), prgsChngValues);
                                }
                            }
                            else if (lobjBackgroundWorker != null && lobjBackgroundWorker.CancellationPending)
                            {
                                // Returning here still runs the finally block, which closes both
                                // streams. The partly written file is left on disk.
                                return "REQUESTCANCELED";
                            }
                            // For Thick Client's DownloadFile() when downloadWorker is null
                            else if (bytesRead > 0)
                            {
                                lobjFileStream.Write(download, 0, bytesRead);                           // Writes any remaining bytes to the file
                                bytesRead = lobjResponseStream.Read(download, 0, download.Length);      // Read the next packet
                                ByteProgress = ByteProgress + bytesRead;
                                prgsChngValues[1] = ByteProgress;
                            }
                            else
                            { return "Operation Cancelled"; }
                        }
                        return strResponse;
                    }
                    // The text reply replaces the file contents. If the body is empty, the
                    // response header text is returned instead.
                    using (StreamReader rd = new StreamReader(lobjResponseStream))
                    {
                        strResponse = rd.ReadToEnd();
                        rd.Close();
                        if (strResponse == string.Empty && strResponseHeader != string.Empty)
                        {
                            strResponse = strResponseHeader;
                        }

                        return strResponse;
                    }
                }
                else
                    strResponse = "Operation Cancelled";
            }
            catch (System.Net.WebException ex)
            {
                // WebException status is compared by its enum name. The dialogs appear only while
                // the network flag is set, and the exception is rethrown afterwards either way.
                // The file name shown is the text after the last backslash in the local path.
                if (mblnIsNetWorkConnected)
                {
                    string strFileName = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf('\\') + 1);

                    if (ex.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("An unknown error has occurred. The file " + strFileName + "' could not be downloaded. Please try again", "Download Canceled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown, so callers must catch it.
                Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + ex.Message, LoggingLevel.Fatal);
                throw;
            }
            finally
            {
                // Both streams are closed on every exit, including the early returns inside the
                // loop.
                if (lobjResponseStream != null)
                {
                    lobjResponseStream.Close();
                }
                if (lobjFileStream != null)
                {
                    lobjFileStream.Close();
                }
            }

            return strResponse;
        }


        /// <summary>
        /// Method to upload files with new version
        /// </summary>
        /// <param name="pstrLocalFile">Local file PATH to save the excat file</param>
        /// <param name="pstrFileID">File ID</param>
        /// <param name="pstrHeaderFileName">Abbreviate file name</param>
        /// <param name="pstrCookie">Token sent by login service</param>
        /// <returns>Local file PATH</returns>
        /// <remarks></remarks>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker, string pstrComments = null)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper obj;
            string strExtType = string.Empty;

            strExtType = Path.GetExtension(pstrLocalFile);
            try
            {
                // Replaces an existing file: the server URL names the file to replace and the
                // client's version number in the query string.
                obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + ("/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo));
                // The multipart field is named "file", and the content type is chosen from the
                // file extension. The worker is passed through for progress and cancellation.
                strResponse = obj.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(strExtType), pstrCookie, ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException ex)
            {
                // Unlike the UploadFile overloads, failures here are not rethrown. A timeout may
                // show a dialog, other errors are logged, and the caller gets whatever strResponse
                // held, normally an empty string.
                if (mblnIsNetWorkConnected)
                {
                    if (ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFileNewVersion()  " + ex.Message, LoggingLevel.Fatal);
            }
            return strResponse;
        }

        /// <summary>
        /// Uploads a file into a conversation. The header name is the file name taken from the
        /// local path.
        /// </summary>
        public string UploadFile(string pstrLocalFile, string pstrConversationID, string userID, string userName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker, string ackRequired = "", string ackType = "")
        {
            string strResponse = string.Empty;
            SoldaFenWrapper obj;
            string strExtType = string.Empty;
            string pstrHeaderFileName;
            pstrHeaderFileName = Path.GetFileName(pstrLocalFile);
            strExtType = Path.GetExtension(pstrLocalFile);
            try
            {
                string strRequestURL = string.Empty;

                // The acknowledgement parameters are added only when ackRequired equals "TRUE" in
                // any case and ackType is non-empty. Otherwise neither is sent. Only the trimmed
                // user name is URL-encoded, and the IDs go in as given.
                if (!string.IsNullOrEmpty(ackRequired) && ackRequired.ToUpper() == "TRUE" && !string.IsNullOrEmpty(ackType))
                {
                    strRequestURL = mstrServerURL + (string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y&is_ack_required={3}&ack_type={4}", userID, pstrConversationID, Helper.UrlEncode(userName.Trim()), ackRequired, ackType));
                }
                else
                {
                    strRequestURL = mstrServerURL + (string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y", userID, pstrConversationID, Helper.UrlEncode(userName.Trim())));
                }

                obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                strResponse = obj.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(strExtType), pstrCookie, ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException ex)
            {
                if (mblnIsNetWorkConnected)
                {
                    if (ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // After the optional timeout dialog, the WebException goes back to the caller.
                throw;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + ex.Message, LoggingLevel.Fatal);
                throw;
            }
            return strResponse;
        }

        /// <summary>
        /// Method to upload files
        /// </summary>
        /// <param name="pstrLocalFile">Local file PATH to save the excat file</param>
        /// <param name="pstrFolderID">Folder ID</param>
        /// <param name="pstrHeaderFileName">Abbreviate file name</param>
        /// <param name="pstrCookie">Token sent by login service</param>
        /// <returns>Local file PATH</returns>
        /// <remarks></remarks>
        public string UploadFile(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, string pstrCookie, bool launchFormOutlook, ref BackgroundWorker pobjBackgroundWorker)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper obj;
            string strExtType = string.Empty;

            strExtType = Path.GetExtension(pstrLocalFile);
            try
            {
                // The platform query value changes with the launch source: "Outlook" or "windows
                // client". Every other parameter is the same.
                if (launchFormOutlook)
                {
                    obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + ("/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=Outlook&intelliUpload=Y"));
                }
                else
                {
                    obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + ("/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=windows client&intelliUpload=Y"));
                }

                strResponse = obj.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(strExtType), pstrCookie, ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException ex)
            {
                if (mblnIsNetWorkConnected)
                {
                    if (ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // Like the conversation overload, this overload rethrows both kinds of exception
                // after the dialog or log entry.
                throw;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + ex.Message, LoggingLevel.Fatal);
                throw;
            }
            return strResponse;
        }

        /// <summary>
        /// Retrieves the list of folders and files
        /// </summary>
        /// <param name="pstrRelativeFolderPath">Parent directory </param>
        /// <param name="pstrCookie">Token sent by login service</param>
        /// <param name="pSortType">Sorting list script type</param>
        /// <param name="pSortOrder">Sorting list order script type</param>
        /// <returns>list of folders and files retrieved by server</returns>
        /// <remarks></remarks>
        public string GetList(string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh, string pstrOffset, int pSortType, int pSortOrder)
        {
            SoldaFenWrapper obj;
            string strURL = string.Empty;
            string strResponse = string.Empty;
            string strMSSPResponse = string.Empty;
            // Keeps the requested folder in a field before the request is built.
            mstrRelativeFolderPath = (pstrRelativeFolderPath);
            if ((pstrRelativeFolderPath == string.Empty))
            {
                // An empty path lists the top-level folders. A non-empty path gets its final URL
                // from the offset switch below.
                strURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                strURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }

            if (pstrRelativeFolderPath == string.Empty)
            {
                // At the top level, sort type 1 or 2 starts the query string with "?". The sort
                // order is then added after it with "&".
                switch (pSortType)
                {
                    case 1:
                        strURL = strURL + "?order_by=filename";
                        break;
                    case 2:
                        strURL = strURL + "?order_by=updated_at";
                        break;
                }
                switch (pSortOrder)
                {
                    case 1:
                        strURL = strURL + "&order=asc";
                        break;
                    case 2:
                        strURL = strURL + "&order=desc";
                        break;
                }
                obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strURL);
                // Start and end times bracket the request so that its duration can be measured.
                mdtStart = new DateTime();
                mdtStart = DateTime.Now;
                strMSSPResponse = obj.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, out JSONConnector.FenroDorJsonConnector.serverError, false);
                mdtEnd = DateTime.Now;
                strResponse = string.Empty;
            }
            else
            {
                // The offset picks paging: "1" is the default page, "-1" asks for up to 1000
                // items, and any other value is sent as a page number. For example, "3" gives
                // ".../files.json?include_folders=1&page=3&list_view=1".
                switch (pstrOffset)
                {
                    case "1":
                        // Regular case
                        strURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&list_view=1";
                        break;
                    case "-1":
                        strURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&limit=1000&list_view=1";
                        break;
                    default:
                        strURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&page=" + pstrOffset + "&list_view=1";
                        break;
                }
                switch (pSortType)
                {
                    case 1:
                        strURL = strURL + "&order_by=filename";
                        break;
                    case 2:
                        // For the "RECENT" folder, any case, sort type 2 orders by access time.
                        // Other folders order by update time.
                        if (pstrRelativeFolderPath.ToUpper() == "RECENT")
                        {
                            strURL = strURL + "&order_by=access_time";
                        }
                        else
                        {
                            strURL = strURL + "&order_by=updated_at";
                        }
                        break;
                }
                switch (pSortOrder)
                {
                    case 1:
                        strURL = strURL + "&order=asc";
                        break;
                    case 2:
                        strURL = strURL + "&order=desc";
                        break;
                }
                obj = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strURL);
                mdtStart = DateTime.Now;
                strMSSPResponse = obj.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, out JSONConnector.FenroDorJsonConnector.serverError, false);
                mdtEnd = DateTime.Now;
            }

            // strResponse is empty on both paths, so the result is the wrapper's response, or an
            // empty string if that response was empty.
            string strWhichMSSP;
            if (strMSSPResponse != string.Empty)
            {
                strWhichMSSP = strMSSPResponse;
            }
            else
            {
                strWhichMSSP = strResponse;
            }
            return strWhichMSSP;
        }
        #endregion
        #region "Private functions and subs"

        /// <summary>
        /// Raises the invalid-session event. ReAuthenticate calls this after a renewal when its
        /// caller asks for the event.
        /// </summary>
        private void startPushChannelAfterReAuthenticate()
        {
            InvalidSessionHandler.RaiseInvalidSessionEvent();
        }

        /// <summary>
        /// Uses no root element name, so the JSON must have a single top-level property.
        /// </summary>
        public DataTable GetDataFromJSON(string pstrJSON)
        {
            return GetDataFromJSON(pstrJSON, string.Empty);
        }
        /// <summary>
        /// Converts JSON to XML, loads it into a DataSet and returns the second table if there is
        /// more than one, otherwise the first. It returns null when GetXMLFromJSON finds no data or
        /// when the DataSet has no tables.
        /// </summary>
        public static DataTable GetDataFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataTable dt = null;
            DataSet ds = new DataSet();

            XmlDocument doc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            if (doc == null)
            {
                return dt;
            }
            ds.ReadXml(GetXmlString(doc));

            if (ds.Tables.Count > 1)
            {
                dt = ds.Tables[1];
            }
            else if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;

        }

        /// <summary>
        /// Uses no root element name, the same way as GetDataFromJSON.
        /// </summary>
        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            return GetDataSetFromJSON(pstrJSON, string.Empty);
        }
        /// <summary>
        /// Never returns null: when GetXMLFromJSON gives null, callers get an empty DataSet, so a
        /// check for the "error" table simply finds none.
        /// </summary>
        public static DataSet GetDataSetFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataSet ds = new DataSet();
            XmlDocument doc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            if (doc == null)
            {
                return ds;
            }
            ds.ReadXml(GetXmlString(doc));
            return ds;
        }

        public XmlDocument GetXMLFromJSON(string pstrJSON)
        {
            return GetXMLFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Returns null in these cases: the empty-folder response, "OK" or "ERROR" in any case, a
        /// conversion that yields nothing, a single ms_response table whose total_count is "0", or
        /// any exception. The exception is logged together with the full JSON. With an empty root
        /// element name, Newtonsoft requires exactly one top-level property and throws otherwise,
        /// and that exception lands in the catch below.
        /// </summary>
        public static XmlDocument GetXMLFromJSON(string pstrJSON, string pstrRootElement)
        {
            XmlDocument doc = new XmlDocument();
            DataSet ds = new DataSet();
            DataTable dt = null;
            try
            {
                if (pstrJSON.Trim().ToUpper() == EMPTY_FOLDER_JSON.Replace("\\", "") || pstrJSON.ToUpper() == "OK" || pstrJSON.ToUpper() == "Error".ToUpper())
                {
                    return null;
                }
                doc = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(pstrJSON, pstrRootElement);
                if (doc == null)
                {
                    return null;
                }
                // The XML is loaded into a DataSet only to look at total_count. The document
                // itself is what gets returned.
                ds.ReadXml(GetXmlString(doc));
                if (ds != null && ds.Tables.Count == 1)
                {
                    dt = ds.Tables["ms_response"];
                    if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("total_count") && dt.Rows[0]["total_count"].ToString().Trim() == "0")
                    {
                        return null;
                    }
                }
                return doc;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetXMLFromJSON - ex__" + ex.Message + "::" + pstrJSON, LoggingLevel.Fatal);
                return null;
            }
        }
        /// <summary>
        /// Writes the document as indented XML and wraps the text in a StringReader, the form
        /// DataSet.ReadXml accepts.
        /// </summary>
        public static StringReader GetXmlString(XmlDocument xmlDoc)
        {
            System.IO.StringWriter stringWriter = new StringWriter();
            System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter);
            xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.WriteTo(xmlTextWriter);
            return new StringReader(stringWriter.ToString());
        }
        /// <summary>
        /// Signs in again with the stored account details
        /// </summary>
        /// <param name="raiseInvalidSessionEvent"></param>
        /// <returns></returns>
        public string ReAuthenticate(bool raiseInvalidSessionEvent = false)
        {
            // While another renewal is running, this returns an empty string at once instead of
            // starting a second sign-in.
            if (isInReauthenticationProcess == true)
            {
                return string.Empty;
            }
            isInReauthenticationProcess = true;
            string strCookies = string.Empty;
            loginRequestRetryCounter++;

            // The counter starts at 1. The first two calls raise it to 2 and 3 and try to sign in,
            // and the third reaches 4, clears the stored cookie and session id, and gives up.
            // Later calls stay at 4 until a renewal with raiseInvalidSessionEvent sets the counter
            // back to 1.
            if (loginRequestRetryCounter >= 4)
            {
                loginRequestRetryCounter = 4;
                SeldaTra.Constants.COOKIE = string.Empty;
                SeldaTra.Constants.SESSION_ID = string.Empty;

                // Clears isInReauthenticationProcess before returning.
                isInReauthenticationProcess = false;
                return strCookies;
            }
            try
            {
                // Reads the stored account and picks the sign-in path from its authentication key.
                // Exceptions are logged, and strCookies stays empty.
                SeldaTra.AccountConfiguration objAccountConfiguration = new SeldaTra.AccountConfiguration(false);
                if (objAccountConfiguration != null)
                {
                    SeldaTra.AccountDocument objAccountDocument = objAccountConfiguration.GetDocumentDetails();
                    if (objAccountDocument != null)
                    {
                        // Accounts with a "GoogleAPI" key sign in again with the current cookie.
                        // The renewed cookie comes back in strCookies, so the block below stores it.
                        if (objAccountDocument.pstrAuthenticationKey.Contains("GoogleAPI"))
                        {
                            strCookies = SeldaTra.Constants.COOKIE;
                            AuthenticateUsingCookie(objAccountDocument.pstrURL + "/api/login.json", ref strCookies, true);
                        }
                        else
                            Authenticate(objAccountDocument.pstrURL + "/api/login.json", objAccountDocument.pstrUserID, objAccountDocument.pstrPassword, out strCookies, false);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReAuthenticate--- Ex_::" + ex.Message, LoggingLevel.Fatal);
            }
            // The guard is cleared before the new cookie is stored. Every path that got past the
            // guard check clears it, so later calls can run.
            isInReauthenticationProcess = false;

            if (strCookies != string.Empty)
            {
                Helper.WriteToLogFile("Inside ReAuthenticate---new cookie received", LoggingLevel.Debug, null, false);
                SeldaTra.Constants.COOKIE = strCookies;
                // The cookie must be in name=value form, and the session id is the text after the
                // first "=". For example, "sid=abc" gives "abc".
                SeldaTra.Constants.SESSION_ID = strCookies.Split('=')[1];

                SeldaTra.AccountConfiguration objAccountConfiguration = new SeldaTra.AccountConfiguration(false);
                SeldaTra.AccountDocument objAccountDocument = objAccountConfiguration.GetDocumentDetails();
                if (objAccountDocument != null)
                {
                    // Writes the account back through Add with every stored field unchanged except
                    // the new cookie and session id.
                    objAccountConfiguration.Add(objAccountDocument.pstrName, objAccountDocument.pstrURL, objAccountDocument.pstrUserID, objAccountDocument.pstrPassword, objAccountDocument.pstrDomain, objAccountDocument.pstrAuthenticationKey, objAccountDocument.pintRank, objAccountDocument.pblnStatus, objAccountDocument.pblnisAD, objAccountDocument.pblnIsInviteSetting, objAccountDocument.pblnemployeeInvitFlag, objAccountDocument.pblnemployeeModeratorFlag, SeldaTra.Constants.COOKIE, objAccountDocument.pblnisFenroDorite, objAccountDocument.puserPhoto, objAccountDocument.pUserName, objAccountDocument.pUserPrimaryID, SeldaTra.Constants.SESSION_ID, objAccountDocument.ppushURL, objAccountDocument.EmailID, objAccountDocument.userType, objAccountDocument.domain_email_name, objAccountDocument.domain_plan, objAccountDocument.domainenable_sync, objAccountDocument.has_default_photo, objAccountDocument.userenable_sync, objAccountDocument.psecondaryPushUrl, objAccountDocument.lastSuccessPushURL, objAccountDocument.ISPremiumAccount, objAccountDocument.pstrUsersDomainURLS, objAccountDocument.domain_setting_delete_chat, objAccountDocument.domain_setting_delete_team, objAccountDocument.domain_enable_messages, objAccountDocument.domain_enable_poll, objAccountDocument.domain_enable_question, objAccountDocument.enable_status_update, objAccountDocument.profile_label_singular, objAccountDocument.profile_label_plural, objAccountDocument.msg_settings, objAccountDocument.huddle_enabled, objAccountDocument.storage_location, objAccountDocument.user_logged_into_box);
                }



                // Only when the caller asks for it, the retry counter goes back to 1 and the
                // invalid-session event is raised after a successful renewal.
                if (raiseInvalidSessionEvent == true)
                {
                    Helper.WriteToLogFile("Inside ReAuthenticate---raising startPushChannelAfterReAuthenticate::", LoggingLevel.Debug, null, false);
                    loginRequestRetryCounter = 1;  //has to be 1 since 1 is the add-in initiated push process. Please do not remove since it will again create multiple Push channel error.
                    startPushChannelAfterReAuthenticate();
                }
            }
            return strCookies;
        }

        /// <summary>
        /// Retrieves folder sync list from the server
        /// </summary>
        /// <param name="pstrCookie">Session Cookie information </param>
        /// <returns>List with sync enabled folder structure</returns>
        /// <remarks></remarks>
        public string GetFolderSyncList(string pstrCookie, string pFolderID = null)
        {
            string strResponse = string.Empty;
            // By default it fetches the whole sync list. When a folder ID is given, it fetches
            // that folder's structure one level deep (depth=1) instead.
            string strURL = mstrServerURL + "/folderSyncList";
            if (!string.IsNullOrEmpty(pFolderID))
            {
                strURL = mstrServerURL + "/fex?action=getFolderStructure&folderId=" + pFolderID + "&depth=1";
            }

            SoldaFenWrapper objRequestWrapper;
            objRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strURL);
            // Returns the raw response and records any error text in the shared serverError.
            strResponse = objRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, out serverError, false);
            return strResponse;
        }
        #endregion
        #endregion
    }
}
