using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Net;
using Polenter.Serialization;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The client's file caches and uploads. The three dictionaries of strings are the image and chat-id
    /// caches that MainFrame saves and loads with SharpSerializer; the two synced-folder lists map a server
    /// folder path ("/Team/Docs") to an ArrayList of {folder ID, local folder path, ...}.
    /// </summary>
    public class FileUtilities
    {
        public static Dictionary<string, string> FenrodorImages_Cache = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorShareChatImages_Cache = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorUniqueChatID = new Dictionary<string, string>();
        public static Dictionary<string, ArrayList> FenrodorSyncedFolderList = new Dictionary<string, ArrayList>();
        public static Dictionary<string, ArrayList> FenrodorSyncedDeleteFolderList = new Dictionary<string, ArrayList>();
        public static Dictionary<string, string> FenrodorDirtyConversationList = new Dictionary<string, string>();

        public FileUtilities(MainFrame pobjMainfrme)
        {
            this.MainFrameControl = pobjMainfrme;
        }

        public MainFrame MainFrameControl { get; set; }

        /// <summary>
        /// Writes the synced-folder list to Helper.GetFenroDorSyncFolderListFile as XML, so that moving or
        /// renaming the sync root can rewrite the paths in the file as text.
        /// </summary>
        public static void saveFenroDorSyncFolderList()
        {
            try
            {
                new SharpSerializer(false).Serialize(FenrodorSyncedFolderList, Helper.GetFenroDorSyncFolderListFile(false));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FileUtilities.saveFenroDorSyncFolderList " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Reads back the synced-folder list saveFenroDorSyncFolderList wrote, when there is one.
        /// </summary>
        public static void loadFenroDorSyncFolderList()
        {
            try
            {
                string file = Helper.GetFenroDorSyncFolderListFile(false);
                if (File.Exists(file))
                {
                    FenrodorSyncedFolderList = (Dictionary<string, ArrayList>)new SharpSerializer(false).Deserialize(file);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FileUtilities.loadFenroDorSyncFolderList " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Uploads a new file into the folder. The reply's info table gives the short link ("path‡mlink")
        /// and the file ID; an UploadError status other than 200 gives the error text and false.
        /// </summary>
        public bool UploadFiles(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, ref BackgroundWorker pobjBackgroundWorker, out string uploadShortURL, out string uploadFileID, out string uploadFileErrorString)
        {
            string result = string.Empty;
            uploadShortURL = null;
            uploadFileID = null;
            uploadFileErrorString = null;
            try
            {
                FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                result = objFenroDorJsonConnector.UploadFile(pstrLocalFile, pstrFolderID, pstrHeaderFileName, MainFrameControl.launchFormOutlook, ref pobjBackgroundWorker);

                DataSet output = FenroDorJsonConnector.GetDataSetFromJSON(result, "UploadError");
                if (output != null && output.Tables["UploadError"] != null)
                {
                    if (output.Tables["info"] != null)
                    {
                        uploadShortURL = pstrLocalFile + "‡" + output.Tables["info"].Rows[0]["mlink"];
                        uploadFileID = output.Tables["info"].Rows[0]["id"].ToString();
                    }
                    else
                    {
                        string status = output.Tables[0].Rows[0]["status"].ToString();
                        uploadFileErrorString = output.Tables[0].Rows[0]["info"].ToString();
                        if (status != "200")
                        {
                            return false;
                        }
                    }
                }

                if (result.ToUpper() == "REQUESTCANCELED" || result.ToUpper() == "ERROR" || result == string.Empty)
                {
                    uploadFileErrorString = "ERROR";
                    return false;
                }
                return true;
            }
            catch (WebException objWebException)
            {
                Helper.WriteToLogFile("FileUtilities.UploadFiles " + objWebException.Message, LoggingLevel.Error, null, true);
                throw;
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("FileUtilities.UploadFiles " + objException.Message, LoggingLevel.Error, null, true);
                throw;
            }
        }

        /// <summary>
        /// Downloads the file at the address to the local path (chat media, pictures). A cancelled or failed
        /// download is reported and gives false.
        /// </summary>
        public bool DownloadFile(string lstrSourceFile, string lstrFullDestinationFilePath, ref BackgroundWorker pobjBackgroundWorker, bool pisRefreshlist = false)
        {
            int versionNo;
            try
            {
                FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string result = objFenroDorJsonConnector.DownloadFile(lstrSourceFile, lstrFullDestinationFilePath, out versionNo, ref pobjBackgroundWorker);
                if (result.ToUpper() == "REQUESTCANCELED" || result.ToUpper() == "ERROR" || result.Contains("404"))
                {
                    string lstrFileName = Path.GetFileName(lstrFullDestinationFilePath);
                    ConnectorHelper.ShowMessage("An unknown error has occurred. The file '" + lstrFileName + "' could not be downloaded. Please try again", "Connection Failed", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                    return false;
                }
                return true;
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("FileUtilities.DownloadFile " + objException.Message, LoggingLevel.Error, null, true);
                throw;
            }
        }

        /// <summary>
        /// Uploads a new version of the file with the given ID and returns the server's reply as it is
        /// ("" when nothing came back). The action type ("office" for documents from the Office add-ins)
        /// travels as the connector's comment argument.
        /// </summary>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, ref BackgroundWorker pobjBackgroundWorker, string actionType)
        {
            FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            return objFenroDorJsonConnector.UploadFileNewVersion(pstrLocalFile, pstrFileID, pstrClientVersionNo, pstrHeaderFileName, ref pobjBackgroundWorker, actionType);
        }
    }
}
