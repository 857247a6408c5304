/*
 * Turns text messages from the sync engine into UI state, activity-table rows and Explorer
 * refreshes, and sends settings and commands back through SocketEngine. AddListRequest strips each
 * message to its payload, escapes it and queues it under a lock, then starts the BackgroundWorker,
 * whose DoWork drains the queue, parses each item as JSON into FileSyncProgress and hands it to
 * ProcessSync_Request. That method dispatches on the fenrodorsync field; per-file events pass
 * through Syncing and UpdateCurrentDatatable, which write the per-run dataTable and copy rows into
 * the shared Constants.FENRODORSYNC_ACTIVITY table. An accepted StartSync message replaces
 * dataTable and EndSync reads its rows, so the two bracket each run.
 */
#region NameSpaces Used

using SeldaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Net;
using System.Xml.Linq;
using System.Net.NetworkInformation;



#endregion NameSpaces Used
namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Takes care of doing any operation received from FenroDor Sync
    /// </summary>
	public class FenroDorSyncHandler
    {

        /// <summary>
        /// Imports the Shell32 change-notification call. UpdateShell passes SHCNF_PATHW, so dwItem1
        /// must point to a null-terminated UTF-16 path, which is why the path is copied with
        /// Marshal.StringToHGlobalUni before the call and freed afterwards.
        /// </summary>
        [DllImport("Shell32.dll", CallingConvention = CallingConvention.StdCall)]

        private static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);


        #region Data Members

        //Created ResourceManager Instance
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Rows for the current sync run. StartSync replaces it with a fresh six-column table,
        /// UpdateCurrentDatatable inserts each new row at index 0, and StopSync reads the End* rows
        /// from it for the end-of-run notification.
        /// </summary>
        public DataTable dataTable = new DataTable();
        /// <summary>
        /// Raw payloads waiting for the worker thread. AddListRequest and DoWork both lock on this
        /// queue object before enqueueing or dequeueing, so the two threads never change it at the
        /// same time.
        /// </summary>
        Queue<string> backgroundQueue;
        /// <summary>
        /// One worker drains backgroundQueue. RunWorkerAsync cannot start it a second time while it
        /// is busy, so a single DoWork loop serves every item queued during its run.
        /// </summary>
        BackgroundWorker backroundWorker;
        MainFrame mainframe;
        /// <summary>
        /// Set in Syncing: true after a RemoteRemove event and false after a Remove event. GetRows
        /// reads it and withholds EndDelete rows from the end-of-run notification while it is true.
        /// </summary>
        bool Remote;
        /// <summary>
        /// Time of the first progress update in a run; the default value (year 1) means none has
        /// arrived yet. StopSync resets it, so the first progress update of the next run only
        /// records a time.
        /// </summary>
        System.DateTime previousTime;
        /// <summary>
        /// Folder_ID of the folder whose StartSync message was last accepted. An error for a
        /// disabled folder ends the run only when it belongs to this folder.
        /// </summary>
        string currentFolder = string.Empty;
        #endregion
        /// <summary>
        /// Creates the queue and wires DoWork before any request can arrive; the worker itself is
        /// not started until the first AddListRequest call.
        /// </summary>
        public FenroDorSyncHandler(MainFrame mainframe)
        {
            this.mainframe = mainframe;
            this.backgroundQueue = new Queue<string>();
            this.backroundWorker = new BackgroundWorker();
            this.backroundWorker.DoWork += new DoWorkEventHandler(this.backroundWorker_DoWork);
        }

        /// <summary>
        /// Accepts one raw socket message and keeps only the text after the first '='. For "a=b=c"
        /// the payload is "b=c"; with no '=' IndexOf returns -1 and the whole string is kept.
        /// </summary>
        public void AddListRequest(string data)
        {
            try
            {
                //セットイベント番号抽出
                int num = data.IndexOf('=');
                string result = data.Substring(num + 1, data.Length - num - 1);

                // Payloads starting with "ackping" end the call here, before anything is queued
                // and before the worker is started.
                if (result != null && result.StartsWith("ackping"))
                    return;

                // Empty payloads and a single NUL character are not queued, but the worker is
                // still started below, so items already waiting are processed.
                if (result != string.Empty && result != "\0")
                {
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire AddListRequest backgroundQueue", LoggingLevel.Debugging);

                    // The queue object is the lock shared with DoWork; lock logging is written
                    // before and after, so waits show up in the debug log.
                    lock (backgroundQueue)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock AddListRequest backgroundQueue", LoggingLevel.Debugging);
                            // The payload is XML-escaped here and turned back with
                            // WebUtility.HtmlDecode in DoWork before the JSON parse, so the
                            // escaping never reaches the parser.
                            this.backgroundQueue.Enqueue(SecurityElement.Escape(result));
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("FenroDorSyncHandler.AddListRequest():-Lock ", LoggingLevel.Exception);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock AddListRequest backgroundQueue", LoggingLevel.Debugging);
                        }
                    }
                }
                // Called after the lock is released. If the worker is already running,
                // RunBackgroundWorker swallows the refusal and the running loop picks up the new
                // item when it next checks the queue.
                RunBackgroundWorker();
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.AddListRequest():- " + ex1.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Items are dequeued one at a time under the lock, but decoding
        /// and processing happen outside it, so AddListRequest can keep queueing while a message is
        /// handled. When the queue empties the loop waits two seconds and starts over if new items
        /// arrived in that time.
        /// </summary>
        private void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                do
                {
                    // Count is read on each pass, so items added while earlier ones are processed
                    // are handled in the same run, in arrival order.
                    while (this.backgroundQueue.Count > 0)
                    {
                        string data = string.Empty;
                        Helper.WriteToLogFileForLock("Waiting For Lock to Acquire backroundWorker_DoWork backgroundQueue", LoggingLevel.Debugging);
                        lock (backgroundQueue)
                        {
                            try
                            {
                                Helper.WriteToLogFileForLock("Lock backroundWorker_DoWork backgroundQueue", LoggingLevel.Debugging);
                                // Dequeue happens inside the lock so two threads never take the
                                // same item; a failure here leaves data empty and is only logged.
                                data = this.backgroundQueue.Dequeue();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():-Lock ", LoggingLevel.Exception);
                            }
                            finally
                            {
                                Helper.WriteToLogFileForLock("Released Lock backroundWorker_DoWork backgroundQueue", LoggingLevel.Debugging);
                            }
                        }
                        // Undoes the XML escaping applied in AddListRequest, so quotes and angle
                        // brackets in file names reach the JSON parser as plain characters.
                        data = System.Net.WebUtility.HtmlDecode(data);
                        FileSyncProgress SyncProgress = JSON.JSONReader.ConvertJSONToObject<FileSyncProgress>(data);
                        // ProcessSync_Request discards a null result, so a payload that parses to
                        // nothing is dropped without further work.
                        ProcessSync_Request(SyncProgress);
                    }
                    // Keeps the worker alive for two seconds after the queue empties, so items
                    // arriving in that window are handled without a new RunWorkerAsync call.
                    System.Threading.Thread.Sleep(2000);
                } while (this.backgroundQueue.Count > 0);
            }
            catch (Exception ex)
            {
                // An exception from any message ends the whole run; items still queued wait until
                // the next AddListRequest starts the worker again.
                Helper.WriteToLogFile("FenroDorSyncHandler.backroundWorker_DoWork():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Reads the number after the last '/' as a Kind. For "x/y/4" the last segment is "4",
        /// which gives Kind.EndDownload.
        /// </summary>
        private Kind GetActivity(string message)
        {
            Kind kind = Kind.Context;
            string[] splittedMessage = message.Split('/');

            // String.Split on a non-null string returns at least one element, so the last segment
            // is always parsed; a non-numeric segment makes Convert.ToInt32 throw to the caller.
            if (splittedMessage.Count() > 0)
            {
                kind = (Kind)Convert.ToInt32(splittedMessage[splittedMessage.Count() - 1]);
            }
            return kind;
        }

        /// <summary>
        /// Get Rows from for given activity from dataTable
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="activity"></param>
        /// <returns></returns>
        private DataRow[] GetRows(DataTable dataTable, string activity)
        {
            try
            {
                DataRow[] dr = null;
                // While Remote is true, EndDelete requests return null, so StopSync passes no
                // delete rows to ShowNotification.
                if (activity == "EndDelete" && Remote) return dr;
                // The filter is built by concatenation; StopSync passes Kind names, which contain
                // no quotes. A table without an activity column yields null instead of an empty
                // array.
                if (dataTable.Columns.Contains("activity")) dr = dataTable.Select("activity='" + activity + "'");
                return dr;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. GetRows():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
            return null;
        }

        /// <summary>
        /// Run background
        /// </summary>
        public void RunBackgroundWorker()
        {
            try
            {
                // RunWorkerAsync throws InvalidOperationException while the worker is busy; the
                // empty catch turns that into a no-op and relies on the running DoWork loop to
                // reach the new item.
                backroundWorker.RunWorkerAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        ///  Create columns in data table if they dont exist
        /// </summary>
        /// <param name="clmName"></param>
        /// <param name="pdtDatatable"></param>
        public void AddColumnsToDT(string clmName, DataTable pdtDatatable, string defaultvalue = "")
        {
            // Adds a string column only when it is missing, so calling it again on the same table
            // changes nothing and keeps existing data. Rows added afterwards get defaultvalue in
            // that column.
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                DataColumn Name = new DataColumn(clmName);
                Name.DataType = typeof(string);
                Name.DefaultValue = defaultvalue;
                pdtDatatable.Columns.Add(Name);
            }
        }

        /// <summary>
        /// Each value in FenrodorSyncedFolderList is an ArrayList whose element 0 is the folder ID.
        /// The dictionary key, the folder name path, is returned. It returns null when no entry
        /// matches, and callers test for that.
        /// </summary>
        private string GetNameFromSyncedFolderList(string folderID)
        {
            foreach (ArrayList al in FileUtilities.FenrodorSyncedFolderList.Values)
            {

                // Element 0 is compared as text, so the stored folder ID and folderID must have
                // the same string form to match.
                if (al[0].ToString() == folderID)
                {
                    // The reverse lookup compares ArrayList references, so it returns the key that
                    // holds this exact list object; it scans the dictionary a second time to find
                    // it.
                    return FileUtilities.FenrodorSyncedFolderList.FirstOrDefault(x => x.Value == al).Key;
                }

            }
            return null;
        }

        /// <summary>
        /// Estimates the remaining time by scaling elapsed time by total over done. Index 0 is read
        /// as the total and index 1 as the part done: with 10,000 ms elapsed, total 100 and done
        /// 25, the full run is 40,000 ms and 30,000 ms remain.
        /// </summary>
        public TimeSpan CalculateTotalFileUploadTime(ulong[] llngarrProgressdata_total, DateTime m_operationStart_toal)
        {
            try
            {
                TimeSpan difftimeSpan = DateTime.Now.Subtract(m_operationStart_toal);//e.g. 1,2 m/s ==>(elapse*totalsz/prog-elapse)
                // When index 1 is zero the double division yields infinity or NaN;
                // Convert.ToDecimal on the next line then throws and the outer catch returns the
                // fixed large span.
                double totaltimetakenMillis = Convert.ToDouble((difftimeSpan.TotalMilliseconds * llngarrProgressdata_total[0])) / llngarrProgressdata_total[1];
                decimal millisToGo_total = Convert.ToDecimal(Convert.ToDouble((totaltimetakenMillis - difftimeSpan.TotalMilliseconds)));
                try
                {
                    // Results beyond plus or minus 922337203685477 ms are replaced by one fixed
                    // positive span, so a negative overrun also reports the large value rather
                    // than a negative time.
                    if (millisToGo_total > 922337203685477 || millisToGo_total < -922337203685477)
                        return TimeSpan.FromMilliseconds(922337203685476);
                    else
                    {
                        TimeSpan ts = TimeSpan.FromMilliseconds(Convert.ToDouble(millisToGo_total));
                        return ts;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the conversion returns the same fixed span as an overrun, so
                    // callers always get a TimeSpan and never an exception.
                    TimeSpan ts = TimeSpan.FromMilliseconds(922337203685476);
                    return ts;
                }

            }
            catch (Exception ex)
            {
                TimeSpan ts = TimeSpan.FromMilliseconds(922337203685476);
                return ts;
            }
        }

        /// <summary>
        /// Builds the user-facing text for a failed item from the csync instruction plus a numeric
        /// code that may be an HTTP-style code or a csync status code. path and errorMsg are used
        /// only by some branches, and unlisted instructions or codes fall back to a generic
        /// sentence.
        /// </summary>
        private string GetErrorString(int errorInstruction, bool isDirectory, int errorCode = 0, string path = "", string errorMsg = "")
        {
            // The cast does not check the value; a number with no matching member simply reaches
            // the default branch.
            csync_instructions_e instruction = (csync_instructions_e)errorInstruction;
            string error = string.Empty;
            switch (instruction)
            {
                case csync_instructions_e.CSYNC_INSTRUCTION_CONFLICT:
                    error = "Sync was unable to save your changes to the cloud as the file was recently updated by another user. Your changes have been saved to a local conflict file at the same folder location. You will need to redo your changes on the updated file and save again.";
                    break;

                case csync_instructions_e.CSYNC_INSTRUCTION_REMOVE:
                    // Under REMOVE, 403 puts the item path into the message, 4039 puts the path on
                    // a line of its own, 4035 gets a short fixed text, and any other code puts the
                    // application title from the resource bundle in the same slot.
                    if (errorCode == 403)
                    {
                        error = string.Format("Delete from {0} cloud failed. You may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", path);
                    }
                    else if (errorCode == 4039)
                        error = string.Format("Delete from cloud failed.\n {0} \nYou may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", path);
                    else if (errorCode == 4035)
                        error = "Tried to delete a non-deletable folder";
                    else
                        error = string.Format("Delete from {0} cloud failed. You may not have sufficient permissions to perform this action. The item will be re-downloaded by Sync. If you wish to stop syncing this item, please use the Add/Remove folders from the Sync Preferences to remove the folder containing this item.", resBundle.GetString("CommonResourceBundle", "appTitle"));
                
                break;

                case csync_instructions_e.CSYNC_INSTRUCTION_ERROR:
                    // Looked up first so the status text can serve as the fallback; a code with no
                    // case in GetcsyncErrorToString yields an empty string and the generic
                    // sentence is used instead.
                    string errorCodeString = GetcsyncErrorToString(errorCode);

                    // 1051 is CSYNC_STATUS_NOT_FOUND in the enum below, but this branch gives its
                    // own server-deletion text instead of the status text; 40323 gets the folder
                    // file-limit text.
                    if (errorCode == 1051)
                        error = "The Folder/File has been deleted on Server !!. There was an error in syncing this item.";
                    else if (errorCode == 40323)
                        error = "The folder has been blocked from syncing as the number of files in this folder exceeded maximum sync limit.\n\n1. Please contact your domain admin to move some files in different folder.\n2. After first step is done, please contact FenroDor customer support to unblock the folder.";
                    else
                        error = (errorCodeString != string.Empty) ? errorCodeString : "There was an error in syncing this item.";
                    break;

                case csync_instructions_e.CSYNC_INSTRUCTION_EVAL:
                    error = "There was an error in syncing this item.";
                    break;

                case csync_instructions_e.CSYNC_INSTRUCTION_EVAL_RENAME:
                    error = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_IGNORE:
                    error = "Sync is unable to process this file. The file has been ignored.";
                    break;

                case csync_instructions_e.CSYNC_INSTRUCTION_NEW:
                    // Under NEW, 400 is split by isDirectory into the folder-name or the file-name
                    // text, while 4001 and 4002 give those same two texts without looking at
                    // isDirectory. errorMsg is returned unchanged only when it contains the 700MB
                    // size sentence; any other code gets the retry text.
                    if (errorCode == 400)
                    {
                        if (isDirectory)
                            error = "Invalid folder name. Please ensure the folder name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        else
                            error = "Invalid file name/extension. Certain file types are not allowed to be uploaded by your domain admin. Also please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    }
                    else if (errorCode == 4001)
                        error = "Invalid folder name. Please ensure the folder name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    else if (errorCode == 4002)
                        error = "Invalid file name/extension. Certain file types are not allowed to be uploaded by your domain admin. Also please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    else if (errorCode == 40020)
                        error = "Unable to upload file as the size is too big. Maximum allowed file size is 2GB.";
                    else if (errorCode == 403)
                        error = "Sync was unable to upload/download this item at this time and will try again. Make sure you have sufficient permissions to perform this action in the cloud. You can also use the \"Retry Sync for pending files\" button above to force a retry.";
                    else if (errorCode == 4037)
                        error = "Sync was unable to upload this file. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    else if (errorCode == 4034)
                        error = "Sync was unable to upload this folder. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    else if (errorCode == 409)
                        error = "File with same name exists";
                    else if (errorCode == 4093)
                        error = "File with same name exists";
                    else if (errorMsg.Contains("File size larger than the max permitted 700MB"))
                        error = errorMsg;
                    else
                        error = "Sync was unable to upload/download this item at this time and will try again. Make sure you have sufficient permissions to perform this action in the cloud. You can also use the \"Retry Sync for pending files\" button above to force a retry.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_NONE:
                    // NONE returns straight away instead of breaking; the text is the same as the
                    // default branch.
                    return "There was an error in syncing this item.";
                case csync_instructions_e.CSYNC_INSTRUCTION_STAT_ERROR:
                    error = "There was an error in syncing this item.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_SYNC:
                    // Under SYNC only 40310 has its own text about uploading a new version; 403
                    // and every other code share the retry text.
                    if (errorCode == 403)
                        error = "Update failed due to a sync error and will be tried again. Please ensure you have sufficient permissions to perform this action in the cloud. \"Retry Sync for pending files\" button above can also be used if the retry fails.";
                    else if (errorCode == 40310)
                        error = "Sync was unable to upload a new version of this file. Make sure you have sufficient permissions to upload at this location in the cloud. You can also use the \"Retry failed items\" option in the menu above to force a retry.";
                    else
                        error = "Update failed due to a sync error and will be tried again. Please ensure you have sufficient permissions to perform this action in the cloud. \"Retry Sync for pending files\" button above can also be used if the retry fails.";
                    break;
                case csync_instructions_e.CSYNC_INSTRUCTION_RENAME:
                    // Under RENAME, 400 is split by isDirectory, 4036 and 40321 have their own
                    // texts, 409 and 40911 share one text, and 403 and any other code get the
                    // permission text.
                    if (errorCode == 400)
                    {
                        if (isDirectory)
                            error = "Rename/Move Failed due to an invalid folder name. Sync will re-download the original item to your desktop. Please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                        else
                            error = "Rename/Move Failed due to an invalid file name. Sync will re-download the original item to your desktop. Please ensure the name does not contain one or more of the following characters:/?*\\<>|:%#{}~^";
                    }
                    else if (errorCode == 403)
                        error = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    else if (errorCode == 4036)
                        error = "Rename/Move Failed as you may not have sufficient permissions to move/rename this item in the cloud. Sync will re-download the original item to your desktop.";
                    else if (errorCode == 40321)
                        error = "Move file to a folder where the user has insufficient permissions.";
                    else if (errorCode == 409)
                        error = "Rename/move to a folder name that already exists but not accessible to the user";
                    else if (errorCode == 40911)
                        error = "Rename/move to a folder name that already exists but not accessible to the user";
                    else
                        error = "Rename failed. You may not have sufficient permissions to rename this item in the cloud.";
                    break;
                // Any instruction without a case, for example an out-of-range cast value, gets the
                // generic sentence.
                default:
                    error = "There was an error in syncing this item.";
                    break;
            }
            return error;
        }

        /// <summary>
        /// Maps a csync status code to a sentence. Codes without a case, such as CSYNC_STATUS_OK,
        /// CSYNC_STATUS_ERROR, 1055 to 1062 and 1064 to 1066, return an empty string, which
        /// GetErrorString treats as no text. HTTP-style codes such as 403 also land there.
        /// </summary>
        public string GetcsyncErrorToString(int errcode)
        {
            csync_status_codes_e code = (csync_status_codes_e)errcode;
            string errorString = string.Empty;
            switch (code)
            {
                case csync_status_codes_e.CSYNC_STATUS_NO_LOCK:
                    errorString = "Sync failed to create a lock file.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_STATEDB_LOAD_ERROR:
                    errorString = "Sync failed to load the state db.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_STATEDB_WRITE_ERROR:
                    errorString = "Sync failed to write the state db.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_NO_MODULE:
                    errorString = "The plugin for sync could not be loaded. Please verify the installation!";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TIMESKEW:
                    errorString = "The system time on this client is different than the system time on the server. Please use a time synchronization service (NTP) on the server and client machines so that the times remain the same.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_FILESYSTEM_UNKNOWN:
                    errorString = "Sync could not detect the filesystem type.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TREE_ERROR:
                    errorString = "Sync got an error while processing internal trees.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_MEMORY_ERROR:
                    errorString = "Sync failed to reserve memory.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PARAM_ERROR:
                    errorString = "Sync fatal parameter error.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_UPDATE_ERROR:
                    errorString = "Sync processing step update failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_RECONCILE_ERROR:
                    errorString = "Sync processing step reconcile failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROPAGATE_ERROR:
                    errorString = "Sync processing step propagate failed.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_REMOTE_ACCESS_ERROR:
                    errorString = "The target directory does not exist. Please check the sync setup.";
                    break;

                // Remote create and remote stat failures share one text.
                case csync_status_codes_e.CSYNC_STATUS_REMOTE_CREATE_ERROR:
                case csync_status_codes_e.CSYNC_STATUS_REMOTE_STAT_ERROR:
                    errorString = "A remote file can not be written. Please check the remote access.";
                    break;

                // Local create and local stat failures share one text.
                case csync_status_codes_e.CSYNC_STATUS_LOCAL_CREATE_ERROR:
                case csync_status_codes_e.CSYNC_STATUS_LOCAL_STAT_ERROR:
                    errorString = "The local filesystem can not be written. Please check permissions.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROXY_ERROR:
                    errorString = "Sync failed to connect through a proxy.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PROXY_AUTH_ERROR:
                    errorString = "Sync could not authenticate at the proxy.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_LOOKUP_ERROR:
                    errorString = "Sync failed to lookup proxy or server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_SERVER_AUTH_ERROR:
                    errorString = "Sync failed to authenticate at the server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_CONNECT_ERROR:
                    errorString = "Sync failed to connect to the network.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_TIMEOUT:
                    errorString = "A network connection timeout happend.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_HTTP_ERROR:
                    errorString = "A HTTP transmission error happened.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_PERMISSION_DENIED:
                    errorString = "Sync failed due to not handled permission denied.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_NOT_FOUND:
                    errorString = "Sync failed to access";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_FILE_EXISTS:
                    errorString = "Sync tried to create a directory that already exists.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_OUT_OF_SPACE:
                    errorString = "Sync: No space available on the server.";
                    break;

                // OUT_OF_SPACE and QUOTA_EXCEEDED produce the same message.
                case csync_status_codes_e.CSYNC_STATUS_QUOTA_EXCEEDED:
                    errorString = "Sync: No space available on the server.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_UNSUCCESSFUL:
                    errorString = "Sync unspecified error.";
                    break;

                case csync_status_codes_e.CSYNC_STATUS_ABORTED:
                    errorString = "Aborted by the user";
                    break;
            }

            return errorString;
        }


        /// <summary>
        /// Update the activity data table
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="path"></param>
        private void UpdateActivityDatatable(DataRow dataRow, string path)
        {
            try
            {
                // Copies one row from the per-run table into the shared activity table, first
                // removing older rows with the same activity and name, then trims old history and
                // updates the first and last times kept on MainFrame.
                if (Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire UpdateActivityDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
                    // The lock is taken on the shared table object, the same one
                    // UpdateCurrentDatatable locks, so the two methods never edit it at once.
                    lock (Constants.FENRODORSYNC_ACTIVITY)
                    {
                        Helper.WriteToLogFileForLock("Lock UpdateActivityDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
                        // A table without a name column is rebuilt with the six standard columns;
                        // older tables lacking errorCode or isDirectory get those columns added,
                        // so the positional copy below sees the same layout as dataTable.
                        if (Constants.FENRODORSYNC_ACTIVITY == null || !Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                        {
                            Constants.FENRODORSYNC_ACTIVITY = new DataTable();
                            AddColoumTodataTable(Constants.FENRODORSYNC_ACTIVITY);
                        }
                        if (!Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("errorCode"))
                        {
                            AddColumnsToDT("errorCode", Constants.FENRODORSYNC_ACTIVITY, "");
                        }
                        if (!Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("isDirectory"))
                        {
                            AddColumnsToDT("isDirectory", Constants.FENRODORSYNC_ACTIVITY, "");
                        }
                        // Single quotes are doubled for the Select filter; a name "it's.txt/"
                        // becomes name='it''s.txt/' in the filter. The activity text is inserted
                        // as it stands.
                        string fileName = dataRow["name"].ToString().Replace("'", "''");
                        DataRow[] dRows = Constants.FENRODORSYNC_ACTIVITY.Select("[activity]='" + dataRow["activity"].ToString() + "' AND [name]='" + fileName + "'");
                        string existingErrorValue = string.Empty;
                        if (dRows.Count() > 0)
                        {
                            for (int i = 0; i < dRows.Count(); i++)
                            {
                                // Index 4 is errorCode in the order AddColoumTodataTable creates:
                                // name, activity, time, path, errorCode, isDirectory.
                                existingErrorValue = dRows[i][4].ToString();
                                // A match whose error text contains the folder-limit phrase is
                                // kept and ends the scan; matches before it are removed. Both
                                // paths leave existingErrorValue empty, so the new row is appended
                                // below.
                                if (existingErrorValue.Contains("Number of files in this folder exceeded"))
                                {
                                    existingErrorValue = "";
                                    break;
                                }
                                // Removing a row does not shift dRows, because Select returned a
                                // separate array.
                                Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(dRows[i]);
                                existingErrorValue = string.Empty;
                            }
                        }

                        if (existingErrorValue == string.Empty)
                        {
                            DataRow drNew = Constants.FENRODORSYNC_ACTIVITY.NewRow();
                            // ItemArray is copied by position, so both tables must keep the same
                            // column order for values to land in the right columns.
                            drNew.ItemArray = dataRow.ItemArray;
                            Constants.FENRODORSYNC_ACTIVITY.Rows.Add(drNew);
                        }
                        // firstSyncFileTime holds the tick count of the oldest activity row as
                        // text; an empty value means no first time has been stored yet.
                        if (MainFrame.firstSyncFileTime != string.Empty)
                        {
                            DateTime dt = new System.DateTime(Convert.ToInt64(MainFrame.firstSyncFileTime));
                            TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks - dt.Ticks);
                            // Once the oldest row is 30 or more days old, row 0 is removed and
                            // both times are refreshed from the rows left. A row from 31 days ago
                            // gives ts.Days of 31 and is dropped; each call removes at most one
                            // row.
                            if (ts.Days >= 30)
                            {
                                Constants.FENRODORSYNC_ACTIVITY.Rows.RemoveAt(0);
                                MainFrame.firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                                MainFrame.lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                            }

                        }
                        else
                        {
                            // With no stored first time, both times are seeded from the table,
                            // which now holds at least the row just added.
                            MainFrame.firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                            MainFrame.lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateActivityDatatable():-Lock " + ex.Message.ToString(), LoggingLevel.Exception);
            }
            finally
            {
                Helper.WriteToLogFileForLock("Released Lock UpdateActivityDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
            }
        }


        /// <summary>
        ///  Seup UI when sync starts
        /// </summary>
        /// <param name="message"></param>
        /// 
        private void StartSync(string message)
        {
            UpdaterDelegate updateingTasks = null;
            try
            {
                // Each run starts with a fresh table, so rows from the previous run no longer
                // reach the next end-of-run notification.
                dataTable = new DataTable();
                this.AddColoumTodataTable(dataTable);
                // The UI work is posted to the dispatcher because this method runs on the worker
                // thread; BeginInvoke returns at once without waiting.
                mainframe.Dispatcher.BeginInvoke(updateingTasks = delegate()
                {
                    // The animation starts only when its timer is not already running, so repeated
                    // start messages do not restart it.
                    if (!(mainframe.SyncdispatcherTimer.IsEnabled))
                    {
                        mainframe.StartSyncAnimation();
                    }
                    mainframe.fileSyncControl.StartSyncMessage();
                    // The folder label is updated on a new thread set to STA, the apartment state
                    // WPF requires for threads that create UI elements; a failure there is logged
                    // and does not reach the dispatcher callback.
                    Thread thr = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
                        }

                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("StartSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.Exception);
                        }
                    }));
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StartSync():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Creates the six string columns in a fixed order. UpdateActivityDatatable reads errorCode
        /// by index 4 and copies rows by position, so this order must not change.
        /// </summary>
        public void AddColoumTodataTable(DataTable dataTable)
        {
            AddColumnsToDT("name", dataTable, "");
            AddColumnsToDT("activity", dataTable, "");
            AddColumnsToDT("time", dataTable, "");
            AddColumnsToDT("path", dataTable, "");
            AddColumnsToDT("errorCode", dataTable, "");
            AddColumnsToDT("isDirectory", dataTable, "");
        }  

        /// <summary>
        /// Lets StopSync start updateSyncUI asynchronously through BeginInvoke.
        /// </summary>
        private delegate void DoWorkDelegateforSync(string message);
        /// <summary>
        /// Parameterless callback type used with Dispatcher.BeginInvoke throughout the class.
        /// </summary>
        public delegate void UpdaterDelegate();

        /// <summary>
        /// Runs when sync process is stopped . Update the UI accordingly
        /// </summary>
        /// <param name="message"></param>
        /// 
        private void StopSync(string message)
        {
            try
            {
                // Collects this run's finished downloads, deletes and renames before
                // ClearRuntimeData runs; the delete array is null while Remote is true.
                DataRow[] dtDownload = GetRows(dataTable, Kind.EndDownload.ToString());
                DataRow[] dtDelete = GetRows(dataTable, Kind.EndDelete.ToString());
                DataRow[] dtRename = GetRows(dataTable, Kind.EndRename.ToString());
                mainframe.ShowNotification(dtDownload, dtDelete, dtRename);
                mainframe.ClearRuntimeData();
                // Resetting previousTime makes the first progress update of the next run only
                // record a time.
                previousTime = default(DateTime);

                DoWorkDelegateforSync updateSync = new DoWorkDelegateforSync(updateSyncUI);
                // BeginInvoke on the delegate runs updateSyncUI asynchronously, so StopSync
                // returns without waiting for the label update.
                updateSync.BeginInvoke(message, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StopSync():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }


        public void updateSyncUI(string message)
        {
            try
            {
                mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StopSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Tells Explorer that a path changed so its display is refreshed. For an existing
        /// directory the sync root is notified first and then the directory; for any other path
        /// only that item is notified.
        /// </summary>
        public void UpdateShell(string path)
        {
            // Unmanaged UTF-16 copy of the path; the finally block frees it on every exit.
            IntPtr file = Marshal.StringToHGlobalUni(path);
            try
            {
                if (Directory.Exists(path))
                {
                    Console.WriteLine("Dir--path=" + path);
                    IntPtr parentdir = Marshal.StringToHGlobalUni(Constants.FENRODORSYNCFOLDERPATH);
                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT, parentdir, IntPtr.Zero);
                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT, file, IntPtr.Zero);
                    // Only directory refreshes update the static lastShellRefreshTime.
                    lastShellRefreshTime = System.DateTime.Now;
                    // The root-path copy is freed here, right after both notifications; the item
                    // copy waits for the finally block.
                    Marshal.FreeHGlobal(parentdir);
                }
                else
                {
                    Console.WriteLine("file--path=" + path);
                    SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEITEM, HChangeNotifyFlags.SHCNF_PATHW | HChangeNotifyFlags.SHCNF_FLUSHNOWAIT, file, IntPtr.Zero);
                }
            }
            catch (Exception ex1)
            {

            }
            finally
            {
                Marshal.FreeHGlobal(file);
            }

        }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Shell change event IDs for the wEventId argument; UpdateShell sends only
        /// SHCNE_UPDATEITEM.
        /// </summary>
        private enum HChangeNotifyEventID : int
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 8,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000,
            SHCNE_UPDATEITEM = 0x00002000
        }

        /// <summary>
        /// Values for uFlags: the low values tell the shell how to read dwItem1 and dwItem2
        /// (SHCNF_PATHW means wide-character paths), and the FLUSH values are or-ed in to control
        /// whether the call waits for processing.
        /// </summary>
        public enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 3,
            SHCNF_IDLIST = 0,
            SHCNF_PATHA = 1,
            SHCNF_PATHW = 5,
            SHCNF_PRINTERA = 2,
            SHCNF_PRINTERW = 6,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        /// <summary>
        /// Activity kinds for sync events. getFileStatusKind maps each message to one of these,
        /// GetActivity parses one from a number, and the member names are stored as text in the
        /// activity column.
        /// </summary>
        public enum Kind
        {
            Invalid = 0,
            Context = 1,
            StartDownload = 2,
            StartUpload = 3,
            EndDownload = 4,
            EndUpload = 5,
            EndSync = 6,
            StartDelete = 7,
            EndDelete = 8,
            EndRename = 9,
            SoftError = 10,
            NormalError = 11,
            FatalError = 12,
            Modified = 13,
            ProgressUpdate = 14,
            Remove = 15,
            Rename = 16,
            New = 17,
            RemoteRemove = 18,
            DeleteLocal = 19,
            AddRootFolder = 20,
            Ignore = 21
        }

        /// <summary>
        /// Status codes matched by GetcsyncErrorToString. GetErrorString passes HTTP-style codes
        /// through the same int parameter, so values like 403 find no member case and give an empty
        /// string.
        /// </summary>
        public enum csync_status_codes_e
        {
            CSYNC_STATUS_OK = 0,
            CSYNC_STATUS_ERROR = 1024,
            CSYNC_STATUS_UNSUCCESSFUL = 1025,
            CSYNC_STATUS_NO_LOCK = 1026,
            CSYNC_STATUS_STATEDB_LOAD_ERROR = 1027,
            CSYNC_STATUS_STATEDB_WRITE_ERROR = 1028,
            CSYNC_STATUS_NO_MODULE = 1029,
            CSYNC_STATUS_TIMESKEW = 1030,
            CSYNC_STATUS_FILESYSTEM_UNKNOWN = 1031,
            CSYNC_STATUS_TREE_ERROR = 1032,
            CSYNC_STATUS_MEMORY_ERROR = 1033,
            CSYNC_STATUS_PARAM_ERROR = 1034,
            CSYNC_STATUS_UPDATE_ERROR = 1035,
            CSYNC_STATUS_RECONCILE_ERROR = 1036,
            CSYNC_STATUS_PROPAGATE_ERROR = 1037,
            CSYNC_STATUS_REMOTE_ACCESS_ERROR = 1038,
            CSYNC_STATUS_REMOTE_CREATE_ERROR = 1039,
            CSYNC_STATUS_REMOTE_STAT_ERROR = 1040,
            CSYNC_STATUS_LOCAL_CREATE_ERROR = 1041,
            CSYNC_STATUS_LOCAL_STAT_ERROR = 1042,
            CSYNC_STATUS_PROXY_ERROR = 1043,
            CSYNC_STATUS_LOOKUP_ERROR = 1044,
            CSYNC_STATUS_SERVER_AUTH_ERROR = 1045,
            CSYNC_STATUS_PROXY_AUTH_ERROR = 1046,
            CSYNC_STATUS_CONNECT_ERROR = 1047,
            CSYNC_STATUS_TIMEOUT = 1048,
            CSYNC_STATUS_HTTP_ERROR = 1049,
            CSYNC_STATUS_PERMISSION_DENIED = 1050,
            CSYNC_STATUS_NOT_FOUND = 1051,
            CSYNC_STATUS_FILE_EXISTS = 1052,
            CSYNC_STATUS_OUT_OF_SPACE = 1053,
            CSYNC_STATUS_QUOTA_EXCEEDED = 1054,
            CSYNC_STATUS_SERVICE_UNAVAILABLE = 1055,
            CSYNC_STATUS_FILE_SIZE_ERROR = 1056,
            CSYNC_STATUS_CONTEXT_LOST = 1057,
            CSYNC_STATUS_MERGE_FILETREE_ERROR = 1058,
            CSYNC_STATUS_CSYNC_STATUS_ERROR = 1059,
            CSYNC_STATUS_OPENDIR_ERROR = 1060,
            CSYNC_STATUS_READDIR_ERROR = 1061,
            CSYNC_STATUS_OPEN_ERROR = 1062,
            CSYNC_STATUS_ABORTED = 1063,
            CSYNC_STATUS_INDIVIDUAL_IS_SYMLINK = 1064,
            CSYNC_STATUS_INDIVIDUAL_IGNORE_LIST = 1065,
            CSYNC_STATUS_INDIVIDUAL_IS_INVALID_CHARS = 1066
        }

        /// <summary>
        /// Static, so it is shared by every handler instance; written by UpdateShell on each
        /// directory refresh.
        /// </summary>
        private static DateTime lastShellRefreshTime = DateTime.Now;

        

        /// <summary>
        /// Pending cleanup entries of the form "localFolder‡key", shared by all instances.
        /// DeleteLocalFolder removes each entry once it has been handled.
        /// </summary>
        private static List<string> deleteDatabasePath = new List<string>();

        /// <summary>
        /// True while a cleanup pass is running; DeleteDatabase_LocalFolder starts a new pass only
        /// when it is false.
        /// </summary>
        private static bool deleting = false;
        public void DeleteDatabase_LocalFolder(string folderPath)
        {
            try
            {
                // An entry already pending is not added twice, so repeated requests for one folder
                // share a single pass.
                if (!deleteDatabasePath.Contains(folderPath))
                    deleteDatabasePath.Add(folderPath);

                // A request made while a pass runs only joins the list; the running pass reaches
                // it on its loop or its next retry.
                if (!deleting)
                {
                    DeleteLocalFolder();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. DeleteDatabase_LocalFolder():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        public void DeleteLocalFolder()
        {
            try
            {
                for (int i = 0; i <= deleteDatabasePath.Count - 1; i++)
                    try
                    {
                        // Set on each item, so the flag stays true for the rest of the pass even
                        // after a failed item cleared it.
                        deleting = true;
                        string[] result;
                        var folderPath = deleteDatabasePath[i];
                        // The entry is split on '‡': part 0 is the local folder, part 1 the
                        // synced-folder key. An entry without the separator throws at result[1],
                        // is caught below, and stays in the list.
                        result = Regex.Split(folderPath, "‡");
                        string localFolder = result[0];
                        string key = result[1];
                        // An entry whose folder no longer exists is simply dropped from the list.
                        if (Directory.Exists(localFolder))
                        {
                            // The entry is handled only when no top-level .csync_* file exists,
                            // the app is paused, the sync process is not running, or
                            // IsFolderDeleteable returns true; otherwise it stays in the list for
                            // the retry.
                            string[] syncFiles = Directory.GetFiles(localFolder, ".csync_*", SearchOption.TopDirectoryOnly);
                            if (syncFiles.Length == 0 || this.mainframe.mainApplicationWindowObject.pause == true || !Helper.IsFenroDorSyncRunning() || Helper.IsFolderDeleteable(localFolder))
                            {
                                bool deleteChildSubfolder = false;
                                if (Directory.Exists(localFolder))
                                {
                                    // The child check runs first; the parent check runs only when
                                    // no synced child was found.
                                    deleteChildSubfolder = checkChildFolderSelected(key);
                                    if (!deleteChildSubfolder)
                                        deleteChildSubfolder = checkRootLevelFolderSelected(key);
                                }
                                // If a child or the parent of this key is still synced, the key is
                                // dropped from FenrodorSyncedDeleteFolderList instead, and the
                                // local folder is left in place.
                                if (!deleteChildSubfolder)
                                {
                                    Helper.WriteToLogFile("DeleteLocalFolder() parent/local folder not selected::- " + localFolder, LoggingLevel.Exception, null, false);
                                    if (Directory.Exists(localFolder))
                                    {
                                        Helper.WriteToLogFileForLock("Waiting For Lock to Acquire DeleteLocalFolder _DBLock", LoggingLevel.Debugging);
                                        // Takes the database lock shared through
                                        // MainWindow._DBLock; only the lock logging runs inside
                                        // it.
                                        lock (MainWindow._DBLock)
                                        {
                                            try
                                            {
                                                Helper.WriteToLogFileForLock("Lock DeleteLocalFolder _DBLock", LoggingLevel.Debugging);
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("FenroDorSyncHandler. DeleteLocalFolder():-Lock " + ex.Message.ToString(), LoggingLevel.Exception);
                                            }
                                            finally
                                            {
                                                Helper.WriteToLogFileForLock("Released Lock DeleteLocalFolder _DBLock", LoggingLevel.Debugging);
                                            }
                                        }
                                    }
                                }
                                else
                                    FileUtilities.FenrodorSyncedDeleteFolderList.Remove(key);
                                // The handled entry leaves the list whichever branch ran above.
                                deleteDatabasePath.Remove(folderPath);
                            }
                        }
                        else
                            deleteDatabasePath.Remove(folderPath);
                    }
                    catch (Exception ex)
                    {
                        // A failing item clears the flag and is logged; the loop goes on with the
                        // next entry and the failed one stays for the retry.
                        deleting = false;
                        Helper.WriteToLogFile("FenroDorSyncHandler. DeleteLocalFolder():- " + ex.Message.ToString(), LoggingLevel.Exception);
                    }
                // Entries that are still blocked are retried every 5 seconds until the list is
                // empty. Each retry is a nested call, and the deleting flag stays set until the
                // list is empty, so no second pass starts meanwhile.
                if (deleteDatabasePath.Count > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    DeleteLocalFolder();
                }
                deleting = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. DeleteLocalFolder() main:- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// The match is a case-insensitive prefix match on whole path segments. Any longer synced
        /// key that starts with this key counts as a child.
        /// </summary>
        private bool checkChildFolderSelected(string pstrKey)
        {
            bool isChild = false;
            foreach (string Key in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                // pstrKey "/A/B" is tested as the prefix "/A/B/", so "/a/b/c" counts as a child
                // but "/A/BC" does not. The length check excludes a key equal to pstrKey, such as
                // "/A/B/" when pstrKey is "/A/B/".
                if (Key.ToUpper().StartsWith(pstrKey.ToUpper().TrimEnd('/') + "/", StringComparison.Ordinal) && Key.Length > pstrKey.Length)
                {
                    isChild = true;
                    break;
                }
            }
            return isChild;
        }

        /// <summary>
        /// True when the key one level up is itself a synced folder: for "/Team/Docs" the parent
        /// key is "/Team", compared case-insensitively.
        /// </summary>
        private bool checkRootLevelFolderSelected(string pstrKey)
        {
            bool isRootLevel = false;
            int inx = pstrKey.LastIndexOf('/');
            // A key with no '/' makes LastIndexOf return -1 and Substring throw; DeleteLocalFolder
            // catches that per item. For "/Docs" the parent is the empty string.
            string parentkey = pstrKey.Substring(0, inx);

            foreach (string Key in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (Key.ToUpper() == parentkey.ToUpper())
                {
                    isRootLevel = true;
                    break;
                }
            }
            return isRootLevel;
        }

        /// <summary>
        /// Moves the contents of a folder queued for deletion to the Recycle Bin while sparing
        /// subfolders that are still synced.
        /// </summary>
        private void deleteChildFolders(string pstrKey)
        {
            try
            {
                string itemsDontDelete = string.Empty;
                string localFolder = string.Empty;

                // Only keys present in the delete list are handled; element 1 of that entry is the
                // local folder to clear.
                if (!FileUtilities.FenrodorSyncedDeleteFolderList.ContainsKey(pstrKey)) return;

                Helper.WriteToLogFile("deleteChildFolders() parent/local folder selected::- " + pstrKey, LoggingLevel.Exception, null, false);

                ArrayList alDeleteList = FileUtilities.FenrodorSyncedDeleteFolderList[pstrKey];
                localFolder = alDeleteList[1].ToString();

                foreach (string Key in FileUtilities.FenrodorSyncedFolderList.Keys)
                {
                    // Contains is a plain substring test on the key, so "/A" also matches "/AB/x".
                    // The local paths of matching synced folders are joined into one string with
                    // no separator.
                    if (Key.Contains(pstrKey))
                    { 
                        alDeleteList = FileUtilities.FenrodorSyncedFolderList[Key];
                        itemsDontDelete = itemsDontDelete + alDeleteList[1].ToString();
                    }
                }

                if (Directory.Exists(localFolder))
                {
                    DirectoryInfo dir = new DirectoryInfo(localFolder);
                    DirectoryInfo[] dirs = dir.GetDirectories();
                    // Files directly in the folder are recycled only when at least one synced path
                    // was found; with none, files are left and only subfolders are recycled.
                    if (itemsDontDelete != string.Empty)
                    {
                        Helper.WriteToLogFile("deleteChildFolders() parent folder content deleted::- " + localFolder, LoggingLevel.Exception, null, false);
                        foreach (FileInfo file in dir.GetFiles())
                            Helper.MoveToRecycleBin(file.FullName); //Delete Parent Folder Content
                    }

                    //Loop till Child SubFolder
                    foreach (DirectoryInfo Dr in dirs)
                    {
                        // A subfolder is spared when its full path appears anywhere inside the
                        // joined string of synced local paths.
                        if (!itemsDontDelete.Contains(Dr.FullName))
                        {
                            Helper.WriteToLogFile("deleteChildFolders() folder deleted::- " + Dr.FullName, LoggingLevel.Exception, null, false);
                            try
                            {
                                // A failure on one subfolder is logged and the loop continues with
                                // the next.
                                Helper.MoveToRecycleBin(Dr.FullName);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("StartUpdate deleteChildFolders 1=" + ex.Message, LoggingLevel.Exception);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the shared deleting flag on any other failure.
                deleting = false;
                Helper.WriteToLogFile("deleteChildFolders 2=" + ex.Message, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Send the proxy, speed and log level settings to FenroDorSync.exe
        /// </summary>
        /// <param name="proxyType">Proxy type</param>
        /// <param name="phost">Host</param>
        /// <param name="pPort">Port</param>
        /// <param name="pneedsAuth">Whether Authentication is required</param>
        /// <param name="pUser">Username</param>
        /// <param name="pPassword"> Password</param>
        /// <param name="syncDownloadLimitValue">Download Limit value</param>
        /// <param name="syncUploadLimitValue"> Upload Limit value</param>
        /// <param name="syncDownloadBandwidthSelectedOption">Whether to use Download Limit or not</param>
        /// <param name="syncUploadBandwidthSelectedOption">Whether to use Upload Limit or not</param>
        /// <param name="logLevel">Log Level</param>
        public void SendFenroDorSync_CFG_File(string proxyType, string phost, string pPort, string pneedsAuth, string pUser, string pPassword,
            string syncDownloadBandwidthSelectedOption, string syncUploadBandwidthSelectedOption, string syncDownloadLimitValue, string syncUploadLimitValue, int logLevel)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string ProxysendStr = string.Empty;
                #region Write Proxy Settings
                // Proxy settings are sent only when the host has at least two characters;
                // otherwise ProxysendStr stays empty and nothing is sent for the proxy.
                if (phost != string.Empty && phost.Length > 1)//Host
                {
                    ProxysendStr = "mfwtosync=setproxysettings";
                    // Each setting is written both as an INI-style line in sb and as a
                    // slash-separated field in ProxysendStr.
                    sb.Append(Environment.NewLine).Append("[Proxy]").Append(Environment.NewLine);
                    // The type digit follows the command name directly: ManualProxy with host
                    // "proxy", port "8080" and needsAuth "True" gives
                    // "mfwtosync=setproxysettings3/proxy/8080/true/" followed by user and password
                    // fields. An unknown proxyType adds no digit.
                    switch (proxyType)
                    {
                        case ("NoProxy")://Type
                            sb.Append("type=2").Append(Environment.NewLine);
                            ProxysendStr = ProxysendStr + "2";
                            break;

                        case ("InternetProxy"):
                            sb.Append("type=0").Append(Environment.NewLine);
                            ProxysendStr = ProxysendStr + "0";
                            break;

                        case ("ManualProxy"):
                            sb.Append("type=3").Append(Environment.NewLine);
                            ProxysendStr = ProxysendStr + "3";
                            break;

                        default:
                            break;
                    }

                    sb.Append("host=").Append(phost).Append(Environment.NewLine);//Host
                    ProxysendStr = ProxysendStr + "/" + phost;

                    sb.Append("port=").Append(pPort).Append(Environment.NewLine);//Port
                    ProxysendStr = ProxysendStr + "/" + pPort;

                    sb.Append("needsAuth=").Append(pneedsAuth.ToLower()).Append(Environment.NewLine);//Needs Auth
                    ProxysendStr = ProxysendStr + "/" + pneedsAuth.ToLower();

                    sb.Append("user=").Append(pUser).Append(Environment.NewLine);//Username
                    ProxysendStr = ProxysendStr + "/" + pUser;

                    sb.Append("pass=\"@ByteArray(" + pPassword + ")\"").Append(Environment.NewLine).Append(Environment.NewLine);//Password
                    ProxysendStr = ProxysendStr + "/" + pPassword;
                }
                #endregion

                #region Write speed settings
                string speedsendStr = string.Empty;
                // The bandwidth command prefix is added only when at least one limit value is
                // given.
                if (syncDownloadLimitValue != string.Empty || syncUploadLimitValue != string.Empty)//Bandwidth Limit Checkbox is checked
                {
                    sb.Append("[BWLimit]").Append(Environment.NewLine);
                    speedsendStr = "mfwtosync=setbandwidthlimits";
                }
                // The download field is "false" for option 1 and "true" for option 2, and stays
                // empty for other options; with no download limit it is "0".
                if (syncDownloadLimitValue != string.Empty)
                {
                    switch (syncDownloadBandwidthSelectedOption)
                    {
                        case "1":
                            sb.Append("useDownloadLimit=false").Append(Environment.NewLine);
                            speedsendStr += "false";
                            break;
                        case "2":
                            speedsendStr += "true";
                            sb.Append("useDownloadLimit=true").Append(Environment.NewLine);
                            break;
                    }
                }
                else
                {
                    speedsendStr += "0";
                }

                // The upload field follows a '/': option 1 gives 0, option 2 gives -1, option 3
                // gives 1; with no upload limit it is "/2".
                if (syncUploadLimitValue != string.Empty)
                {
                    switch (syncUploadBandwidthSelectedOption)
                    {
                        case "1":
                            sb.Append("useUploadLimit=0").Append(Environment.NewLine);
                            speedsendStr += "/0";
                            break;
                        case "2":
                            sb.Append("useUploadLimit=-1").Append(Environment.NewLine);
                            speedsendStr += "/-1";
                            break;
                        case "3":
                            sb.Append("useUploadLimit=1").Append(Environment.NewLine);
                            speedsendStr += "/1";
                            break;
                    }
                }
                else
                {
                    speedsendStr += "/2";
                }
                // Limits are appended last as d= and u=. Download "500" with option 2 and upload
                // "100" with option 3 give "mfwtosync=setbandwidthlimitstrue/1/d=500/u=100".
                if (syncDownloadLimitValue != string.Empty)
                {
                    sb.Append("downloadLimit=").Append(syncDownloadLimitValue).Append(Environment.NewLine);
                    speedsendStr = speedsendStr + "/d=" + syncDownloadLimitValue;
                }
                if (syncUploadLimitValue != string.Empty)
                {
                    sb.Append("uploadLimit=").Append(syncUploadLimitValue);
                    speedsendStr = speedsendStr + "/u=" + syncUploadLimitValue;
                }
                #endregion

                //Send to FenroDorSync
                if (speedsendStr != string.Empty)
                {
                    // Messages go out in a fixed order: bandwidth, then proxy, then log level.
                    SocketEngine.Send(speedsendStr);
                }

                if (ProxysendStr != string.Empty)
                {
                    SocketEngine.Send(ProxysendStr);
                }

                // Only level 5 selects Debug; every other value sends Error.
                string loglevel = "Error";
                //Log Level
                if (logLevel == 5)
                {
                    loglevel = "Debug";
                }
                SocketEngine.Send("mfwtosync=setloglevel/" + loglevel);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WriteFenroDorSync_CFG_File  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Send a command to sync
        /// </summary>
        /// <param name="parameter">Command that is to be sent to FenroDorSync.exe</param>
        /// <param name="folderID">Folder ID of the folder</param>
        public void SentToSocket(string parameter, string folderID)
        {
            try
            {
                // parameter and folderID are joined with no separator, so any separator must
                // already be at the end of parameter.
                string message = "mfwtosync=" + parameter + folderID;
                SocketEngine.Send(message);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SentToSocket  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Shows a dialog on the UI thread explaining that the emptied synced folder is not cleared
        /// in the cloud and that its local copy goes to the Recycle Bin.
        /// </summary>
        private void FolderNotDeleted(FileSyncProgress SyncProgress)
        {
            string FolderID = SyncProgress.Folder_ID;
            string foldername = GetNameFromSyncedFolderList(FolderID);

            int pos = 0;
            if (foldername.Contains('/'))
                pos = foldername.LastIndexOf('/');

            // Keeps only the last path segment for display: "/Team/Docs" becomes "Docs".
            foldername = foldername.Substring(pos + 1);

            mainframe.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
              {
                  String Title = string.Format("Delete all content", foldername);
                  String text = string.Format("You have chosen to empty the synced folder '{0}'. This action is presently not supported by Sync as a security measure, hence these files/folder will NOT be deleted from the {1} cloud. \nYour local '{0}' folder will be moved to the Recycle Bin of your computer along with its contents and will no longer appear in the list of synced folders.\n\nPlease use the {1} Web interface if you wish to remove all contents of this folder from the cloud.", foldername, resBundle.GetString("CommonResourceBundle", "appTitle"));

                  ConnectorHelper.ShowMessage(text, Title, "OnlineHelp", "DeleteSummary", mainframe.mainApplicationWindowObject);
                  // A YES result from the dialog opens the online help page in the default
                  // browser.
                  if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                  {
                      Helper.LaunchURLInDefaultBrowser("https://www.fenrodor.example/help/fenrodor-for-windows");
                  }
              }));
        }

        /// <summary>
        /// Picks the largest binary unit the size reaches and prints two decimals with one space
        /// before the unit: 1536 gives "1.50 KB", 5,242,880 gives "5.00 MB", 500 gives "500.00 B".
        /// UpdateProgressbar splits on that space, so the format must keep it.
        /// </summary>
        public string ConvertBytesToString(long sizeInBytes)
        {
            // Each unit is 1024 times the one before, so 1 GB here is 1,073,741,824 bytes.
            long k = 1024, m = k * 1024, g = m * 1024, t = g * 1024;
            string sizestr;
            double tempsize = sizeInBytes;

            if (sizeInBytes >= t)
            {
                tempsize /= t;
                sizestr = string.Format("{0:0.00}", tempsize) + " TB";
            }
            else if (sizeInBytes >= g)
            {
                tempsize /= g;
                sizestr = string.Format("{0:0.00}", tempsize) + " GB";
            }
            else if (sizeInBytes >= m)
            {
                tempsize /= m;
                sizestr = string.Format("{0:0.00}", tempsize) + " MB";
            }
            else if (sizeInBytes >= k)
            {
                tempsize /= k;
                sizestr = string.Format("{0:0.00}", tempsize) + " KB";
            }
            else
            {
                // Values below 1024, including negatives, stay in bytes with two decimals.
                sizestr = string.Format("{0:0.00}", tempsize) + " B";
            }
            return sizestr;
        }

        private void StartSync(FileSyncProgress SyncProgress)
        {
            UpdaterDelegate updateingTasks = null;
            try
            {
                // As in the string overload, each accepted start replaces the per-run table.
                dataTable = new DataTable();
                this.AddColoumTodataTable(dataTable);
                mainframe.Dispatcher.BeginInvoke(updateingTasks = delegate()
                {
                    if (!(mainframe.SyncdispatcherTimer.IsEnabled))
                    {
                        mainframe.StartSyncAnimation();
                    }
                    mainframe.fileSyncControl.StartSyncMessage();
                    // The label is the message type followed by the synced-folder name for
                    // Folder_ID, looked up when the dispatcher runs the callback rather than when
                    // the message arrived.
                    String message = SyncProgress.fenrodorsync + GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    Thread thr = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            mainframe.fileSyncControl.updatecurrentSyncingFolder(message);
                        }

                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("StartSync() updateSyncUIWithSyncIcon:- " + ex.Message.ToString(), LoggingLevel.Exception);
                        }
                    }));
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. StartSync():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Updates the shared progress values on the UI thread. Renames and moves update the file
        /// counts but skip the byte sizes.
        /// </summary>
        private void UpdateProgressbar(FileSyncProgress SyncProgress)
        {
            bool IsRenameOrMoving = SyncProgress.CSYNC_INSTRUCTION == csync_instructions_e.CSYNC_INSTRUCTION_RENAME;
            try
            {
                mainframe.Dispatcher.BeginInvoke(new Action(() =>
                {
              
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = (int)SyncProgress.CompletedFileCount;
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = (int)SyncProgress.TotalFileCount;
                    if (!IsRenameOrMoving)
                    {
                        // ConvertBytesToString output is split into number and unit: 1,572,864
                        // bytes gives "1.50 MB", stored as 1.50 and "MB". Formatting and parsing
                        // both use the current culture, so the decimal separator round-trips.
                        string[] arrFileSize = ConvertBytesToString(SyncProgress.CompletedSize).Split(' ');
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = arrFileSize[1];
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = Convert.ToDecimal(arrFileSize[0]);
                        string[] arrTotalFileSize = ConvertBytesToString(SyncProgress.TotalSize).Split(' ');
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = arrTotalFileSize[1];
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = Convert.ToDecimal(arrTotalFileSize[0]);
                    }
                    // The first update of a run records its time and returns before any status
                    // text is set.
                    if (previousTime.Year == 1)
                    {
                        previousTime = System.DateTime.Now;
                        return;
                    }
                    // The engine's estimate is stored first because the format on the following
                    // lines reads this field as an argument before overwriting it with the full
                    // tooltip text.
                    Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME=SyncProgress.TotalTimeEstimate; 
                    if (!IsRenameOrMoving)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format(Constants.NotificationIcon_ToolTip_Status, MainFrame.currentSyncingFolder_Name);
                        Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = string.Format(Constants.NotificationIcon_ToolTip_Progress, Constants.FENRODORSYNC_CURRENT_OPERATION, Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT, Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME);
                    }
                    else
                    {
                        // For renames and moves the status line carries the operation, completed
                        // and total counts and the folder name instead of a time estimate.
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Format(Constants.NotificationIcon_ToolTip_Status_rename, Constants.FENRODORSYNC_CURRENT_OPERATION, Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT, Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT, MainFrame.currentSyncingFolder_Name);
    
                    }
                    
                
                }));
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateProgressbar():- ", LoggingLevel.Exception);
            }

        }

        /// <summary>
        /// Process the Sync Message received from FenroDorSync.exe.Each message contains the csync instruction.
        /// </summary>
        /// <param name="SyncProgress"></param>
        private void Syncing(FileSyncProgress SyncProgress)
        {
            string message = "";
            try
            {
                Boolean IsValidFolder = true;
                // The kind decides every branch below; progress, transfer, rename, delete and
                // error kinds each take a different path.
                FenroDorSyncHandler.Kind activity = getFileStatusKind(SyncProgress);
                // For these kinds the synced-folder name for Folder_ID becomes the base of
                // message, the relative path used for row names.
                if (activity == Kind.Rename || activity == Kind.StartDownload || activity == Kind.StartUpload || activity == Kind.EndDownload || activity == Kind.EndDelete || activity == Kind.EndUpload || activity == Kind.RemoteRemove || activity == Kind.Remove || activity == Kind.Modified || activity == Kind.NormalError || activity == Kind.FatalError || activity == Kind.Ignore || activity == Kind.EndRename)
                {
                    message = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    if (message != null)
                    {
                        try
                        {
                            if (Kind.EndRename != activity)
                            {
                                string Prefix = string.Empty;
                                // Drops the first character and appends '/': "/Team/Docs" becomes
                                // "Team/Docs/". A failure here is swallowed and message keeps the
                                // folder name.
                                message = message.Substring(1, message.Length - 1) + '/' + Prefix;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                    {
                        // An unknown folder blocks row writing below, but shell refreshes still
                        // run for it.
                        IsValidFolder = false;
                        if (SyncProgress.Folder_ID != null)
                        {
                            Helper.WriteToLogFile("Could not process message :- " + SyncProgress.Folder_ID
                           + " --Synced Folder ID List does not contain folder. Instruction :-" + SyncProgress.CSYNC_INSTRUCTION, LoggingLevel.Exception, null, false);
                        }
                    }
                }

                string strActualMessage = string.Empty;
                string OldMessage = string.Empty;
                // Renames keep the folder name with its leading character, and build the old and
                // new relative paths from OriginalFileName and RenameTarget.
                if (activity == Kind.EndRename)
                {
                    string FenroDorDrive = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    OldMessage = FenroDorDrive + '/' + SyncProgress.OriginalFileName + '/';
                    message = FenroDorDrive + '/' + SyncProgress.RenameTarget + '/';
                }

                // Joins the sync root with the relative path; kinds outside the list above leave
                // message empty, so the path is the root itself.
                String path = Constants.FENRODORSYNCFOLDERPATH + message;
                if (activity == Kind.Ignore)
                {
                    // Ignored items use OriginalFileName alone instead of joining it to the sync
                    // root.
                    path = SyncProgress.OriginalFileName + "/";
                }

                // Root "C:\Sync\" with "Team/Docs/" gives "C:\Sync\Team/Docs/", then
                // "C:\Sync\Team\Docs\"; doubled backslashes are collapsed once.
                path = path.Replace('/', '\\');
                path = path.Replace("\\\\", "\\");
                int index = path.LastIndexOf('\\') + 1;
                // Cuts before the last backslash, so the trailing separator goes:
                // "C:\Sync\Team\Docs\" becomes "C:\Sync\Team\Docs". A path with no backslash makes
                // Substring(0, -1) throw, which the outer catch logs.
                path = path.Substring(0, index - 1);

                if (this.dataTable != null)
                {
                    // Progress messages only update counters and return before any row or shell
                    // refresh.
                    if (activity == Kind.ProgressUpdate)
                    {
                        this.UpdateProgressbar(SyncProgress);
                        return;
                   
                    }
                
                    // End-of-transfer and remove events: the run start time is set only while
                    // still at its default, and the current operation label follows the direction.
                    if (activity == Kind.EndDownload || activity == Kind.EndDelete || activity == Kind.EndUpload || activity == Kind.RemoteRemove || activity == Kind.Remove)
                    {
                        if (activity == Kind.EndDownload)
                        {
                            if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1)
                            {
                                Constants.FENRODOR_STARTSYNC_TIME = System.DateTime.Now;
                            }
                            Constants.FENRODORSYNC_CURRENT_OPERATION = "Downloading";
                        }
                        else if (activity == Kind.EndUpload)
                        {
                            if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1)
                            {
                                Constants.FENRODOR_STARTSYNC_TIME = System.DateTime.Now;
                            }
                            Constants.FENRODORSYNC_CURRENT_OPERATION = "Uploading";
                        }
                        else if (activity == Kind.RemoteRemove)
                        {
                            // Remote and local removals set the flag GetRows checks when building
                            // the end-of-run notification.
                            Remote = true;
                        }
                        else if (activity == Kind.Remove)
                        {
                            Remote = false;
                        }
                        // The row name is the relative folder plus OriginalFileName and '/', for
                        // example "Team/Docs/report.txt/". Rows are written only for known
                        // folders, while the shell refresh runs regardless.
                        if (IsValidFolder)
                            this.UpdateCurrentDatatable(SyncProgress, (message + SyncProgress.OriginalFileName + '/'), activity, path, SyncProgress.IsDirectory);
                        this.UpdateShell(path);
                    }
                    else if (activity == Kind.EndRename)
                    {
                        this.UpdateCurrentDatatable(SyncProgress, message, activity, path, SyncProgress.IsDirectory, OldMessage);
                        // Comparing the parent directories of the old and new paths picks
                        // "Renaming" when only the name changed and "Moving" otherwise:
                        // "/Team/a.txt/" to "/Team/b.txt/" is a rename, "/Team/sub/a.txt/" to
                        // "/Team/a.txt/" is a move.
                        string newParentFolderPath = Path.GetDirectoryName(message.TrimEnd('/'));
                        string oldParentFolderPath = Path.GetDirectoryName(OldMessage.TrimEnd('/'));
                        Constants.FENRODORSYNC_CURRENT_OPERATION = (newParentFolderPath == oldParentFolderPath) ? "Renaming" : "Moving";
                        strActualMessage = strActualMessage + "/10 MB/10 MB";
                        // The progress update runs after the operation label is set, so the rename
                        // tooltip shows the new label.
                        this.UpdateProgressbar(SyncProgress);
                        this.UpdateShell(path);
                    }
                    else if (activity == Kind.StartDownload)
                    {
                        // Start events only set the start time and operation label and refresh the
                        // shell; they write no row.
                        if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1)
                        {
                            Constants.FENRODOR_STARTSYNC_TIME = System.DateTime.Now;
                        }
                       
                        Constants.FENRODORSYNC_CURRENT_OPERATION = "Downloading";
                        this.UpdateShell(path);
                    }
                    else if (activity == Kind.StartUpload)
                    {
                        if (Constants.FENRODOR_STARTSYNC_TIME.Year == 1)
                        {
                            Constants.FENRODOR_STARTSYNC_TIME = System.DateTime.Now;
                        }
                        Constants.FENRODORSYNC_CURRENT_OPERATION = "Uploading";
                        this.UpdateShell(path);
                    }
                    else
                    {
                        if (this.dataTable != null)
                        {
                            if (activity == Kind.New || activity == Kind.Modified)
                            {
                                if (File.Exists(path))
                                {
                                    Constants.FENRODORSYNC_CURRENTFILESYNCED_PATH.Add(message);
                                }
                            }
                        }

                        if (this.dataTable != null)
                        {
                            // Error and ignore events are logged as full JSON and recorded only
                            // for known folders; the shell refresh still runs for unknown ones.
                            if (activity == Kind.NormalError || activity == Kind.FatalError || activity == Kind.SoftError || activity == Kind.Ignore)
                            {
                                if (IsValidFolder)
                                {
                                    String strErrorInfo = JSON.JSONWriter.ConvertObjectToJSON(SyncProgress);
                                    Helper.WriteToLogFile("****** Error in sync = " + strErrorInfo + "******", LoggingLevel.Exception, null, false);
                                    this.UpdateCurrentDatatable(SyncProgress, (message + SyncProgress.OriginalFileName + '/'), activity, path, SyncProgress.IsDirectory);
                                }
                                this.UpdateShell(path);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.Syncing():- " + ex.Message.ToString() + ex.StackTrace + "==message" + message, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Conflict counts as an error here, while FileIgnored and Restoration do not.
        /// ProcessSync_Request sends only error statuses through its disabled-folder checks.
        /// </summary>
        public bool IsSyncStatusError(FileSyncProgress SyncProgress)
        {
            Status pStatus = SyncProgress.FileStatus;
            switch (pStatus)
            {
                case Status.NoStatus:
                    return false;

                case Status.Success:
                    return false;

                case Status.FatalError:
                    return true;

                case Status.NormalError:
                    return true;

                case Status.SoftError:
                    return true;

                case Status.Conflict:
                    return true;

                case Status.FileIgnored:
                    return false;

                case Status.Restoration:
                    return false;

                default:
                    return false;
            }
        }


        /// <summary>
        /// Checks run in a fixed order and the first match wins: conflicts, Conflict and
        /// NormalError statuses and HTTP codes 400 to 599 come before everything else. NEW with
        /// HttpErrorCode 403 therefore becomes NormalError, not EndUpload.
        /// </summary>
        public Kind getFileStatusKind(FileSyncProgress pFileProgress)
        {
            csync_instructions_e instruction = pFileProgress.CSYNC_INSTRUCTION;
            Status Status = pFileProgress.FileStatus;
            Kind Kind = Kind.Context;

            if (csync_instructions_e.CSYNC_INSTRUCTION_CONFLICT == instruction || Status.Conflict == Status || Status.NormalError == Status
                || (pFileProgress.HttpErrorCode >= 400 && pFileProgress.HttpErrorCode <= 599))
            {
                Kind = Kind.NormalError;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_STAT_ERROR == instruction || Status.SoftError == Status)
            {
                Kind = Kind.SoftError;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_ERROR == instruction || Status.FatalError == Status)
            {
                Kind = Kind.FatalError;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_NONE == instruction || csync_instructions_e.CSYNC_INSTRUCTION_EVAL == instruction)
            {
                // NONE and EVAL instructions are treated as progress-only messages.
                Kind = Kind.ProgressUpdate;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_NEW == instruction || csync_instructions_e.CSYNC_INSTRUCTION_SYNC == instruction)
            {
                // NEW and SYNC map by direction; a direction that is neither Down nor Up leaves
                // the kind at Context.
                if (Direction.Down == pFileProgress.FileDirection)
                {
                    Kind = Kind.EndDownload;
                }
                if (Direction.Up == pFileProgress.FileDirection)
                {
                    Kind = Kind.EndUpload;
                }
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_REMOVE == instruction)
            {
                Kind = Kind.EndDelete;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_EVAL_RENAME == instruction || csync_instructions_e.CSYNC_INSTRUCTION_RENAME == instruction)
            {
                Kind = Kind.EndRename;
            }
            else if (csync_instructions_e.CSYNC_INSTRUCTION_IGNORE == instruction || Status.FileIgnored == Status)
            {
                // The ignore test comes after the instruction branches, so a FileIgnored status
                // paired with a NEW or REMOVE instruction is classified by the instruction.
                Kind = Kind.Ignore;
            }
            else
            {
                Kind = Kind.Context;
            }

            return Kind;
        }


        /// <summary>
        /// This method is called to process the sync message from sync.
        /// </summary>
        /// <param name="SyncProgress"></param>
        private void ProcessSync_Request(FileSyncProgress SyncProgress)
        {

            // A null message is discarded before any dispatch.
            if (SyncProgress == null || mainframe.mainApplicationWindowObject == null && mainframe.mainApplicationWindowObject.pause)
            {
                return;
            }
            try
            {
                UpdaterDelegate UpdatingUX = null;
                // fenrodorsync names the message type. The "Prepare" types are rewritten and fed
                // back through this method, and unknown types go straight to Syncing.
                if (SyncProgress.fenrodorsync == "SyncStatus")
                {
                    try
                    {
                        string FolderID = string.Empty;
                        string activity = string.Empty;
                        string ErrorInfo = string.Empty;
                        string message = string.Empty;
                        string typeOfMessage = SyncProgress.fenrodorsync;
                        FolderID = SyncProgress.Folder_ID;
                        // activity holds the kind as its number in text form.
                        activity = ((int)getFileStatusKind(SyncProgress)).ToString();
                        ErrorInfo = SyncProgress.ErrorString;
                        if (activity != string.Empty)
                        {
                            // Non-error statuses go straight to Syncing; error statuses first pass
                            // the disabled-folder checks.
                            if (!IsSyncStatusError(SyncProgress))
                            {
                                this.Syncing(SyncProgress);
                            }
                            else
                            {
                                if (!(mainframe.disbaleFolderList.Contains(FolderID)))
                                {
                                    // Looks up the folder in the directory listing with quotes
                                    // doubled. Status "4" in any matching row suppresses the row
                                    // and shell refresh, but the error tooltips are still applied.
                                    DataRow[] drArry = this.mainframe.fileSyncControl.mdtSyncDirectoryListing.Select("[id]='" + (FolderID ?? string.Empty).Replace("'", "''") + "'");
                                    Boolean isDisabled = false;
                                    foreach (DataRow dr in drArry)
                                    {
                                        if (dr["syncFolderStatus"].ToString() == "4")
                                            isDisabled = true;
                                    }
                                    if (!isDisabled)
                                        this.Syncing(SyncProgress);
                                    if (ErrorInfo != string.Empty)
                                    {
                                        this.mainframe.fileSyncControl.SetErrorToolTipForUITable(this.mainframe.fileSyncControl.mdtSyncDirectoryListing, FolderID, ErrorInfo);
                                        this.mainframe.fileSyncControl.SetActivityErrorTooltip(FolderID, ErrorInfo);
                                    }
                                }
                                else
                                {
                                    // For a folder in disbaleFolderList, an error on the folder
                                    // currently syncing ends the run by re-entering as EndSync;
                                    // errors for other disabled folders are dropped.
                                    if (currentFolder == FolderID)
                                    {
                                        SyncProgress.fenrodorsync = "EndSync";
                                        ProcessSync_Request(SyncProgress);
                                    }
                                }
                            }

                        }
                    }


                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ProcessSync_Request.Constants.SyncStatus:- " + ex.Message.ToString(), LoggingLevel.Exception);
                    }
                }

                else if (SyncProgress.fenrodorsync == "EndSync")
                {
                    // Clearing the start time lets the next start or end event of a new run record
                    // a fresh one.
                    Constants.FENRODOR_STARTSYNC_TIME = default(System.DateTime);
                    this.StopSync(SyncProgress.fenrodorsync);

                }
                else if (SyncProgress.fenrodorsync == "PrepareEndSync")
                {
                    // While the app is paused, PrepareEndSync is dropped and no end-of-run work
                    // happens.
                    if (!(mainframe.mainApplicationWindowObject.pause))
                    {
                        SyncProgress.fenrodorsync = "EndSync";
                        ProcessSync_Request(SyncProgress);
                    }
                    else
                    {
                        return;
                    }
                }
                else if (SyncProgress.fenrodorsync == "Discovering")
                {
                    // The scanning status uses the current folder name, and a non-empty
                    // OriginalFileName names the location shown in the operation text.
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Scanning " + MainFrame.currentSyncingFolder_Name;
                    if (SyncProgress.OriginalFileName != string.Empty)
                    {
                        Constants.FENRODORSYNC_CURRENT_OPERATION = string.Format("Searching Files in:  {0}", SyncProgress.OriginalFileName);
            
                    }
                }
                else if (SyncProgress.fenrodorsync == "PrepareStartSync")
                {
                    // PrepareStartSync is rewritten in place and handled by the StartSync branch
                    // on re-entry.
                    SyncProgress.fenrodorsync = "StartSync";
                    ProcessSync_Request(SyncProgress);
                }

                else if (SyncProgress.fenrodorsync == "StartSync")
                {
                    // A start is accepted only for a known folder; it resets the run start time,
                    // marks the socket as connected and records currentFolder.
                    string name = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);
                    if (name != null)
                    {
                        this.StartSync(SyncProgress);
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                        Constants.FENRODOR_STARTSYNC_TIME = default(System.DateTime);
                        Constants.FenroDorSync_Socket_Connected = true;
                        currentFolder = SyncProgress.Folder_ID;
                    }
                    else
                    {
                        // name is null in this branch, so the logged text carries only the message
                        // type.
                        Helper.WriteToLogFile("Could not process Start Sync message :- " + SyncProgress.fenrodorsync
                       + name + " --Synced Folder List does not contain folder.", LoggingLevel.Exception, null, false);
                    }
                }
                else if (SyncProgress.fenrodorsync == "socketconnected")
                {
                    mainframe.FenroDorSocketConnected();
                }
                else if (SyncProgress.fenrodorsync == "quitingsync")
                {
                    mainframe.FenroDorSocketDisconnected();
                }
                else if (SyncProgress.fenrodorsync == "BlacklistEmpty")
                {
                    // The alert is posted to the dispatcher because this code runs on the worker
                    // thread.
                    mainframe.Dispatcher.BeginInvoke(UpdatingUX = delegate()
                    {
                        mainframe.fileSyncControl.SetAlertMessage("No failed files found.");
                    });
                }
                else if (SyncProgress.fenrodorsync == "fullfolderdeleted")
                {
                }
                else
                {
                    // Any other message type is treated as a per-file event.
                    this.Syncing(SyncProgress);
                }
            }
            catch (Exception ex)
            {
                var msg = "";
                Helper.WriteToLogFile("ProcessSync_Request.Syncing():- " + ex.Message.ToString() + "==message==" + msg, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Add a row for the sync event to the current and activity data tables
        /// </summary>
        private void UpdateCurrentDatatable(FileSyncProgress SyncProgress, string message, Kind activity, string path, bool isDirectory, string RenameOldFileName="")
        {
            UpdaterDelegate UpdatingUX = null;
            UpdaterDelegate UpdatingUX2 = null;
            UpdaterDelegate UpdatingUX3 = null;
            try
            {
                // An ignored item whose file name is in the ignore list writes no row; the test is
                // made only when the path contains a dot.
                if (activity == Kind.Ignore && path.Contains("."))
                {
                    string fileName = path.Substring(path.LastIndexOf('\\') + 1);
                    if(Constants.STR_IGNORE_ITEM_LIST.Contains(fileName))
                         return;
                
                }
                
                // A table without the standard columns is rebuilt before NewRow, so the new row
                // has all six columns.
                if (!this.dataTable.Columns.Contains("name"))
                {
                    this.dataTable = new DataTable();
                    AddColoumTodataTable(dataTable);
                }
                DataRow errors = this.dataTable.NewRow();
                
                // The HTTP code is kept as text, and every code test below compares strings such
                // as "40323".
                string httperror = SyncProgress.HttpErrorCode.ToString(); //e.g. 409

                string strFolderName = string.Empty;
                if (activity == Kind.NormalError || activity == Kind.FatalError || activity == Kind.SoftError)
                {
                    // 40323 restarts sync through the menu handler on the UI thread; the row is
                    // still recorded below.
                    if (httperror == 40323.ToString())
                    {
                        this.mainframe.Dispatcher.BeginInvoke(UpdatingUX2 = delegate()
                        {
                            mainframe.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);

                        });
                    }
                    // 4038 or 40113 stop sync and quit the engine unless
                    // IsSyncIdReLinkAlreadyVisited is set; 40113 also shows a dialog. No row is
                    // written for either code.
                    if (httperror == 4038.ToString() || httperror == (40113).ToString())
                    {
                        if (!mainframe.IsSyncIdReLinkAlreadyVisited)
                        {
                            mainframe.StopSyncOnRequest();
                            mainframe.StopFenroDorSync("quit");

                            if (httperror == 40113.ToString())
                            {
                                this.mainframe.Dispatcher.BeginInvoke(UpdatingUX = delegate()
                                {
                                    ConnectorHelper.ShowMessage(string.Format("Sync is disabled for this domain. Please contact your {0} network administrator to enable Sync.", resBundle.GetString("CommonResourceBundle", "appTitle")), resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Exclamation", mainframe.mainApplicationWindowObject);
                                });
                            }

                        }
                        return;
                    }
                    // Error rows are recorded as "Pending Sync", with the GetErrorString text
                    // placed in the errorCode column.
                    errors["activity"] = "Pending Sync";
                    int instructionInt = Convert.ToInt32(SyncProgress.CSYNC_INSTRUCTION);
                    errors["errorCode"] = this.GetErrorString(instructionInt, isDirectory, Convert.ToInt32(httperror), path,SyncProgress.ErrorString).ToString();

                    // For 404 and 1051 the row is named after OriginalFileName with "//", and "/"
                    // plus OriginalFileName is used as the folder key; other errors take the
                    // synced-folder name.
                    if (404 == SyncProgress.HttpErrorCode || 1051 == SyncProgress.HttpErrorCode)
                    {
                        message = SyncProgress.OriginalFileName + "//";
                        strFolderName = '/' + SyncProgress.OriginalFileName;
                    }
                    else
                        strFolderName = GetNameFromSyncedFolderList(SyncProgress.Folder_ID);

                    errors["name"] = message;

                    string renamedFolderName = strFolderName;

                    // When that key is itself a synced folder for a 404 or 1051 error, the rename
                    // handler starts and nothing is recorded.
                    if (renamedFolderName != string.Empty && FileUtilities.FenrodorSyncedFolderList.ContainsKey(renamedFolderName))
                    {
                        if (httperror == "404" || httperror == "1051")
                        {
                            new RenameSyncRootFolderHandler(renamedFolderName, this.mainframe).StartRenameProcess();
                            return;
                        }
                    }
                    // Earlier "Pending Sync" rows for the same folder name plus "//" are removed
                    // from the activity table and the sync summary before the new row is added.
                    if (Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("name"))
                    {
                        strFolderName = strFolderName + "//";
                        strFolderName = strFolderName.Replace("'", "''");
                        DataRow[] drArray = Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + strFolderName + "' AND [activity]='Pending Sync'");
                        Helper.WriteToLogFileForLock("Waiting For Lock to UpdateCurrentDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
                        lock (Constants.FENRODORSYNC_ACTIVITY)
                        {
                            try
                            {
                                Helper.WriteToLogFileForLock("Lock UpdateCurrentDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
                                foreach (DataRow dr in drArray)
                                {
                                    this.mainframe.fileSyncControl.RemoveSyncSummaryRows(dr);
                                    Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(dr);
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateCurrentDatatable():- Lock", LoggingLevel.Exception);
                            }

                            finally
                            {
                                Helper.WriteToLogFileForLock("Released Lock UpdateCurrentDatatable FENRODORSYNC_ACTIVITY", LoggingLevel.Debugging);
                            }
                        }
                    }

                }
                else if (activity == Kind.Ignore)
                {
                    // Ignored items get a fixed activity label and no error text.
                    errors["activity"] = "Item ignored";
                    strFolderName = message;
                    errors["name"] = strFolderName;
                }
                else
                {
                    // Other kinds store their Kind name as activity; errorCode carries the old
                    // name for renames and is empty otherwise.
                    errors["activity"] = activity.ToString();
                    strFolderName = message;
                    errors["name"] = strFolderName;
                    errors["errorCode"] = RenameOldFileName;
                }        
                // Stored as ticks in a string column; UpdateActivityDatatable later parses these
                // back with Convert.ToInt64.
                errors["time"] = System.DateTime.Now.Ticks;
                errors["path"] = path;
                // The bool lands in a string column, so it is stored as "True" or "False".
                errors["isDirectory"] = isDirectory;
                // Inserting at index 0 keeps the newest row first, so Rows[0] below is always the
                // row just built.
                this.dataTable.Rows.InsertAt(errors, 0);
                
                // The row is not copied to the activity table for httperror "1063", which is
                // CSYNC_STATUS_ABORTED in the enum, nor for remove kinds.
                if (httperror != "1063"  && (activity != Kind.Remove && activity != Kind.StartDelete && activity != Kind.RemoteRemove))
                {
                    UpdateActivityDatatable(this.dataTable.Rows[0], path);
                }
                // 40322 acts only while sync is marked configured; the flag is cleared before
                // dispatching, so later messages with the same code do nothing. The UI then
                // unlinks sync, hides the tray icon and shows the upgrade message.
                if (httperror == (40322).ToString() && MainFrame.isFenroDorSyncConfigured)
                {
                    MainFrame.isFenroDorSyncConfigured = false;
                    this.mainframe.Dispatcher.BeginInvoke(UpdatingUX3 = delegate()
                    {
                        mainframe.callUnlinkSyncAPIandUpdateUI(this.mainframe.mainApplicationWindowObject);
                        mainframe.SetSyncTaskBarIconVisible(false);
                        mainframe.showUpgradeToEnterpriserVersionMessage(this.mainframe.mainApplicationWindowObject, 1);
                    });
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler. UpdateCurrentDatatable():- " + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }
    }
}
