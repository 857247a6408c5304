/*
 * Builds request URLs and bodies for a chat and file-sharing server and sends them through
 * SoldaFenWrapper. Each method gets the wrapper from GetInstance, passing this connector, the
 * timer flag, the server root mstrServerURL and the full request URL. Domain information, folder
 * listing, folder creation, uploads and downloads return the server's text directly. Logout and
 * every notification feed call instead hand the request to GetResponseUsingQueue with a
 * TransactionType and return an empty string. Domain information is parsed from XML into out
 * parameters through a DataSet, and downloads stream to a local file while reporting progress to
 * an optional BackgroundWorker. Instance state shared across calls includes serverError, FormName,
 * mstrRelativeFolderPath and the mdtStart and mdtEnd timings.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Data;
using FenroDorCommons.Interfaces;
using System.Xml;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// This class interacts with the Server
    /// </summary>
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Methods

        /// <summary>
        /// Queues a logout POST to pstrRequestURL with TransactionType.ETransLogout and no body,
        /// without waiting for a reply.
        /// </summary>
        public  string LogoutSession(string pstrRequestURL, bool isRetry = false)
        {
            string pstrParameters;
            string pOutPut = string.Empty;

            try
            {
                pstrParameters = string.Empty;
                // The wrapper is fetched for this request's URL, and FormName is set on it before
                // the request is queued.
                SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                requestWrapper.mstrFormName = FormName;
                // serverError is passed by value here, unlike the out argument used with
                // GetResponse, so this call cannot reassign the field.
                requestWrapper.GetResponseUsingQueue(POST_METHOD, pstrParameters, serverError, TransactionType.ETransLogout, false);
            }
            catch (Exception)
            {
                // A failure while queuing is swallowed. pOutPut is never reassigned, so callers
                // get the same empty string on success and on failure.
                return string.Empty;
            }


            return pOutPut;
        }
        /// <summary>
        /// to get the domain informations
        /// </summary>
        /// <param name="pstrRequestURL">Request URL</param>
        /// <param name="is_synched_domain">is synched domain</param>
        /// <param name="invitation_privacy">invitation privacy</param>
        /// <param name="can_invite_without_company_email">can invite without company email</param>
        /// <param name="domain_id">domain id</param>
        /// <param name="domain_email_name">domain email name</param>
        /// <param name="domain_plan">domain plan</param>
        /// <param name="enable_sync">enable sync</param>
        /// <param name="domain_app_type">domain app type</param>
        /// <param name="domain_setting_delete_chat">domain setting delete chat</param>
        /// <param name="domain_setting_delete_team">domain setting delete team</param>
        /// <param name="domain_enable_messages">domain enable messages</param>
        /// <param name="domain_enable_poll">domain enable poll</param>
        /// <param name="domain_enable_question">domain enable question</param>
        /// <param name="enable_status_update">enable status update</param>
        /// <param name="profile_label_singular">profile label singular</param>
        /// <param name="profile_label_plural">profile label plural</param>
        /// <param name="huddlesEnable">huddles Enable</param>
        /// <param name="storage_location">storage location</param>
        /// <param name="user_logged_into_box">user logged into box</param>
        /// <returns>Output from the server side</returns>
        public string getDomainInformation( string pstrRequestURL,out string is_synched_domain,out string invitation_privacy, out string can_invite_without_company_email, out string domain_id, out string domain_email_name, out string domain_plan, out string enable_sync, out string domain_app_type,out string domain_setting_delete_chat,out string domain_setting_delete_team,out string domain_enable_messages,out string domain_enable_poll,out string domain_enable_question,out string enable_status_update,out string profile_label_singular,out string profile_label_plural, out bool huddlesEnable ,out string storage_location ,out string user_logged_into_box)
        {
            // Every out parameter is given a default before the try, so the catch can return at
            // any point. The four enable flags default to "true", so a reply without those columns
            // leaves the features on. Every other string defaults to empty, and huddlesEnable
            // defaults to false.
            is_synched_domain = string.Empty;
            invitation_privacy = string.Empty;
            can_invite_without_company_email = string.Empty;
            string pstrParameters;
            string pOutPut = string.Empty;
            domain_id = string.Empty;
            domain_email_name = string.Empty;
            domain_plan = string.Empty;
            enable_sync = string.Empty;
            domain_app_type = string.Empty;
            domain_setting_delete_chat = string.Empty;
            domain_setting_delete_team = string.Empty;
            domain_enable_messages = "true";
            domain_enable_poll = "true";
            domain_enable_question = "true";
            enable_status_update = "true";
            profile_label_singular = string.Empty;
            profile_label_plural = string.Empty;
            huddlesEnable = false;
            storage_location = string.Empty;
            user_logged_into_box = string.Empty;

            try
            {
                pstrParameters = string.Empty;
                SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                requestWrapper.mstrFormName = FormName;
                // Blocking GET with no body. The reply text is kept in pOutPut and returned
                // unchanged when parsing succeeds, and any server error is written to the shared
                // serverError field.
                pOutPut = requestWrapper.GetResponse(GET_METHOD, pstrParameters, out serverError, false);
                string DomainInfo = pOutPut;

                // XmlResolver is cleared so that no external DTDs or entities are fetched while
                // the DataSet reads the reply.
                XmlTextReader rdr = new XmlTextReader(new StringReader(DomainInfo));
                rdr.XmlResolver = null;
                // Read moves the reader onto the first node, and ReadXml continues from that
                // position.
                rdr.Read();
                DataSet domainSet = new DataSet();
                // XmlReadMode.Auto lets the DataSet infer tables from the element structure:
                // nested elements such as domain and module become tables, and their simple child
                // elements become columns.
                domainSet.ReadXml(rdr, XmlReadMode.Auto);
                // Without a domain table every out value keeps its default, and the raw reply is
                // still returned.
                if (domainSet != null && domainSet.Tables.Contains("domain"))
                {
                    // Optional fields are checked with Columns.Contains before reading, so a
                    // missing field keeps its default. Only row 0 of the domain table is used.
                    if (domainSet.Tables["domain"].Columns.Contains("domain_email_name"))
                    {
                        domain_email_name = domainSet.Tables["domain"].Rows[0]["domain_email_name"].ToString();
                    }
                    // domain_id is read from its own table's domain_id_Text column, which is how
                    // DataSet inference stores the text of an element that also has attributes.
                    // This read and the next three are unguarded, so a missing table, row or
                    // column throws. The catch then returns an empty string, with the out values
                    // already read left filled.
                    domain_id = domainSet.Tables["domain_id"].Rows[0]["domain_id_Text"].ToString();
                    is_synched_domain = domainSet.Tables["domain"].Rows[0]["is_synched_domain"].ToString();
                    invitation_privacy = domainSet.Tables["domain"].Rows[0]["invitation_privacy"].ToString();
                    can_invite_without_company_email = domainSet.Tables["domain"].Rows[0]["can_invite_without_company_email"].ToString();
                    if (domainSet.Tables["domain"].Columns.Contains("domain_plan"))
                    {
                        domain_plan = domainSet.Tables["domain"].Rows[0]["domain_plan"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("enable_sync"))
                    {
                        enable_sync = domainSet.Tables["domain"].Rows[0]["enable_sync"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("domain_app_type"))
                    {
                        domain_app_type = domainSet.Tables["domain"].Rows[0]["domain_app_type"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("delete_private_chat_setting"))
                    {
                        domain_setting_delete_chat = domainSet.Tables["domain"].Rows[0]["delete_private_chat_setting"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("delete_team_chat_setting"))
                    {
                        domain_setting_delete_team = domainSet.Tables["domain"].Rows[0]["delete_team_chat_setting"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("enable_messages"))
                    {
                        domain_enable_messages = domainSet.Tables["domain"].Rows[0]["enable_messages"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("enable_poll_app"))
                    {
                        domain_enable_poll = domainSet.Tables["domain"].Rows[0]["enable_poll_app"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("enable_question_app"))
                    {
                        domain_enable_question = domainSet.Tables["domain"].Rows[0]["enable_question_app"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("enable_status_update"))
                    {
                        enable_status_update = domainSet.Tables["domain"].Rows[0]["enable_status_update"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("huddle_enabled"))
                    {
                        // Convert.ToBoolean reads "true" or "False" in any casing. A value it
                        // cannot convert throws and sends control to the catch.
                        huddlesEnable = Convert.ToBoolean(domainSet.Tables["domain"].Rows[0]["huddle_enabled"]);
                    }
                    if (domainSet.Tables.Contains("module"))
                    {
                        // Select filters module rows on their key column. Only the first row whose
                        // key is People supplies the singular and plural labels, and when none
                        // matches both labels stay empty.
                        DataRow[] peopleRows = domainSet.Tables["module"].Select("key='People'");
                        if (peopleRows.Length > 0)
                        {
                            profile_label_singular = peopleRows[0]["singular_name"].ToString();
                            profile_label_plural = peopleRows[0]["plural_name"].ToString();
                        }
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("storage_location"))
                    {
                        storage_location = domainSet.Tables["domain"].Rows[0]["storage_location"].ToString();
                    }
                    if (domainSet.Tables["domain"].Columns.Contains("user_logged_into_box"))
                    {
                        user_logged_into_box = domainSet.Tables["domain"].Rows[0]["user_logged_into_box"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                // Any lookup or parse failure discards the reply and returns an empty string. The
                // out values keep whatever had been assigned before the failure.
                return string.Empty;
            }
            return pOutPut;
        }
        #region Files
        /// <summary>
        /// Fetches a listing. An empty pstrRelativeFolderPath lists the top-level folders;
        /// otherwise the files and subfolders of that folder are listed, with paging and sort
        /// parameters added to the query string.
        /// </summary>
        public string GetList(string pstrRelativeFolderPath, string pstrFileType, string pstrSiteName, bool pblnIsRefresh, string pstrOffset, int pSortType, int pSortOrder)
        {
            string pstrRequestURL;
            // The path is stored on the instance before any request is made, so it changes even if
            // the request later throws.
            mstrRelativeFolderPath = pstrRelativeFolderPath;
            SoldaFenWrapper requestWrapper;
            if (pstrRelativeFolderPath == string.Empty)
            {
                pstrRequestURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                // For a non-empty path this URL is replaced in every branch of the offset switch
                // below, so only the root listing uses the URL built here.
                pstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }
            string strFolderResponse = string.Empty, strFileResponse = string.Empty;

            if (pstrRelativeFolderPath == string.Empty)
            {
                // Sort type 1 orders by filename and 2 by update time; other values add no
                // order_by. Sort order 1 appends asc and 2 appends desc, and other values add
                // nothing.
                switch (pSortType)
                {
                    case 1:
                        pstrRequestURL += "?order_by=filename";
                        break;
                    case 2:
                        pstrRequestURL += "?order_by=updated_at";
                        break;
                }
                switch (pSortOrder)
                {
                    case 1:
                        pstrRequestURL += "&order=asc";
                        break;
                    case 2:
                        pstrRequestURL += "&order=desc";
                        break;
                }
                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                mdtStart = new DateTime();
                // The start and end times bracket the blocking call, so mdtStart and mdtEnd record
                // how long the listing request took.
                mdtStart = DateTime.Now;
                // serverError is written through the out argument by this blocking call.
                strFolderResponse = requestWrapper.GetResponse(GET_METHOD, string.Empty, out serverError, false);
                mdtEnd = DateTime.Now;
                // Only the folder response is filled in this branch; the file response stays
                // empty.
                strFileResponse = string.Empty;
            }
            else
            {
                // pstrOffset picks the page. "1" requests the first page with no page parameter,
                // "-1" asks for up to 1000 entries in one reply, and any other value is sent as
                // the page number. For example, path abc, offset 3, sort type 1 and order 2 give
                // /api/folders/abc/files.json?include_folders=1&page=3&list_view=1&order_by=filename&order=desc.
                switch (pstrOffset)
                {
                    case "1":
                        pstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&list_view=1";
                        break;
                    case "-1":
                        pstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&limit=1000&list_view=1";
                        break;
                    default:
                        pstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&page=" + pstrOffset + "&list_view=1";
                        break;
                }
                switch (pSortType)
                {
                    case 1:
                        pstrRequestURL += "&order_by=filename";
                        break;
                    case 2:
                        // For sort type 2, the folder named RECENT, matched in any casing, sorts
                        // by access time instead of update time.
                        if (pstrRelativeFolderPath.ToUpper() == "RECENT")
                        {
                            pstrRequestURL += "&order_by=access_time";
                        }
                        else
                        {
                            pstrRequestURL += "&order_by=updated_at";
                        }
                        break;
                }
                switch (pSortOrder)
                {
                    case 1:
                        pstrRequestURL += "&order=asc";
                        break;
                    case 2:
                        pstrRequestURL += "&order=desc";
                        break;
                }

                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                // Only the end and start times are refreshed here. Both fields are overwritten by
                // each listing call, so they describe the latest request only.
                mdtStart = DateTime.Now;
                strFileResponse = requestWrapper.GetResponse(GET_METHOD, string.Empty, out serverError, false);
                mdtEnd = DateTime.Now;
            }

            string returnResponse = null;

            // Only one of the two responses is filled on any path, so this returns the folder
            // listing for the root and the file listing otherwise. An empty folder reply falls
            // through to the equally empty file reply.
            returnResponse = strFolderResponse != string.Empty ? strFolderResponse : strFileResponse;

            return returnResponse;
        }

        /// <summary>
        /// Creates a folder by posting a JSON body to /api/folders.json and returns the server's
        /// reply unchanged.
        /// </summary>
        public string createFolder(string pstrFolderName, string pstrParentFolderPath)
        {
            SoldaFenWrapper requestWrapper;
            string pOutput = string.Empty;
            string requestURL = mstrServerURL + "/api/folders.json";
            string parameters = string.Empty;
            // A parent of CLOUD, in any casing, means the top level, so the parent key is left out
            // of the body. A null parent throws at ToUpper before any request is sent.
            if (pstrParentFolderPath.ToUpper() == "CLOUD")
            {
                parameters = "{\"ms_request\":{" + "\"folder\":{" + "\"body\":" + "\"" + string.Empty + "\"" + ",\"name\":" + "\"" + pstrFolderName + "\"" + "}" + "}" + "}";
            }
            else
            {
                // With name Docs and parent 42 the body is
                // {"ms_request":{"folder":{"body":"","parent":"42","name":"Docs"}}}. Each value is
                // placed between quotes as given.
                parameters = "{\"ms_request\":{" + "\"folder\":{" + "\"body\":" + "\"" + string.Empty + "\"" + ",\"parent\":" + "\"" + pstrParentFolderPath + "\"" + ",\"name\":" + "\"" + pstrFolderName + "\"" + "}" + "}" + "}";
            }

            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, requestURL);
            requestWrapper.mstrFormName = FormName;
            // Unlike the queued calls, this POST returns the reply directly and writes any server
            // error into the shared serverError field.
            pOutput = requestWrapper.GetResponse(POST_METHOD, parameters, out serverError, false);

            return pOutput;

        }
        /// <summary>
        /// to upload the file
        /// </summary>
        /// <param name="pstrLocalFile"></param>
        /// <param name="pstrConversationID"></param>
        /// <param name="userID"></param>
        /// <param name="userName"></param>
        /// <param name="pobjBackgroundWorker"></param>
        /// <returns></returns>
        public string UploadFile(string pstrLocalFile, string pstrConversationID, string userID, string userName, ref BackgroundWorker pobjBackgroundWorker, string ackRequired = "", string ackType = "" , string body = "")
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL;
            // The header name sent with the upload is the bare file name from the local path. The
            // extension from the next lines selects the content type through
            // Helper.GetContentType.
            string pstrHeaderFileName = Path.GetFileName(pstrLocalFile);
            string fileExtension = string.Empty;
            fileExtension = Path.GetExtension(pstrLocalFile);
            try
            {
                // Acknowledgement parameters are added only when ackRequired is TRUE in any casing
                // and ackType is non-empty. In both the acknowledged and plain forms, an empty
                // body sends conversation_id, while a non-empty body sends Constants.SESSION_ID as
                // _felix_session_id in its place. Only whether body is empty is used here.
                if (!string.IsNullOrEmpty(ackRequired) && ackRequired.ToUpper() == "TRUE" && (!string.IsNullOrEmpty(ackType)))
                {
                    if (body == string.Empty)
                    {
                        // userName is trimmed before URL encoding. A null userName throws at Trim,
                        // and the general catch below logs that exception and rethrows it.
                        pstrRequestURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y&is_ack_required={3}&ack_type={4}", userID, pstrConversationID, Helper.UrlEncode(userName.Trim()),ackRequired,ackType);
                    }
                    else
                    {
                        pstrRequestURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&user_name={1}&_felix_session_id={2}&upload_type=UFO&get_response=Y&is_ack_required={3}&ack_type={4}", userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID, ackRequired, ackType);
                    }
                }
                else if (body == string.Empty)
                {
                    pstrRequestURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y", userID, pstrConversationID, Helper.UrlEncode(userName.Trim()));
                }
                else
                {
                    pstrRequestURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&user_name={1}&_felix_session_id={2}&upload_type=UFO&get_response=Y", userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID);
                }
                    requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                // HttpUploadFile sends the file under the form field name file, with the derived
                // content type, and returns the server's text. The BackgroundWorker is passed on
                // by ref.
                pstrOutput = requestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(fileExtension), ref pobjBackgroundWorker);
            }
            catch (WebException por)
            {
                // The timeout dialog appears only while mblnIsNetWorkConnected is set and only
                // when the status name is Timeout, compared in upper case. Every WebException is
                // then rethrown, and throw keeps its original stack trace.
                if (mblnIsNetWorkConnected)
                {
                    if (por.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                throw;
            }
            catch (Exception pex)
            {
                // Other failures are logged at error level with their message and rethrown, so
                // callers must still handle them.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + pex.Message, LoggingLevel.nErrLog, null, true);
                throw;
            }

            return pstrOutput;
        }
        /// <summary>
        /// to upload file
        /// </summary>
        /// <param name="pstrLocalFile">Local file path</param>
        /// <param name="pstrFolderID">Folder ID</param>
        /// <param name="pstrHeaderFileName">Header name</param>
        /// <param name="launchFormOutlook">Launch Form from Outlook</param>
        /// <param name="pobjBackgroundWorker">background worker object</param>
        /// <returns>output from server</returns>
        public string UploadFile(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, bool launchFormOutlook, ref BackgroundWorker pobjBackgroundWorker)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL;
            string fileExtension = string.Empty;
            fileExtension = Path.GetExtension(pstrLocalFile);
            try
            {
                // The two URLs differ only in the platform value: Outlook when launched from
                // Outlook and windows client otherwise. Both use attachment type FA with the given
                // folder id and ask for a feed entry and intelliUpload.
                if (launchFormOutlook)
                {
                    pstrRequestURL = mstrServerURL + ("/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=Outlook&intelliUpload=Y");
                }
                else
                {
                    pstrRequestURL = mstrServerURL + ("/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=windows client&intelliUpload=Y");
                }
                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                // Here the header file name comes from the caller rather than from the local path,
                // so the name sent can differ from the name on disk.
                pstrOutput = requestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(fileExtension), ref pobjBackgroundWorker);
            }
            catch (WebException por)
            {
                // Same handling as the chat upload: a timeout dialog only while connected, then
                // the exception is rethrown.
                if (mblnIsNetWorkConnected)
                {
                    if (por.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                throw;
            }
            catch (Exception pex)
            {
                // The log text names UploadFile for both overloads, so the log line alone does not
                // show which overload failed.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + pex.Message, LoggingLevel.nErrLog, null, true);
                throw;
            }

            return pstrOutput;
        }

        /// <summary>
        /// Uploads a file as attachment type FA tied only to the user id, with no folder or
        /// conversation, and returns the server's text. Errors are handled like the other uploads:
        /// a timeout dialog while connected, then logging or rethrowing.
        /// </summary>
        public string UploadcomposeFile(string pstrLocalFile, string UserID, ref BackgroundWorker pobjBackgroundWorker)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL;
            // File Name in the File Header
            string pstrHeaderFileName = Path.GetFileName(pstrLocalFile);
            string fileExtension = string.Empty;
            fileExtension = Path.GetExtension(pstrLocalFile);

            try
            {
                pstrRequestURL = mstrServerURL + string.Format("/fu?attachment_type=FA&felix_id={0}", UserID);
                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                pstrOutput = requestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(fileExtension), ref pobjBackgroundWorker);
            }
            catch (WebException por)
            {
                if (mblnIsNetWorkConnected)
                {
                    if (por.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                throw;
            }
            catch (Exception pex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadcomposeFile()  " + pex.Message, LoggingLevel.nErrLog, null, true);
                throw;
            }

            return pstrOutput;

        }

        /// <summary>
        /// to download the file
        /// </summary>
        /// <param name="pstrFileURL"></param>
        /// <param name="pstrLocalPath"></param>
        /// <param name="pintVersionNo"></param>
        /// <param name="lobjBackgroundWorker"></param>
        /// <returns></returns>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, out int pintVersionNo, ref BackgroundWorker lobjBackgroundWorker)
        {
            Stream responseStream=null;
            FileStream fileStream = null;
            SoldaFenWrapper requestWrapper;

            string pstrOutput = string.Empty;
            string lstrErrMsg = string.Empty;
            int lint_read = 0;

            int nstatus;
            // Constants.DOWNLOAD_PACKET_SIZE bounds how many bytes each Read returns, and so how
            // often progress is reported.
            byte[] readBufferArray = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            // -1 holds until GetResponseStream assigns the real version number.
            pintVersionNo = -1;
            int lint_Readstatus = 0;
            long llngFileSize = 0;
            // OUTArray is the progress payload. Element 0 holds the total size reported with the
            // response, and element 1 holds the running byte count.
            long[] OUTArray = new long[2];
            try
            {
                // Constants.COOKIE is appended as a query parameter unless the URL already carries
                // _felix_session_id. It follows & when the URL already has a query string and ?
                // otherwise, so /files/9?v=2 gains &COOKIE and /files/9 gains ?COOKIE.
                if (!pstrFileURL.Contains("_felix_session_id"))
                {
                    if (pstrFileURL.Contains("?"))
                    {
                        pstrFileURL = pstrFileURL + "&" + Constants.COOKIE;

                    }
                    else
                    {
                        pstrFileURL = pstrFileURL + "?" + Constants.COOKIE;
                    }
                }
                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrFileURL);
                // GetResponseStream returns the body stream together with a status, the file
                // version, an error message and the expected length. Status 0 is treated as file
                // content; any other status is read back as text.
                responseStream = requestWrapper.GetResponseStream(GET_METHOD, string.Empty, out nstatus, out pintVersionNo, ref lstrErrMsg, out llngFileSize);
                if (responseStream != null)
                {
                    // ReadTimeout is raised to int.MaxValue milliseconds so slow reads of a large
                    // file are not cut short by the stream's own timeout.
                    responseStream.ReadTimeout = int.MaxValue;
                    if (nstatus == 0)
                    {
                       
                        OUTArray[0] = llngFileSize;
                        // The local file is created, replacing any existing file and locked with
                        // FileShare.None, only when there is no worker or the worker is not yet
                        // cancelled. If cancellation is already pending, nothing is read, the loop
                        // is skipped and an empty string is returned without creating the file.
                        if (lobjBackgroundWorker == null)
                        {
                            fileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            lint_read = responseStream.Read(readBufferArray, 0, readBufferArray.Length);
                            
                        }

                        else if (!lobjBackgroundWorker.CancellationPending)
                        {
                            fileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            lint_read = responseStream.Read(readBufferArray, 0, readBufferArray.Length);
                        }
                        // Each pass writes the chunk in hand and then reads the next one, so the
                        // loop ends when Read returns 0 at the end of the stream.
                        while (lint_read > 0)
                        {
                            if (lobjBackgroundWorker != null && !lobjBackgroundWorker.CancellationPending)
                            {
                                //Cancellation not pending yet.
                                if (lint_read > 0)
                                {
                                    fileStream.Write(readBufferArray, 0, lint_read);
                                    lint_read = responseStream.Read(readBufferArray, 0, readBufferArray.Length);
                                    lint_Readstatus = lint_Readstatus + lint_read;
                                    OUTArray[1] = lint_Readstatus;
                                    // Progress is the running count as a percentage of the size
                                    // from the server, computed in long arithmetic. For example,
                                    // 500000 of 2000000 bytes gives 100*500000/2000000 = 25.
                                    // OUTArray is passed along as the user state.
                                    lobjBackgroundWorker.ReportProgress(Convert.ToInt32((100L * lint_Readstatus) / llngFileSize), OUTArray);

                                }
                            }
                            else if (lobjBackgroundWorker != null && lobjBackgroundWorker.CancellationPending)
                            {
                                // A cancel noticed mid-download returns REQUESTCANCELED. The
                                // finally block still closes both streams, and the partly written
                                // file stays at the local path.
                                return "REQUESTCANCELED";

                            }

                            else if (lint_read > 0)
                            {
                                // With no worker the data is copied the same way, but without
                                // progress reports or cancellation checks.
                                fileStream.Write(readBufferArray, 0, lint_read);
                                lint_read = responseStream.Read(readBufferArray, 0, readBufferArray.Length);
                                lint_Readstatus = lint_Readstatus + lint_read;
                                OUTArray[1] = lint_Readstatus;
                            }
                            else
                            {
                                return "Operation Cancelled";
                            }
                        }
                        // A finished download returns the empty string. The version number has
                        // already been set through the out parameter.
                        return pstrOutput;

                    }
                    else
                    {


                        // For a non-zero status the body is read as text and returned. If the body
                        // is empty but the wrapper supplied an error message, that message is
                        // returned instead.
                        using (StreamReader responseStreamReader = new StreamReader(responseStream))
                        {

                            pstrOutput = responseStreamReader.ReadToEnd();
                            responseStreamReader.Close();
                            if (pstrOutput == string.Empty && lstrErrMsg != string.Empty)
                                pstrOutput = lstrErrMsg;

                            return pstrOutput;

                        }
                    }
                }
                else
                {
                    // A null stream from the wrapper yields Operation Cancelled, which is returned
                    // after the finally block runs.
                    pstrOutput = "Operation Cancelled";
                }

            }
            catch (WebException por)
            {
                if (mblnIsNetWorkConnected)
                {
                    // The file name shown in the dialog is the text after the last backslash of
                    // the local path, or the whole path when it has none, since LastIndexOf
                    // returns -1 and the substring starts at 0.
                    string filename = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf('\\') + 1);

                    // RequestCanceled and Timeout get different dialogs, and both are shown only
                    // while connected. Other statuses show nothing, and every WebException is
                    // rethrown.
                    if (por.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file '" + filename + "' could not be downloaded. Please try again", "Download Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        if (por.Status.ToString().ToUpper() == "TIMEOUT")
                        {
                            System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                    }
                }
                throw;
            }
            catch (Exception pex)
            {
                // This log line records the stack trace rather than the message, and the exception
                // is then rethrown.
                Helper.WriteToLogFile("Connector.cs 1 -  DownloadFile()  " + pex.StackTrace, LoggingLevel.nErrLog, null, true);
                throw;
            }
            finally
            {
                // The finally block closes the response stream and the file on every exit,
                // including the early returns inside the loop and the rethrown exceptions.
                if (responseStream != null)
                    responseStream.Close();
                if (fileStream != null)
                    fileStream.Close();
            }
            return pstrOutput;
        }

        /// <summary>
        /// Uploads a replacement for an existing file, identified by pstrFileID, and sends the
        /// client's version number with it. Unlike the other uploads it does not rethrow, so a
        /// failure returns an empty string after the timeout dialog or the log entry.
        /// </summary>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, ref BackgroundWorker pobjBackgroundWorker, string pstrComments = null)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            String fileExtension = string.Empty;
            fileExtension = Path.GetExtension(pstrLocalFile);
            try
            {
                // For file 31 and client version 4, the query is
                // fileAction=upload_new_version&replace_attachment_id=31&client_version_no=4.
                string pstrRequestURL = mstrServerURL + ("/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo);
                requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                pstrOutput = requestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(fileExtension), ref pobjBackgroundWorker);

            }
            catch (WebException por)
            {
                if (mblnIsNetWorkConnected)
                {
                    if (por.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception pex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFileNewVersion()  " + pex.Message, LoggingLevel.nErrLog, null, true);
            }

            return pstrOutput;
        }
        #endregion

        #region Handle Notification

        /// <summary>
        /// Gte the notification feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <param name="pblnupdateUI">Update the UI</param>
        /// <returns>returns the output</returns>
        public string getNotificationFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // An empty or "0" offset asks for the first 20 feeds with no updated_from. Offset "10"
            // sends the offset and updated_from but no limit, and every other offset adds
            // limit=50. For offset 60 and an updated_at of T, the query is
            // all_comments=N&offset=60&limit=50&updated_from=T.
            if (pstrOffset == string.Empty||pstrOffset=="0")
            {
                //Get the Conversation Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&limit=20";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at ;
            }

            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            // updateUI, the offset and updated_at are set on the same wrapper instance that
            // performs the queued call, so they must be assigned before GetResponseUsingQueue
            // runs.
            requestWrapper.updateUI = pblnupdateUI;
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.strUpdated_at = updated_at;
            // The request is queued as ETransNotificationFeedList, and the method returns the
            // empty pstrOutput at once, so no feed data comes back through its return value.
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// Get the notification unread feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <returns>returns the output</returns>
        public string getNotificationUnReadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Only an empty offset counts as the first page here, so "0" is sent as offset=0 with
            // limit=50. Every form also sends msg_limit=300.
            if (pstrOffset == string.Empty)
            {
                //Get the Conversation Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&limit=20&msg_limit=300";
            }
            else if(pstrOffset.ToString()!= "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
            }
            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            // Unlike the read-feed methods, neither updateUI nor updated_at is set on the wrapper,
            // and the request is queued as ETransNotificationUnReadFeedList.
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationUnReadFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// Get the primary notification feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <returns>returns the output</returns>
        public string getPrimaryUnreadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Uses the same paging as the unread list, with feed_status_type=P on every URL. The
            // first page sends no limit at all.
            if (pstrOffset == string.Empty)
            {
                
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&msg_limit=300";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
            }
            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.strOffsetValue = pstrOffset;
            // Queued under the same unread transaction type as the full unread list, so the
            // transaction type alone does not tell primary feeds from all feeds.
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationUnReadFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// Get the primary notification read feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <param name="pblnupdateUI">Update the UI</param>
        /// <returns>returns the output</returns>
        public string getPrimaryReadFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Reads the my_feeds endpoint filtered by feed_status_type=P. An empty or "0" offset
            // starts with the first 50, offset "10" drops the limit, and other offsets use
            // limit=50 with updated_from.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                //Get the Conversation Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=P&offset=" + pstrOffset + "&updated_from=" + updated_at;
            }

            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            // Carries updateUI and updated_at on the wrapper, like getNotificationFeedList, and is
            // queued with the same read-feed transaction type.
            requestWrapper.updateUI = pblnupdateUI;
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.strUpdated_at = updated_at;
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// Get the secondary unread notification feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <returns>returns the output</returns>
        public string getSecondaryUnreadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Secondary feeds use feed_status_type=S. Unlike the primary unread call, the first
            // page asks for limit=50, and "0" is not treated as a first page.
            if (pstrOffset == string.Empty)
            {
                
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&msg_limit=300&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
            }
            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.strOffsetValue = pstrOffset;
            // Queued as ETransNotificationUnReadFeedList, with only the offset stored on the
            // wrapper; the method returns an empty string without waiting.
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationUnReadFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// Get the secondary notification read feed list for the user.
        /// </summary>
        /// <param name="pstrOffset">pagination  offset value</param>
        /// <param name="updated_at">Server updated at</param>
        /// <param name="pblnupdateUI">Update the UI</param>
        /// <returns>returns the output</returns>
        public string getSecondaryReadFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Reads my_feeds filtered to feed_status_type=S, with the same three offset cases as
            // the primary read list.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                //Get the Conversation Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/my_feeds.json?all_comments=N&feed_status_type=S&offset=" + pstrOffset + "&updated_from=" + updated_at;
            }

            string pstrParameters = string.Empty;
            //Get the conversation feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            // updateUI, the offset and updated_at go on the wrapper before the request is queued
            // as ETransNotificationFeedList.
            requestWrapper.updateUI = pblnupdateUI;
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.strUpdated_at = updated_at;
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationFeedList, false);
            return pstrOutput;
        }

        /// <summary>
        /// To get the mentions feed list
        /// </summary>
        /// <param name="pstrOffset">Offset</param>
        /// <param name="updated_at">updated_at</param>
        /// <param name="pblnupdateUI">pblnupdateUI</param>
        /// <returns>output</returns>
        public string getMentionsFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Mentions use their own endpoint with the same offset rules: empty or "0" gives the
            // first 50, "10" sends no limit, and other offsets send limit=50 and updated_from.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                //Get the Mentions Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/mentions.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
            }

            string pstrParameters = string.Empty;
            //Get the Mentions feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.updateUI = pblnupdateUI;
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.strUpdated_at = updated_at;
            // Mentions share the ETransNotificationFeedList transaction type with the read feeds,
            // and the method returns an empty string without waiting for the reply.
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationFeedList, false);
            return pstrOutput;
        }


        /// <summary>
        /// To get the Private Message Feed list
        /// </summary>
        /// <param name="pstrOffset">Offset</param>
        /// <param name="updated_at">updated_at</param>
        /// <param name="pblnupdateUI">pblnupdateUI</param>
        /// <returns>output</returns>
        public string getPrivateMessageFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper requestWrapper;
            string pstrOutput = string.Empty;
            string pstrRequestURL = string.Empty;

            // Direct messages follow the same offset rules on the direct_messages endpoint: empty
            // or "0" gives the first 50, "10" drops the limit, and other offsets add limit=50 and
            // updated_from.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                //Get the Private Message Feeds.
                pstrRequestURL = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                pstrRequestURL = mstrServerURL + "/api/users/notifications/direct_messages.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
            }

            string pstrParameters = string.Empty;
            //Get the Private Message feeds
            requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.updateUI = pblnupdateUI;
            requestWrapper.strOffsetValue = pstrOffset;
            requestWrapper.strUpdated_at = updated_at;
            // Queued like the other read feeds with updateUI, offset and updated_at set on the
            // wrapper. The empty pstrOutput is returned without waiting for the reply.
            requestWrapper.GetResponseUsingQueue(GET_METHOD, pstrParameters, serverError, TransactionType.ETransNotificationFeedList, false);
            return pstrOutput;
        }
        #endregion Handle Notification

        #endregion
    }
}
