/*
 * Drives the PowerPoint ribbon of an Office add-in. Office calls the public methods of PPTRibbon
 * through COM to fetch the ribbon markup, to ask for each control's label, image, visibility,
 * enabled and pressed state by control id, and to deliver clicks. The getter callbacks compute
 * their answers from thisAddIn.mobjOfficeApplication.CurrentDocument and from static flags on
 * OfficeApplication and Helper. Whenever a handler changes that state, it calls Invalidate or
 * InvalidateControl so Office asks again. Slow server work (update checks, merges, overwrites)
 * runs through delegate BeginInvoke on a thread-pool thread and comes back to the UI thread
 * through the Dispatcher captured when the click arrived. Server saves go through SaveDocument,
 * which parks the target in fields, runs the upload on a BackgroundWorker and blocks on a modal
 * progress window until RunWorkerCompleted closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using SeldaTra;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Drawing;
using SolnoTo.Properties;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
namespace SolnoTo
{
    /// <summary>
    /// ComVisible lets Office reach this class through COM. Office binds ribbon callbacks by the
    /// method names given in the ribbon XML returned by GetCustomUI, so renaming a public callback
    /// or changing its parameter list stops Office from calling it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class PPTRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        #region Common Members

        /// <summary>
        /// Stored by Ribbon_Load and used by many handlers to invalidate controls. Until
        /// Ribbon_Load has stored it, those calls throw NullReferenceException, which the
        /// surrounding catch blocks log or swallow.
        /// </summary>
        private IRibbonUI mobjCurrentRibbon;
        /// <summary>
        /// Only the one-argument constructor sets this. Almost every callback reaches the current
        /// document, the PowerPoint application and the ribbon through it, so an instance made with
        /// the parameterless constructor fails in those callbacks and falls into their catch
        /// blocks.
        /// </summary>
        private ThisAddIn thisAddIn;
        private ShareDocumentWindow mobjShareDocWindow;
        private PluginSettingWindow mobjPluginSettingWindow;
        /// <summary>
        /// Dialog used by sendUploadFileRequest to pick a folder and name for a document that is
        /// not yet on the server. Its mstrFolderID, mstrFileName, mobjSite and mblnIsClosed are
        /// read after ShowDialog returns.
        /// </summary>
        private SaveAs mobjSavePublishFile;  
        private OpenFile mobjOpenFile;
        /// <summary>
        /// Dialog used only by btnSaveAs_Click; like mobjSavePublishFile, its result fields are
        /// read after it closes, and mblnIsClosed decides whether the save goes ahead.
        /// </summary>
        private SaveAs mobjSaveAs;
        private TaskPaneWindow mobjTaskPaneWindow;
        private bool mblnIsLoginCalled = false;
        /// <summary>
        /// Set by btnSaveAs_Click just before SaveDocument so that SaveFileToCloud titles the
        /// progress window "Saving". SaveFileToCloud resets it as soon as it has been read, so it
        /// affects only one save.
        /// </summary>
        private bool mblnSaveAsClicked = false; 
        /// <summary>
        /// Receives the document's dsError when an upload completes with an error. It is written in
        /// lobjBackgroundWorker_RunWorkerCompleted and not read anywhere in this class.
        /// </summary>
        public System.Data.DataSet mdsUploadError;
        private ProgressBarWindow mobjProgressBarWindow;
        private ErrorMessageWindow mobjErrorMessageWindow; 
        MainWindow mobjMainWindow = new MainWindow();
        /// <summary>
        /// Set to true by both merge click handlers before Merge runs. DownLoadAndMerge reads it on
        /// the worker thread and copies it onto the document as mblnIsRibbonMergeClick.
        /// </summary>
        private bool mblnIsMergeClick = false;
        /// <summary>
        /// Acts as a load-once marker for DisableRibbon: while it is null the site list is fetched,
        /// and after the first call the cached mstrSites is reused for the life of this ribbon
        /// object.
        /// </summary>
        private SiteOffice lobjSite = null;
        private FenroDorSites lobjFenroDorSites = null;
        private List<SiteOffice> mstrSites = null;
        private Serializer lobjSerializer = null;
        /// <summary>
        /// Re-read from the settings file on every online/offline toggle and written back at the
        /// end of that handler, so it never holds state between clicks.
        /// </summary>
        private SettingsConfig lobjSettingsConfig = null;
        /// <summary>
        /// Worker that runs the upload for the save in progress. It is replaced on each save, and
        /// BtnCancel_Click and lobjBackgroundWorker_DoWork reach it through this field.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// This field, mstrFilename, mobjSite and mobjCurrentDocument carry the target of the
        /// current save from SaveDocument to the BackgroundWorker handlers, which receive no
        /// arguments describing it.
        /// </summary>
        private string mstrFolderID = null;
        private string mstrFilename = null;
        private SiteOffice mobjSite = null;
        private OfficeConnectUI.MSOffice.OfficeDocument mobjCurrentDocument = null;       
        private bool isSettingsClicked = false;

        #endregion

        #region Win32 APIs

        /// <summary>
        /// P/Invoke declaration of the Win32 SendMessage. It takes a COPYDATASTRUCT by reference as
        /// lParam, which is how a block of data is passed to another window. The window handle and
        /// the message are passed as 32-bit ints.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Field order matches the Win32 COPYDATASTRUCT: dwData is a caller-chosen value, cbData
        /// the byte count of the data, and lpData is marshalled as a pointer to a null-terminated
        /// ANSI string.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves thisAddIn null. Every callback that goes through thisAddIn then throws, and most
        /// of them log the exception and return their fallback value.
        /// </summary>
        public PPTRibbon()
        {
        }

        /// <summary>
        /// Normal construction path. It keeps the add-in, whose mobjOfficeApplication supplies the
        /// current document, the PowerPoint application and the shared ribbon reference to all
        /// later callbacks.
        /// </summary>
        public PPTRibbon(ThisAddIn pobjThisAddIn)
        {
            thisAddIn = pobjThisAddIn;
        }

        #endregion

        #region IRibbonExtensibility Members

        /// <summary>
        /// Office calls this once while loading the add-in, and the ribbon id is ignored. It
        /// returns the embedded ribbon XML, or null when no manifest resource of that name exists,
        /// in which case Office shows no custom ribbon.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("SolnoTo.PPTRibbon.xml");
        }

        #endregion

        #region Ribbon X Event Callback Methods

        /// <summary>
        /// onLoad callback from the ribbon XML. It records a readable Office label from the major
        /// version, then hands the IRibbonUI to the add-in and to the office application so that
        /// code outside this class can invalidate controls too.
        /// </summary>
        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            try
            {
                string lstrOfficeVersion = string.Empty;
                // The major version is the text before the first dot, e.g. "14.0.4760" gives "14"
                // and the label "Office 2010", and "12" gives "Office 2007". Any other number
                // leaves Helper.mstrOfficeVersion as it was. A non-numeric first part makes
                // Convert.ToInt32 throw before the ribbon reference is stored, leaving
                // mobjCurrentRibbon null.
                string strVersion = thisAddIn.Application.Version.Split(new char[] { '.' })[0];
                if (Convert.ToInt32(strVersion) == 14)
                {
                    Helper.mstrOfficeVersion = "Office 2010";
                }
                else if (Convert.ToInt32(strVersion) == 12)
                {
                    Helper.mstrOfficeVersion = "Office 2007";
                }
                mobjCurrentRibbon = ribbonUI;               
                thisAddIn.mobjCurrentRibbon = mobjCurrentRibbon;
                thisAddIn.mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  ribbonLoaded " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }        
        public  void GetNewCookies()
        {
        }
        /// <summary>
        /// Looks for a manifest resource whose name matches ignoring case, with an ordinal
        /// comparison, and reads it whole as text. StreamReader detects the encoding from a
        /// byte-order mark and otherwise reads UTF-8. If no name matches, the method returns null.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// getItemImage callback for the collaborators and lock galleries, called once for each
        /// index that GetItemCount allowed. The picture is loaded from a file named after the user
        /// id in the temp folder: user_id 42 gives GetTempPath() + "\42.png". A missing file, an
        /// unknown control id or any exception all end with the default user image, so Office
        /// always gets a bitmap.
        /// </summary>
        public Bitmap GetItemImage(IRibbonControl control, int itemIndex)
        {
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":
                        // For the collaborators gallery the user id comes from row itemIndex of
                        // ldtCoAuthor. If there is no current document or no co-author table, the
                        // code falls through to the default image after the switch.
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null && itemIndex <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count)
                        {
                            string userid = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[itemIndex]["user_id"].ToString();
                            string lstrProfileImagePath = Helper.GetTempPath() + "\\" + userid + ".png";
                            if (System.IO.File.Exists(lstrProfileImagePath))
                            {
                                System.Windows.Media.Imaging.BitmapImage photo = Helper.GetBitmapImage(lstrProfileImagePath, UriKind.Absolute);
                                System.Drawing.Bitmap bitmap = BitmapImage2Bitmap(photo);
                                if (bitmap != null)
                                {
                                    return bitmap;
                                }
                                return SolnoTo.Properties.Resources.chat_defaultuser;
                            }
                        }
                        break;
                    case "glrDocumentLocked":
                    case "btnLockDocumentByOther":
                        // For the lock gallery and the lock-by-other button the picture is that of
                        // the user holding the lock. CurrentDocument, mobjProperties and
                        // CheckedOutUser are read without null checks, so when any of them is null
                        // the exception is logged and the default image is returned.
                        string strUserID = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                        string lstrProfileImagePath1 = Helper.GetTempPath() + "\\" + strUserID + ".png";
                        if (System.IO.File.Exists(lstrProfileImagePath1))
                        {
                            System.Windows.Media.Imaging.BitmapImage photo = Helper.GetBitmapImage(lstrProfileImagePath1, UriKind.Absolute);
                            Bitmap bitmap = BitmapImage2Bitmap(photo);
                            if (bitmap != null)
                            {
                                return bitmap;
                            }
                            return SolnoTo.Properties.Resources.chat_defaultuser;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  GetItemImage " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            return SolnoTo.Properties.Resources.chat_defaultuser;
        }

        /// <summary>
        /// Converts a WPF BitmapImage to a GDI+ Bitmap for the ribbon. It encodes the frame as BMP
        /// into a memory stream and lets System.Drawing decode that stream.
        /// </summary>
        private Bitmap BitmapImage2Bitmap(System.Windows.Media.Imaging.BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // from System.Media.BitmapImage to 
                // System.Drawing.Bitmap
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);
                // GDI+ needs the stream behind a Bitmap to stay open for as long as the Bitmap is
                // used. Copying into a second Bitmap gives an image that no longer depends on the
                // stream, which the using block disposes when the method returns.
                return new System.Drawing.Bitmap(bitmap);
            }
        }
        /// <summary>
        /// getItemLabel callback. A collaborator item is labelled with coauthor_name from row index
        /// of ldtCoAuthor. The lock gallery shows the full name of the user holding the lock. Other
        /// ids, missing data and exceptions give an empty label.
        /// </summary>
        public string getItemLabel(IRibbonControl control, int index)
        {
            string lstrLabel = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null && index <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count)
                        {
                            lstrLabel = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[index]["coauthor_name"].ToString();
                        }
                        break;
                    case "glrDocumentLocked":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        {
                            lstrLabel = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  getItemLabel " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            return lstrLabel;
        }
        /// <summary>
        /// Office asks for images and labels only for indices 0 to count-1, so this count bounds
        /// GetItemImage and getItemLabel. The collaborators gallery gets one item per ldtCoAuthor
        /// row. The lock gallery gets exactly one item while mobjProperties.isChecked is true and
        /// none otherwise. Other ids get 0.
        /// </summary>
        public int GetItemCount(IRibbonControl control)
        {
            int lintCount = 0;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            lintCount = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count;
                        }
                        break;
                    case "glrDocumentLocked":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            lintCount = 1;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  GetItemCount " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            return lintCount;
        }
        /// <summary>
        /// Clicking a gallery item opens a chat with that person: the collaborator in row
        /// selectedIndex, or the lock holder for the lock gallery. The outer guard needs a non-null
        /// ldtCoAuthor even for the lock gallery, so without a co-author table no chat opens. An
        /// empty user id also skips the chat.
        /// </summary>
        public void galleryOnAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                if ((thisAddIn.mobjOfficeApplication.CurrentDocument != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null) && (selectedIndex <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count))
                {
                    string lstrUSerID = string.Empty;
                    string lstrUserName = string.Empty;
                    string lstrChat = "chat";
                    string lstrPublicLink = string.Empty;

                    {
                        if (control.Id == "glrCollaborators")
                        {
                            lstrUSerID = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[selectedIndex]["user_id"].ToString();
                            lstrUserName = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[selectedIndex]["coauthor_name"].ToString();
                        }
                        else if (control.Id == "glrDocumentLocked")
                        {
                            lstrUSerID = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                            lstrUserName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                        }                       
                        if (lstrUSerID != string.Empty)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.ShowChatScreen(lstrUSerID, lstrUserName, lstrChat, lstrPublicLink);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  galleryOnAction " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Builds a new DraftsList on every call, so the label reflects what DraftsList holds at
        /// the moment Office asks. Three drafts give "Drafts (3)", and none give plain "Drafts".
        /// Exceptions are not caught here.
        /// </summary>
        public string getOpenDraftLabel(IRibbonControl control)
        {
            string strLabel = string.Empty;
            DraftsList dlist = new DraftsList();
            if (dlist.DraftsFiles.Count > 0)
            {
                strLabel = "Drafts (" + dlist.DraftsFiles.Count.ToString() + ")";
            }
            else
            {
                strLabel = "Drafts";
            }
            return strLabel;
        }
        /// <summary>
        /// Three states: not locked gives "Lock", locked by the current site user gives "Locked by
        /// me. Unlock", and locked by anyone else gives that person's first name. "Ana Lima" is cut
        /// at the first space (index 3) to "Ana", giving "Locked by Ana. Send IM". A name without a
        /// space is used whole.
        /// </summary>
        public string GetLockDocumentLabel(IRibbonControl control)
        {
            string strLabel = "Lock";
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                {
                    // Ownership of the lock is decided by comparing the site's ID with the lock
                    // holder's numeric id as a string. GetVisible and btnLockDocument_Click use
                    // the same test, so this label, the visible buttons and the click action stay
                    // consistent.
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                    {
                        string lstrUserName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                        int index = 0;
                        if (lstrUserName.Contains(" "))
                        {
                            index = lstrUserName.IndexOf(" ");
                        }
                        else
                        {
                            index = lstrUserName.Length;
                        }
                        string lstrFirstName = lstrUserName.Substring(0, index);
                        strLabel = "Locked by " + lstrFirstName + ". Send IM";
                    }
                    else
                    {
                        strLabel = "Locked by me. Unlock";
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  GetCollaborationLabel " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            return strLabel;
        }
        /// <summary>
        /// Only the collaborators gallery gets a label, counted from ldtCoAuthor: 1 row gives "1
        /// Active Collaborator" and 4 rows give "4 Active Collaborators". With zero rows, no table
        /// or any other control id, the label is empty.
        /// </summary>
        public string GetCollaborationLabel(IRibbonControl control)
        {
            string strLabel = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count == 1)
                            {
                                strLabel = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count.ToString() + " Active Collaborator";
                            }
                            else if (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count > 1)
                            {
                                strLabel = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count.ToString() + " Active Collaborators";
                            }
                        }
                        return strLabel;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  GetCollaborationLabel " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
                return string.Empty;
            }
        }
        /// <summary>
        /// getVisible callback; ids not listed here are hidden. The lock controls come in pairs.
        /// The lock-by-other gallery and button show only in online mode while someone else holds
        /// the lock. btnLockDocument shows in every other case except a lock held by someone else,
        /// whatever the mode. So when offline with another user's lock, neither is shown.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            bool blnVisible = false;
            try
            {
                switch (control.Id)
                {
                    case "btnLockDocumentByOther":
                    case "glrDocumentLocked":
                        blnVisible = false;
                        if (thisAddIn.mobjOfficeApplication != null && OfficeApplication.mblnIsOnlineMode && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                                blnVisible = true;
                        }
                        break;
                    case "btnLockDocument":
                        blnVisible = true;
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                                blnVisible = false;
                        }
                        break;
                    // The save buttons swap on the repository type. A MICROSOFT_CLOUD document
                    // hides splitButton and btnSaveandPublish1 and shows btnSaveandPublish and
                    // btnSaveToWindowsFileServer. Every other document, including one with no
                    // properties, gets the opposite. btnSaveToFenroDor is always visible and
                    // grpCommunicate always hidden.
                    case "splitButton":
                    case "btnSaveandPublish1":
                        blnVisible = true;
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == RepositoryType.MICROSOFT_CLOUD)
                        {
                            blnVisible = false;
                        }
                        break;
                    case "btnSaveandPublish":
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == RepositoryType.MICROSOFT_CLOUD)
                        {
                            blnVisible = true;
                        }
                        break;
                    case "btnSaveToFenroDor":
                        blnVisible = true;
                        break;
                    case "btnSaveToWindowsFileServer":
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == RepositoryType.MICROSOFT_CLOUD)
                        {
                            blnVisible = true;
                        }
                        break;
                    case "grpCommunicate":
                        blnVisible = false;
                        break;
                };
            }
            catch (Exception e)
            {
                // Unlike the other callbacks, a failure here is logged at INFO level and the
                // control is hidden.
                Helper.WriteToLogFile("PPTRibbon.cs-  GetVisible " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            return blnVisible;
        }
        /// <summary>
        /// getImage callback. Most ids map to a fixed resource, and unknown ids get null so Office
        /// shows no image. blnShare is false when DisableRibbon finds no sites. The share, lock and
        /// web buttons show their "off" image unless the add-in is online, the network is up, the
        /// document is a server document and sites exist. Share and lock also need mblnCanEdit.
        /// </summary>
        public Bitmap GetImage(IRibbonControl control)
        {
            try
            {
                bool blnShare = true;
                blnShare = !DisableRibbon();
                switch (control.Id)
                {
                    case "backStageFenroDor":
                        // The backstage logo is supplied only when Ribbon_Load recorded the
                        // "Office 2010" label. Otherwise the callback returns null and the control
                        // has no image.
                        if (Helper.mstrOfficeVersion == "Office 2010")
                            return SolnoTo.Properties.Resources.logo;
                        else
                            return null;
                    case "btnOpenDraft":
                        return SolnoTo.Properties.Resources.Drafts16;
                    case "ddSaveSetting":
                        return SolnoTo.Properties.Resources.save_mode;
                    case "grpShare":
                        return SolnoTo.Properties.Resources.share1;
                    case "btnShare":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                            {
                                return SolnoTo.Properties.Resources.share1_off;
                            }
                            else
                            {
                                return SolnoTo.Properties.Resources.share1;
                            }
                        }
                        else
                        {
                            return SolnoTo.Properties.Resources.share1_off;
                        }
                    case "btnDocumentInfo":
                        return SolnoTo.Properties.Resources.document_info;
                    case "btnDocumentDetails":
                        return SolnoTo.Properties.Resources.go_to_details_page;
                    case "btnDocumentLink":
                        return SolnoTo.Properties.Resources.copy_document_link;
                    case "grpCommunicate":
                        return SolnoTo.Properties.Resources.comment;
                    case "btnComment":
                        return SolnoTo.Properties.Resources.comment;
                    case "btnGroupChat":
                        return SolnoTo.Properties.Resources.group_chat;
                    case "btnShowFenroDor":
                        return SolnoTo.Properties.Resources.logo;
                    case "grpUpdates":
                        return SolnoTo.Properties.Resources.update;
                    case "glrDocumentLocked":
                    case "btnLockDocument":
                    case "btnLockDocumentByOther":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                            {
                                return SolnoTo.Properties.Resources.lock_off;
                            }
                            else
                            {
                                return SolnoTo.Properties.Resources._lock;
                            }

                        }
                        else
                        {
                            return SolnoTo.Properties.Resources.lock_off;
                        }
                    case "btnUpdateDocument":
                        return SolnoTo.Properties.Resources.update;
                    case "btnMergeChanges":
                        return SolnoTo.Properties.Resources.merge_my_changes;
                    case "btnDiscardChanges":
                        return SolnoTo.Properties.Resources.discard_my_changes;
                    case "glrCollaborators":
                        return SolnoTo.Properties.Resources.Active_collaborators;
                    case "btnSaveAsDraft":
                        return SolnoTo.Properties.Resources.save_asa;
                    case "grpDocument":
                        return SolnoTo.Properties.Resources.document;
                    case "grpCollaborate":
                        return SolnoTo.Properties.Resources.collaborate;
                    case "grpOthers":
                        return SolnoTo.Properties.Resources.others;
                    case "btnSaveLocal":
                        return SolnoTo.Properties.Resources.save_local1;
                    case "btnSaveandPublish":
                        return SolnoTo.Properties.Resources.save_online1;
                    case "btnSaveandPublish1":
                        return SolnoTo.Properties.Resources.save_online1;
                    case "btnSaveAs":
                        return SolnoTo.Properties.Resources.save_asa;
                    case "btnOpen":
                        return SolnoTo.Properties.Resources.open1;
                    case "menuShare":
                        return SolnoTo.Properties.Resources.share;
                    case "menuDashboard":
                        return SolnoTo.Properties.Resources.co_author1;
                    case "menuUpdate":
                        return SolnoTo.Properties.Resources.update1;
                    case "btnDocumentInformation":
                        return SolnoTo.Properties.Resources.document_info;
                    case "btnCoAuthors":
                        return SolnoTo.Properties.Resources.co_authors;
                    case "btnRelatedFiles":
                        return SolnoTo.Properties.Resources.related_files;
                    case "btnComments":
                        return SolnoTo.Properties.Resources.comments;
                    case "btnSettings":
                        return SolnoTo.Properties.Resources.settings1;
                    case "btnHelp":
                        return SolnoTo.Properties.Resources.help1;
                    case "btnFileUpdates":
                        return SolnoTo.Properties.Resources.check_updates;
                    case "btnMerge":
                        return SolnoTo.Properties.Resources.merge;
                    case "btnOverwrite":
                        return SolnoTo.Properties.Resources.overwrite;
                    case "btnSaveToFenroDor":
                        return SolnoTo.Properties.Resources._16_logo;
                    case "btnSaveToWindowsFileServer":
                        return SolnoTo.Properties.Resources.windows;
                    // The menu shows the offline picture whenever the network is down, whatever
                    // the mode flag says. The button below shows the action it will take, so in
                    // online mode it offers the "go offline" picture.
                    case "menuOnLineOffLine":
                        if (!OfficeApplication.mblnIsNetworkAvailable)
                            return SolnoTo.Properties.Resources.offline1;
                        if (OfficeApplication.mblnIsOnlineMode)
                            return SolnoTo.Properties.Resources.online1;
                        else
                            return SolnoTo.Properties.Resources.offline1;
                    case "btnOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode)
                            return SolnoTo.Properties.Resources.go_offline;
                        else
                            return SolnoTo.Properties.Resources.go_online;
                    case "btnWeb":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return SolnoTo.Properties.Resources.web;
                        }
                        else
                        {
                            return SolnoTo.Properties.Resources.web_off;
                        }
                    case "btnTakeatour":
                        return SolnoTo.Properties.Resources.tour;
                    case "btnAbout":
                        return SolnoTo.Properties.Resources.about;
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetImage " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            return null;
        }

        /// <summary>
        /// getEnabled callback, called for each control on every invalidation. It is also where
        /// AddFirstDocument is called when no current document is set yet, so the first ribbon
        /// refresh registers the open presentation. Most document actions share one gate: online
        /// mode, network available, a server document, and sites present (blnShare).
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument == null)
                {
                    thisAddIn.mobjOfficeApplication.AddFirstDocument();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetEnabled " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }

            bool blnShare = true;
            blnShare = !DisableRibbon();
            try
            {
                // Any control id not listed in this switch falls to default and is disabled, so a
                // new ribbon control needs its own case here.
                switch (control.Id)
                {
                    // Saving as a draft depends only on the document being a server document and
                    // sites existing. Online mode and the network do not matter here.
                    case "btnSaveAsDraft":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "btnSaveandPublish":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "splitButton":
                    case "btnSaveandPublish1":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "btnSaveAs":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    // Open needs only the network and sites. btnSaveLocal needs the network, a
                    // server document and sites but not online mode, and mnuGetPulicLink needs a
                    // non-empty PublicLink but neither network nor online mode.
                    case "btnOpen":
                        if (OfficeApplication.mblnIsNetworkAvailable)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "menuShare":
                        return blnShare;
                    case "menuDashboard":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "menuUpdate":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "tglbtnSocial":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    case "btnFileUpdates":
                        return blnShare;
                    // Merge is turned off once Helper.mblnIsPowerpoint2007 is set. SaveDocument
                    // sets it when the PowerPoint major version is below 14, and those versions
                    // get the overwrite path in CloseProgressbar instead of merge.
                    case "btnMerge":
                        if (Helper.mblnIsPowerpoint2007)
                        {
                            return false;
                        }
                        else
                        {
                            return blnShare;
                        }
                    case "btnOverwrite":
                        return blnShare;
                    case "menuOnLineOffLine":
                        return blnShare;
                    case "btnOnLineOffLine":
                        return blnShare;
                    case "btnOpenDraft":
                        return blnShare;
                    case "btnDocumentInfo":
                    case "btnDocumentDetails":
                    case "btnDocumentLink":
                    case "btnGroupChat":
                    case "btnUpdateDocument":
                    case "btnMergeChanges":
                    case "btnDiscardChanges":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    // Comments additionally need a non-empty FeedMLink on the document properties.
                    // Without it the button stays disabled even when every other condition holds.
                    case "btnComment":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && !string.IsNullOrEmpty(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.FeedMLink))
                            {
                                return blnShare;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    // Lock, share and collaborator controls also need mblnCanEdit, so a read-only
                    // server document shows them disabled. GetImage uses the same test to pick the
                    // "off" pictures.
                    case "glrDocumentLocked":
                    case "btnLockDocument":
                    case "btnShare":
                    case "glrCollaborators":
                    case "btnLockDocumentByOther":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                            {
                                return blnShare;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    case "btnSaveLocal":
                        {
                            if (OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                            {
                                return blnShare;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    case "mnuGetPulicLink":
                        if ((thisAddIn.mobjOfficeApplication != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument) && (blnShare) && (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.PublicLink != string.Empty))
                            return blnShare;
                        else
                            return false;
                    case "btnWeb":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && blnShare)
                        {
                            return blnShare;
                        }
                        else
                        {
                            return false;
                        }
                    default:
                        return false;
                };
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetEnabled " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
                return false;
            }
        }
        /// <summary>
        /// Returns true, meaning the sharing features are off, when the site list is empty. The
        /// list is fetched from FillSiteCombo only on the first call, while lobjSite is still null,
        /// and is reused afterwards, so sites added later are not seen by this object. If
        /// FillSiteCombo returns null, Count throws and the catch also reports true.
        /// </summary>
        public bool DisableRibbon()
        {
            if (lobjSite == null)
            {
                lobjSite = new SiteOffice();
                lobjFenroDorSites = new FenroDorSites();
                mstrSites = new List<SiteOffice>();
                mstrSites = lobjFenroDorSites.FillSiteCombo();
            }
            try
            {
                if (mstrSites.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return true;
            }
        }
        /// <summary>
        /// getPressed callback for the toggle buttons. btnLockDocument counts as pressed only when
        /// the lock holder's email equals the site's UserID, which is a different test from the id
        /// comparison used by GetVisible and the lock label. The two panel toggles reflect their
        /// document flags, and all other ids are unpressed.
        /// </summary>
        public bool GetPressed(IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    case "btnLockDocument":
                        {
                            bool blnChecked = false;
                            if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.UserID == thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.email.ToString())
                                    blnChecked = true;
                            }
                            return blnChecked;
                        }
                    case "btnCoAuther":
                        if ((thisAddIn.mobjOfficeApplication.CurrentDocument != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    case "tglbtnSocial":
                        if ((thisAddIn.mobjOfficeApplication.CurrentDocument != null) && (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetPressed " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR);
                return false;
            }
        }       
        /// <summary>
        /// The co-author and social panels are mutually exclusive: pressing this toggle sets the
        /// co-author flags to the pressed state and clears both social flags. Invalidating
        /// tglbtnSocial makes Office re-read its pressed state so it pops out. The finally block
        /// repeats the call so it also happens when setting the flags throws.
        /// </summary>
        public void btnCoAuther_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = pressed;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = pressed;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = false;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
                    mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnCoAuther_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
        }
        /// <summary>
        /// Toggles online mode and saves it in the settings file. With no network the mode is
        /// forced off, "OnLine" is written as the no-network state and a message is shown.
        /// Otherwise the mode flips and is copied into SoldaFenWrapper and the settings. Both
        /// branches write the file and then call UpdateNetworkStatus. Exceptions are not caught
        /// here.
        /// </summary>
        public void btnOnLineOffLine_Click(IRibbonControl control)
        {
            lobjSerializer = new Serializer();
            lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());

            if (!OfficeApplication.mblnIsNetworkAvailable)
            {
                OfficeApplication.mblnIsOnlineMode = false;
                lobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine = false;
                SoldaFenWrapper.mblnIsOnlineMode = false;
                lobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState = "OnLine";
                ConnectorHelper.ShowMessage("Please check network connection.", "Network Error", "OK", "Error");
            }
            else
            {
                OfficeApplication.mblnIsOnlineMode = !OfficeApplication.mblnIsOnlineMode;
                SoldaFenWrapper.mblnIsOnlineMode = OfficeApplication.mblnIsOnlineMode;
                lobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine = OfficeApplication.mblnIsOnlineMode;
            }
            lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, Helper.GetSettingsConfigFile());
            UpdateNetworkStatus();
        }
        private void UpdateNetworkStatus()
        {
            thisAddIn.mobjOfficeApplication.UpdateOnNetworkAvailability(OfficeApplication.mblnIsNetworkAvailable);
        }
        /// <summary>
        /// Labels name the state the add-in is not effectively in. Online needs both the mode flag
        /// and the network, so online mode with the network down still reads "Go Online" on the
        /// button and "Offline" on the menu.
        /// </summary>
        public string GetBtnOnlineLabel(IRibbonControl control)
        {
            string strLabel = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "btnOnLineOffLine":
                        if (!OfficeApplication.mblnIsOnlineMode || !OfficeApplication.mblnIsNetworkAvailable)
                        {
                            strLabel = "Go Online";
                        }
                        else
                        {
                            strLabel = "Go Offline";
                        }
                        return strLabel;
                    case "menuOnLineOffLine":
                        if (!OfficeApplication.mblnIsOnlineMode || !OfficeApplication.mblnIsNetworkAvailable)
                        {
                            strLabel = "Offline";
                        }
                        else
                        {
                            strLabel = "Online";
                        }
                        return strLabel;

                    default:
                        return string.Empty;
                };
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetBtnOnlineLabel " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
                return string.Empty;
            }
        }
        public void btnFileUpdates_Click(IRibbonControl control)
        {
            try
            {
                FileUpdates();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnFileUpdates_Click " + e.StackTrace, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Starts an update check without blocking the UI. Dispatcher.CurrentDispatcher is taken
        /// here on the ribbon's thread so that the result can be marshalled back to it, and
        /// delegate BeginInvoke runs UpdatesAvailable on a thread-pool thread. fromSaveButtonFlow
        /// true makes DocumentUpdates continue into a save instead of only showing updates.
        /// </summary>
        private void FileUpdates(bool fromSaveButtonFlow = false)
        {
            TwoArgumentDelegate lobjTwoArgumentDelegate = new TwoArgumentDelegate(UpdatesAvailable);
            lobjTwoArgumentDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, fromSaveButtonFlow, null, null);
        }
        private delegate void TwoArgumentDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher, bool fromSaveButtonFlow);
        /// <summary>
        /// Runs on the thread pool. UpdatesAvailable fills lstrErrorResponseNo by reference, and
        /// the result, the error text and the flag are posted to DocumentUpdates through the
        /// dispatcher, so every UI work that follows happens on the UI thread.
        /// </summary>
        private void UpdatesAvailable(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher, bool fromSaveButtonFlow)
        {
            string lstrErrorResponseNo = string.Empty; // will be used to differentiate errorresponse
            bool lblnIsUpdateAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponseNo);
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new DocumentUpdatesDelegate(DocumentUpdates), pobjOfficeDocument, lblnIsUpdateAvailable, lstrErrorResponseNo, fromSaveButtonFlow);
        }
        private delegate void DocumentUpdatesDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse, bool fromSaveButtonFlow);
        /// <summary>
        /// Runs on the UI thread after an update check. The error text has the form
        /// "message‡number": "Not found‡7" gives the message "Not found" and the title "7". Text
        /// without '‡' counts as no error. In the save flow, when there are no updates, the lock
        /// decides the outcome: another user's lock offers a local draft save, while the user's own
        /// lock or no lock uploads the file.
        /// </summary>
        private void DocumentUpdates(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse, bool fromSaveButtonFlow)
        {
            string errormessage = string.Empty;
            string lstrErrorResposeNo = string.Empty;
            if (pstrErrorResponse.Contains('‡'))
            {
                errormessage = pstrErrorResponse.Split('‡')[0];
                lstrErrorResposeNo = pstrErrorResponse.Split('‡')[1];
            }
            if (errormessage == string.Empty)
            {
                if (fromSaveButtonFlow)
                {
                    if (!pblnUpdatesAvailable)
                    {
                        // If the document is locked but CheckedOutUser is null or has id 0, none
                        // of the branches below runs, so no save happens and the method only
                        // refreshes the ribbon.
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                {
                                    string lstrMessage = string.Format("This file is currently locked by {0}. You will not be able to save it now.\n\nWe recommend you to Save it as Draft and Merge your changes later.", thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name);
                                    // ShowMessage returns the user's choice through the static
                                    // ConnectorHelper.mstrResult, read right after it returns.
                                    // "YES" means save a draft, and any other answer does nothing.
                                    ConnectorHelper.ShowMessage(lstrMessage, "Unable to Save", "DraftCancel", "Question");

                                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                    {
                                        PowerPointApplication PowerPointApplication = thisAddIn.mobjOfficeApplication as PowerPointApplication;
                                        Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click start", LoggingLevel.INFO);
                                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                        Microsoft.Office.Core.FileDialog mobjFileDialog = null;
                                        try
                                        {
                                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                                            {
                                                // These flags are raised only for the duration of
                                                // Save, so any code that reads them while the save
                                                // runs sees a ribbon-driven local save. They are
                                                // lowered again before the draft bookkeeping.
                                                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                                                thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                                                PowerPointApplication.mobjPowerPointApplication.ActivePresentation.Save();
                                                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                                                thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;

                                                OfficeDocument lobjOfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                                                // IsSaveToDrafts is set before both records are
                                                // written, so the recent-files entry and the draft
                                                // entry both carry it. The draft entry is added with
                                                // AddDraftsFile, and its status decides whether the
                                                // "Draft saved" popup appears.
                                                lobjOfficeDoc.mobjProperties.IsSaveToDrafts = true;
                                                RecentFileList mobjRecentFileList = new RecentFileList(lobjOfficeDoc.GetDocumentType());
                                                mobjRecentFileList.AddRecentFiles(lobjOfficeDoc.mobjProperties.ID, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.LocalFileURL, lobjOfficeDoc.mobjProperties.ShortURL, lobjOfficeDoc.mobjProperties.MLink, lobjOfficeDoc.mobjProperties.FeedMLink,
                                                                                        lobjOfficeDoc.mobjProperties.VersionNo, lobjOfficeDoc.mobjProperties.LastFolderID, lobjOfficeDoc.mobjProperties.objSite.Name, lobjOfficeDoc.mobjProperties.LastFolderPath, lobjOfficeDoc.mobjProperties.LastModifiedBy,
                                                                                        lobjOfficeDoc.mobjProperties.LastModifiedOn, lobjOfficeDoc.mobjProperties.Description, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.UpdatedAt, lobjOfficeDoc.mobjProperties.objSite.URL,
                                                                                        lobjOfficeDoc.mobjProperties.Isonline, lobjOfficeDoc.mobjProperties.FileDestiPath, lobjOfficeDoc.mobjProperties.IsNewVersionAvailable, lobjOfficeDoc.mobjProperties.IsSaveToDrafts);

                                                DraftsList Dlist = new DraftsList();
                                                bool blnStatus = Dlist.AddDraftsFile(lobjOfficeDoc.mobjProperties.ID, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.LocalFileURL, lobjOfficeDoc.mobjProperties.ShortURL, lobjOfficeDoc.mobjProperties.MLink, lobjOfficeDoc.mobjProperties.FeedMLink,
                                                                                lobjOfficeDoc.mobjProperties.VersionNo, lobjOfficeDoc.mobjProperties.LastFolderID, lobjOfficeDoc.mobjProperties.objSite.Name, lobjOfficeDoc.mobjProperties.LastFolderPath, lobjOfficeDoc.mobjProperties.LastModifiedBy,
                                                                                lobjOfficeDoc.mobjProperties.LastModifiedOn, lobjOfficeDoc.mobjProperties.Description, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.UpdatedAt, lobjOfficeDoc.mobjProperties.objSite.URL,
                                                                                lobjOfficeDoc.mobjProperties.Isonline, lobjOfficeDoc.mobjProperties.FileDestiPath, lobjOfficeDoc.mobjProperties.IsNewVersionAvailable, lobjOfficeDoc.mobjProperties.IsSaveToDrafts);

                                                if (blnStatus)
                                                {
                                                    thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Draft saved");
                                                }

                                                ((IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).Invalidate();
                                            }
                                            else
                                            {
                                                // An empty Path means the presentation has never
                                                // been saved to disk, so a Save As dialog asks for a
                                                // location first. SelectedItems is 1-based, so
                                                // Item(1) is the chosen path, and if nothing was
                                                // chosen the call throws and the catch logs it.
                                                if (PowerPointApplication.mobjPowerPointApplication.ActivePresentation.Path == string.Empty)
                                                {
                                                    mobjFileDialog = PowerPointApplication.mobjPowerPointApplication.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogSaveAs);
                                                    mobjFileDialog.InitialFileName = PowerPointApplication.mobjPowerPointApplication.ActivePresentation.Name;
                                                    mobjFileDialog.Show();
                                                    PowerPointApplication.mobjPowerPointApplication.ActivePresentation.SaveAs(mobjFileDialog.SelectedItems.Item(1), Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                                                }
                                                else
                                                {
                                                    PowerPointApplication.mobjPowerPointApplication.ActivePresentation.Save();
                                                    SaveLocalMessageScreen mobjSaveLocalScreen = new SaveLocalMessageScreen(PowerPointApplication.mobjPowerPointApplication.ActivePresentation.FullName);
                                                    mobjSaveLocalScreen.ShowDialog();
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
                                        }
                                        finally
                                        {
                                            ((IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).InvalidateControl("btnSaveLocal");
                                            ((IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).Invalidate();
                                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                                            Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click end", LoggingLevel.INFO);
                                        }
                                    }
                                }
                                else
                                {
                                    // The current user holds the lock, so the file is uploaded
                                    // directly. isOpenAfterMerge is cleared afterwards.
                                    sendUploadFileRequest();
                                    pobjOfficeDocument.mobjProperties.isOpenAfterMerge = false;
                                }
                            }
                        }
                        else
                        {
                            sendUploadFileRequest();
                            pobjOfficeDocument.mobjProperties.isOpenAfterMerge = false;
                        }
                    }
                    else
                    {
                        // Outside the save flow the document itself handles the result, and
                        // DocumentUpdates receives only the number part of the error text.
                        pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable, lstrErrorResposeNo);
                    }
                    mobjCurrentRibbon.Invalidate();
                }
                else
                {
                    pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable, lstrErrorResposeNo);
                }
            }
            else
            {
                // A server error stops the flow: the message is shown with the error number as its
                // title, and no save or update follows.
                ConnectorHelper.ShowMessage(errormessage, lstrErrorResposeNo, "OK", "Error");
            }
        }
        /// <summary>
        /// Discarding local changes is the same overwrite flow as btnOverwrite_Click: a background
        /// update check, a confirmation, then a download over the local copy.
        /// </summary>
        public void btnDiscardDocument_Click(IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnDiscardDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Marks the merge as started from the ribbon before Merge runs, so that DownLoadAndMerge
        /// can flag it on the document.
        /// </summary>
        public void btnMergeDocument_Click(IRibbonControl control)
        {
            try
            {
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnMergeDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        public void btnUpdateDocument_Click(IRibbonControl control)
        {
            try
            {
                FileUpdates();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnUpdateDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Toggle handler for the lock button. An unlocked document is locked. A document locked by
        /// the current user (same id test as GetVisible) is unlocked. A lock held by someone else
        /// is left alone. The ribbon is then fully invalidated so labels, images and pressed state
        /// follow the new lock state.
        /// </summary>
        public void btnLockDocument_Click(IRibbonControl control, bool ispressed)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnLockDocument_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.LockDocument(true);
                    }
                    else
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.UnLockDocument(true);
                        }
                    }
                }
                mobjCurrentRibbon.Invalidate();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnLockDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnLockDocument_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Starts the program at Constants.STR_FENRODOR_APPLICATION_PATH when that constant is not
        /// empty. ProcessStartInfo's UseShellExecute defaults to true on .NET Framework, so the
        /// shell resolves the path. A failure to start is logged.
        /// </summary>
        public void btnShowFenroDor_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnShowFenroDor_Click start ", LoggingLevel.INFO);
            try
            {
                if (Constants.STR_FENRODOR_APPLICATION_PATH != null && Constants.STR_FENRODOR_APPLICATION_PATH != string.Empty)
                {
                    ProcessStartInfo foProcessStartInfo = new ProcessStartInfo();
                    foProcessStartInfo.FileName = Constants.STR_FENRODOR_APPLICATION_PATH;
                    Process.Start(foProcessStartInfo);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnShowFenroDor_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnShowFenroDor_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Opens the comment screen for the current document. Nothing happens without a document or
        /// its properties, and failures are logged at INFO level.
        /// </summary>
        public void btnComment_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnComment_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowCommentScreen();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnComment_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnComment_Click end", LoggingLevel.INFO);
            }
        }
        public void btnGroupChat_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnGroupChat_Click start ", LoggingLevel.INFO);
            try
            {
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnGroupChat_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Shows the share dialog modally over the application window set up by
        /// Helper.CreateModalDialog. The call blocks until the dialog closes, and btnShare is then
        /// invalidated so its image and enabled state are asked for again.
        /// </summary>
        public void btnShareDocument_Click(IRibbonControl control, bool ispressed)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnShareDocument_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    mobjShareDocWindow = new ShareDocumentWindow();
                    mobjShareDocWindow.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    mobjShareDocWindow.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    Helper.CreateModalDialog(mobjShareDocWindow);
                    mobjShareDocWindow.ShowDialog();
                    mobjCurrentRibbon.InvalidateControl("btnShare");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnShareDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnShareDocument_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Opens the share screen with its argument set to true. The next three handlers, for the
        /// public link, the permission screen and share help, follow the same pattern of checking
        /// for a document and its properties first.
        /// </summary>
        public void btnShareDocumentAsPublic_Click(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowShareScreen(true);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnShareDocumentAsPublic_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        public void GetDocumentPublic_Click(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.GetDocumentPublicShareLink();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetDocumentPublic_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Exceptions from the permission screen and from share help are swallowed without logging.
        /// </summary>
        public void CallSharePermission_Click(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowSharePermissionScreen();
                }
            }
            catch (Exception)
            {
            }
        }

        public void GetShareHelp_Click(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShareHelpClick();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the document information screen. Like the other screen handlers, it logs start and
        /// end at INFO level around the call.
        /// </summary>
        public void btnDocumentInfo_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentInfo_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowDocumentInfoScreen();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentInfo_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentInfo_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Opens the document's web page: MLink, then "?", then the site cookies without their
        /// first character. For example, a Cookies value of ";sid=7" appends "sid=7". An empty
        /// Cookies string makes Substring(1, -1) throw ArgumentOutOfRangeException, which is
        /// logged, and nothing opens.
        /// </summary>
        public void btnDocumentDetails_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentDetails_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink != string.Empty)
                {
                    Helper.StartProcess(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink + "?" + thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Substring(1, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Length - 1), string.Empty, false, false);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentDetails_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnDocumentDetails_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Copies ShortURL to the clipboard and shows a confirmation popup. Clipboard.SetText
        /// throws ArgumentNullException for null or empty text, so a document without a short URL
        /// shows no popup and only a log entry.
        /// </summary>
        public void btnCopyDocumentLink_Click(IRibbonControl control)
        {
            Helper.WriteToLogFile("PPTRibbon.s-  btnCopyDocumentLink_Click start ", LoggingLevel.INFO);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    System.Windows.Forms.Clipboard.SetText(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.ShortURL);
                    thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Link copied to clipboard");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnCopyDocumentLink_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
            finally
            {
                Helper.WriteToLogFile("PPTRibbon.s-  btnCopyDocumentLink_Click end", LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Opens the fixed help page through Helper.StartProcess. Failures are logged at INFO
        /// level.
        /// </summary>
        public void btnHelp_Click(IRibbonControl control)
        {
            try
            {
                Helper.StartProcess("http://help.officeconnect.example/office-connect", string.Empty, false, false);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnHelp_Click" + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// Same as btnMergeDocument_Click except for the log level used when an error is caught:
        /// mark the merge as started from the ribbon, then start it.
        /// </summary>
        public void btnMerge_Click(IRibbonControl control)
        {
            try
            {
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnMerge_Click " + e.StackTrace, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// getSelectedItemId for the save-mode dropdown. A document whose properties say Isonline
        /// selects "ddOnline", one with Isonline false selects "ddLocal", and no document or no
        /// properties falls back to "ddOnline".
        /// </summary>
        public string GetSelectedItemId(IRibbonControl control)
        {
            if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline)
                {
                    return "ddOnline";
                }
                else if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && !thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline)
                {
                    return "ddLocal";
                }
            }
            return "ddOnline";
        }
        /// <summary>
        /// Applies the dropdown choice to the document: "ddOnline" sets Isonline, and any other id
        /// clears it. It then writes the mode into the saved recent-files entry found by
        /// LocalFileURL and the draft entry found by ID, each only when such an entry exists, and
        /// refreshes the dropdown.
        /// </summary>
        public void ddOnaction(IRibbonControl control, string selectedID, int selectedIndex)
        {
            try
            {
                if (selectedID == "ddOnline")
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline = true;
                    }
                }
                else
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline = false;
                    }
                }

                // The recent list is always opened for "POWERPOINT", matching the key passed to
                // Helper.GetRecentListConfigFile below, so the edited list is saved back to the
                // file it came from.
                RecentFileList _mobjRecentFileList = new RecentFileList("POWERPOINT");
                if (_mobjRecentFileList != null)
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                    {
                        RecentFile recentFileDetailsSingle = null;
                        recentFileDetailsSingle = _mobjRecentFileList.GetRecentFile(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.LocalFileURL);
                        if (recentFileDetailsSingle != null)
                        {
                            recentFileDetailsSingle.Isonlinemode = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline;
                            Serializer mobjSerializer = new Serializer();
                            mobjSerializer.SaveRecentListConfig(_mobjRecentFileList.mobjRecentListConfig, Helper.GetRecentListConfigFile("POWERPOINT"));
                        }

                        DraftsList Dlist = new DraftsList();
                        if (Dlist != null)
                        {
                            // IsIDExists returns the index of the draft through the ref argument
                            // and leaves -1 when the ID is not in the list, so only a found index
                            // reaches DraftsFiles.
                            int objFileExists = -1;
                            Dlist.IsIDExists(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.ID, ref objFileExists);
                            if (objFileExists > -1)
                            {
                                RecentFile draftFileDetailsSingle = Dlist.DraftsFiles[objFileExists];
                                draftFileDetailsSingle.Isonlinemode = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline;
                                Serializer mobjSerializer = new Serializer();
                                mobjSerializer.SaveDraftsConfig(Dlist.mobjDraftsConfig, Helper.GetDraftsConfigFile());
                            }
                        }
                    }
                }
                // Uses the add-in's copy of the ribbon reference, the same object Ribbon_Load
                // stored in mobjCurrentRibbon.
                thisAddIn.mobjCurrentRibbon.InvalidateControl("ddSaveSetting");
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  ddOnaction " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }

        #region Methods

        /// <summary>
        /// Three steps over two threads. StartMergeTimerJob runs here on the UI thread.
        /// DownLoadAndMerge checks the server on the thread pool. MergeLocalCopy then runs
        /// DownloadAndMerge back on the UI thread through the captured dispatcher.
        /// </summary>
        private void Merge()
        {
            DoWorkDelegate lobjDoWorkDelegate = new DoWorkDelegate(DownLoadAndMerge);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            lobjDoWorkDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }
        private delegate void DoWorkDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private void DownLoadAndMerge(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            // Runs on the thread pool. The result of the update check is stored on the document
            // before the UI-thread step is queued, so it is in place when MergeLocalCopy calls
            // DownloadAndMerge.
            pobjOfficeDocument.mblnIsMergeAvailable = pobjOfficeDocument.UpdatesAvailable(false);
            if (mblnIsMergeClick)
            {
                pobjOfficeDocument.mblnIsRibbonMergeClick = true; //when it is invoked from ribbon at merge, we need to send merge notification . So setting this paramater to differntiate , if merge is triigerring from update flow or ribbon flow.
            }
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new TwoArgumentDownLoadAndMergeDelegate(MergeLocalCopy), pobjOfficeDocument);
        }
        private delegate void TwoArgumentDownLoadAndMergeDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument);
        /// <summary>
        /// Runs on the UI thread. mblnIsRibbonMergeClick is cleared once DownloadAndMerge returns,
        /// so the flag applies only to this merge.
        /// </summary>
        private void MergeLocalCopy(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument)
        {
            pobjOfficeDocument.DownloadAndMerge(false,false, null);
            pobjOfficeDocument.mblnIsRibbonMergeClick = false;
        }
        /// <summary>
        /// A LoggedInState of 0 means the user is not logged in: the button is reset, a login
        /// prompt is shown, the client is brought up and nothing opens. Otherwise Connector gets
        /// the open flag and a start time, and the OpenFile dialog runs modally with the current
        /// document, or with null when reading CurrentDocument throws.
        /// </summary>
        public void btnOpen_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                DocumentConfiguration _objDocConfig = new DocumentConfiguration();
                Document objLoggedInfo = _objDocConfig.GetDocumentDetails();
                if (objLoggedInfo != null && objLoggedInfo.LoggedInState == 0)
                {
                    // btnOpen is a toggle. Invalidating it makes Office ask GetPressed again,
                    // whose default case returns false, so the button pops back out; this happens
                    // on both the early return and after the dialog closes.
                    mobjCurrentRibbon.InvalidateControl("btnOpen");
                    ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation");
                    Helper.ShowFenroDorfromOffice();
                    return;
                }
                Helper.ShowFenroDorfromOffice();
                Connector.mblnIsOpenClicked = true;
                Connector.mdtStart = DateTime.Now;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                try
                {
                    mobjOpenFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                }
                catch (Exception)
                {
                    mobjOpenFile.OfficeDoc = null;
                }
                
                Helper.CreateModalDialog(mobjOpenFile);
                mobjOpenFile.ShowDialog();
                mobjCurrentRibbon.InvalidateControl("btnOpen");
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnOpen_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// This handler and the next three (co-authors, related files, comments) clear both panel
        /// flags and do nothing else. They do not invalidate the ribbon, so the toggle buttons keep
        /// their look until something else refreshes them.
        /// </summary>
        public void btnDocumentInformation_Click(IRibbonControl control)
        {
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
        }

        public void btnCoAuthors_Click(IRibbonControl control)
        {
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
        }

        public void btnRelatedFiles_Click(IRibbonControl control)
        {
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
        }

        public void btnComments_Click(IRibbonControl control)
        {
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
        }
        /// <summary>
        /// Same flow as btnDiscardDocument_Click, logged at ERROR level instead of INFO.
        /// </summary>
        public void btnOverwrite_Click(IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnOverwrite_Click " + e.StackTrace, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Starts the overwrite flow on the thread pool with the current document and the UI
        /// dispatcher. Only errors raised while starting it are caught here.
        /// </summary>
        private void Overwrite()
        {
            try
            {
                DoWorkDelegate lobjDoWorkDelegate = new DoWorkDelegate(OverwriteLocal);
                lobjDoWorkDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- Overwrite " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR);
            }

        }
        /// <summary>
        /// Runs on the thread pool. After the server check, the rest is posted to the UI thread.
        /// With updates available the user is asked to confirm unless the document is in popup mode
        /// (mblnIspopup), and the download then runs on the thread pool again. Without updates,
        /// OverwriteLocal is called with no file and version -1.
        /// </summary>
        private void OverwriteLocal(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            try
            {
                string lstrErrorResponseNo = string.Empty;
                bool lblnIsUpdateAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponseNo);
                pobjDispatcher.BeginInvoke(new UpdaterDelegate(()=>
                {
                    if (lblnIsUpdateAvailable)
                    {
                        if (!pobjOfficeDocument.mblnIspopup)
                        {
                            ConnectorHelper.ShowMessage("Are you sure you want to overwrite the local version?", "Overwrite Local Version", "YesNo", "Question");
                        }
                        // In popup mode no question is asked, so ConnectorHelper.mstrResult still
                        // holds the answer to an earlier prompt. The OR lets popup mode proceed
                        // whatever that earlier answer was.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES" || pobjOfficeDocument.mblnIspopup)
                        {
                            DownloadAndOverwriteDelegate lobjTwoArgumentDelegate = new DownloadAndOverwriteDelegate(DownloadAndOverwrite);
                            lobjTwoArgumentDelegate.BeginInvoke(lstrErrorResponseNo, pobjOfficeDocument, pobjDispatcher, null, null);
                        }
                    }
                    else
                    {
                        pobjOfficeDocument.OverwriteLocal(false, string.Empty, string.Empty, -1);
                    }
                }), null);               
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  OverwriteLocal " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR);
            }
        }
        public delegate void UpdaterDelegate();
        public delegate void DownloadAndOverwriteDelegate(string pstrErrorResponse, OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void OverWriteLocalFileDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        private delegate void CheckForUpdatesDelegate(Dispatcher pobjDispatcher);
        private delegate void CloseProgressbarWindowDelegate();
        private delegate void GetNewCookiesDelegate();
        private delegate void UpdateNetworkAvailability();
        private delegate void UploadFileDelegate(OfficeConnectUI.MSOffice.OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, SiteOffice pobjSite, Dispatcher pobjDispatcher);
        /// <summary>
        /// Runs on the thread pool. It sets Helper.mblnIsOverwriteLocalVersionRibbonClick,
        /// downloads the server copy next to the application data, and posts OverwriteLocal with
        /// the downloaded path and version number to the UI thread.
        /// </summary>
        private void DownloadAndOverwrite(string pstrErrorResponse, OfficeConnectUI.MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            try
            {
                Helper.mblnIsOverwriteLocalVersionRibbonClick = true;
                // A pending new name replaces FileName before the temp path is built, so the temp
                // file takes the new name.
                if (pobjOfficeDocument.mstrNewFileName != string.Empty)
                {
                    pobjOfficeDocument.mobjProperties.FileName = pobjOfficeDocument.mstrNewFileName;
                }

                // The temp file gets "_Overwrite" before the extension: "Deck.pptx" becomes
                // "Deck_Overwrite.pptx" in the folder returned by
                // Helper.GetBelveTecApplicationDataPath.
                string lstrTempLocalPath = System.IO.Path.Combine(Helper.GetBelveTecApplicationDataPath(), System.IO.Path.GetFileNameWithoutExtension(pobjOfficeDocument.mobjProperties.FileName) + "_Overwrite" + System.IO.Path.GetExtension(pobjOfficeDocument.mobjProperties.FileName));
                Connector lobjConnector = new Connector(pobjOfficeDocument.mobjProperties.objSite.URL);
                
                int lintVersionNo;
                lobjConnector.DownloadFile(pobjOfficeDocument.mobjProperties.ShortURL, lstrTempLocalPath, pobjOfficeDocument.mobjProperties.objSite.Cookies, out lintVersionNo);
                pobjDispatcher.BeginInvoke(new UpdaterDelegate(()=>
                {
                    pobjOfficeDocument.OverwriteLocal(true, pstrErrorResponse, lstrTempLocalPath, lintVersionNo);
                }), null);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DownloadAndOverwrite " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Same as the save-and-publish button, passing the same control.
        /// </summary>
        public void btnSaveToFenroDor_Click(IRibbonControl control)
        {
            btnSaveandPublish_Click(control);
        }
        /// <summary>
        /// Saves through SaveDocument with an empty folder id, the current document name and site,
        /// no dispatcher, and isSaveToFenroDor false. That flag leaves mblnIsSaveingDocument false,
        /// so the success branch of CloseProgressbar skips its repository change.
        /// </summary>
        public void btnSaveToWindowsFileServer_Click(IRibbonControl control)
        {
            try
            {
                SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, string.Empty, thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite, null, false);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveToWindowsFileServer_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        /// <summary>
        /// For a server document it saves the presentation locally and records it as a draft and as
        /// a recent file. Otherwise a never-saved presentation gets a Save As dialog, and one
        /// already on disk is saved and the saved path is shown. The finally block refreshes the
        /// ribbon and restores the cursor whatever happened.
        /// </summary>
        public void btnSaveLocal_Click(IRibbonControl control, bool ispressed)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Microsoft.Office.Core.FileDialog mobjFileDialog = null;
            try
            {

                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                {
                    // The click flags are raised only around Save, so any code reading them during
                    // that save sees a ribbon-driven local save. They are lowered before the
                    // drafts and recent-files bookkeeping.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                    thisAddIn.Application.ActivePresentation.Save();
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;
                    OfficeConnectUI.MSOffice.OfficeDocument lobjOfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    // IsSaveToDrafts is set before both records are written, so the recent-files
                    // entry and the draft entry both carry it, and the popup appears only when
                    // AddDraftsFile reports success.
                    lobjOfficeDoc.mobjProperties.IsSaveToDrafts = true;
                    RecentFileList mobjRecentFileList = new RecentFileList(lobjOfficeDoc.GetDocumentType());
                    mobjRecentFileList.AddRecentFiles(lobjOfficeDoc.mobjProperties.ID, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.LocalFileURL, lobjOfficeDoc.mobjProperties.ShortURL, lobjOfficeDoc.mobjProperties.MLink, lobjOfficeDoc.mobjProperties.FeedMLink,
                                                            lobjOfficeDoc.mobjProperties.VersionNo, lobjOfficeDoc.mobjProperties.LastFolderID, lobjOfficeDoc.mobjProperties.objSite.Name, lobjOfficeDoc.mobjProperties.LastFolderPath, lobjOfficeDoc.mobjProperties.LastModifiedBy,
                                                            lobjOfficeDoc.mobjProperties.LastModifiedOn, lobjOfficeDoc.mobjProperties.Description, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.UpdatedAt, lobjOfficeDoc.mobjProperties.objSite.URL,
                                                            lobjOfficeDoc.mobjProperties.Isonline, lobjOfficeDoc.mobjProperties.FileDestiPath, lobjOfficeDoc.mobjProperties.IsNewVersionAvailable, lobjOfficeDoc.mobjProperties.IsSaveToDrafts);

                  
                    DraftsList Dlist = new DraftsList();
                    bool blnStatus = Dlist.AddDraftsFile(lobjOfficeDoc.mobjProperties.ID, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.LocalFileURL, lobjOfficeDoc.mobjProperties.ShortURL, lobjOfficeDoc.mobjProperties.MLink, lobjOfficeDoc.mobjProperties.FeedMLink,
                                                    lobjOfficeDoc.mobjProperties.VersionNo, lobjOfficeDoc.mobjProperties.LastFolderID, lobjOfficeDoc.mobjProperties.objSite.Name, lobjOfficeDoc.mobjProperties.LastFolderPath, lobjOfficeDoc.mobjProperties.LastModifiedBy,
                                                    lobjOfficeDoc.mobjProperties.LastModifiedOn, lobjOfficeDoc.mobjProperties.Description, lobjOfficeDoc.mobjProperties.FileName, lobjOfficeDoc.mobjProperties.UpdatedAt, lobjOfficeDoc.mobjProperties.objSite.URL,
                                                    lobjOfficeDoc.mobjProperties.Isonline, lobjOfficeDoc.mobjProperties.FileDestiPath, lobjOfficeDoc.mobjProperties.IsNewVersionAvailable, lobjOfficeDoc.mobjProperties.IsSaveToDrafts);

                    if (blnStatus)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Draft saved");
                    }
                    thisAddIn.mobjCurrentRibbon.Invalidate();
                }
                else
                {
                    if (thisAddIn.Application.ActivePresentation.Path == string.Empty)
                    {
                        mobjFileDialog = thisAddIn.Application.get_FileDialog(Microsoft.Office.Core.MsoFileDialogType.msoFileDialogSaveAs);
                        mobjFileDialog.InitialFileName = thisAddIn.Application.ActivePresentation.Name;
                        mobjFileDialog.Show();
                        thisAddIn.Application.ActivePresentation.SaveAs(mobjFileDialog.SelectedItems.Item(1), Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                    }
                    else
                    {
                        thisAddIn.Application.ActivePresentation.Save();
                        SaveLocalMessageScreen mobjSaveLocalScreen = new SaveLocalMessageScreen(thisAddIn.Application.ActivePresentation.FullName);
                        mobjSaveLocalScreen.ShowDialog();
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                mobjCurrentRibbon.InvalidateControl("btnSaveLocal");
                mobjCurrentRibbon.Invalidate();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Save-to-server entry point. It loads the document-publishing settings once when
        /// DocUserConfig.document is null and stops with a login prompt when LoggedInState is 0.
        /// With co-authoring off, the save first goes through an update check (FileUpdates(true)).
        /// With co-authoring on, lock and edit rights are checked here and the upload starts at
        /// once.
        /// </summary>
        public void btnSaveandPublish_Click(IRibbonControl control)
        {
            string lstrFolderID = string.Empty;
            string lstrFilename = string.Empty;
            try
            {
                if (DocUserConfig.document == null)
                {
                    DocUserConfig param = new DocUserConfig();
                    param.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
                DocumentConfiguration _objDocConfig = new DocumentConfiguration();
                Document objLoggedInfo = _objDocConfig.GetDocumentDetails();
                if (objLoggedInfo != null && objLoggedInfo.LoggedInState == 0)
                {
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation");
                    Helper.ShowFenroDorfromOffice();
                    return;
                }
                Helper.ShowFenroDorfromOffice();

                // Co-authoring off. A document without properties has never been on the server and
                // goes to Save As. A document locked by someone else first refreshes the task pane
                // and the ribbon tab. Every remaining case runs the update check, which in
                // DocumentUpdates decides between uploading and offering a draft.
                if (!DocUserConfig.document.enableCoAuthoring)
                {
                    try
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties == null)
                        {
                            btnSaveAs_Click(control);
                        }
                        else if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            // A locked document whose CheckedOutUser is null or has id 0 matches
                            // neither inner branch, so no update check and no save happen.
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                {
                                    thisAddIn.mobjOfficeApplication.CurrentDocument.FillTaskpaneData();
                                    thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
                                    FileUpdates(true);
                                }
                                else
                                {
                                    FileUpdates(true);
                                }
                            }
                        }
                        else
                        {
                            // An unlocked document is locked first when autoLockOfficeDocument is
                            // set, and the ribbon is refreshed, so the lock is in place before the
                            // update check and the upload.
                            if (DocUserConfig.document.autoLockOfficeDocument)
                            {
                                thisAddIn.mobjOfficeApplication.CurrentDocument.LockDocument(true);
                                mobjCurrentRibbon.Invalidate();
                            }
                            FileUpdates(true);
                        }
                    }
                    catch (Exception e)
                    {
                        Helper.WriteToLogFile("WordRibbon.cs-  btnUpdateDocument_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
                    }
                }
                else
                {
                    // Co-authoring on. For a server document, missing edit rights or another
                    // user's lock stop the save with a message. A document that is not on the
                    // server skips these checks, and sendUploadFileRequest asks for a location.
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                                {
                                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                    {
                                        string String = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                                        int index = 0;
                                        if (String.Contains(" "))
                                        {
                                            index = String.IndexOf(" ");
                                        }
                                        else
                                        {
                                            index = String.Length;
                                        }
                                        string name = String.Substring(0, index);
                                        // Both {0} placeholders take the full name of the lock
                                        // holder, for example "Ana Lima", because the format uses
                                        // only the first argument.
                                        string lstrMessage = string.Format("This file is locked by {0}. Please request {0} to unlock it so that you can save the file.", String, name);
                                        thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage(lstrMessage);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage("You are not authorized to save the file.");
                            return;
                        }
                    }
                    sendUploadFileRequest();
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isOpenAfterMerge = false;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveandPublish_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
                mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                mobjCurrentRibbon.InvalidateControl("splitButton");
            }
        }
        /// <summary>
        /// Stores the save target in fields for the worker handlers, sets
        /// Helper.mblnIsPowerpoint2007 when the PowerPoint major version is below 14 (for example
        /// "12.0" gives 12), and runs SaveFileToCloud, which blocks until the upload finishes. The
        /// flag is only ever set to true here.
        /// </summary>
        private void SaveDocument(OfficeConnectUI.MSOffice.OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, SiteOffice pobjSite, Dispatcher pobjCurrentDispatcher, bool isSaveToFenroDor = true)
        {
            mobjCurrentDocument = pobjCurrentDocument;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFileName;
            mobjSite = pobjSite;

            string strVersion = thisAddIn.Application.Version.Split(new char[] { '.' })[0];
            if (Convert.ToInt32(strVersion) < 14)
            {
                Helper.mblnIsPowerpoint2007 = true;
            }
            SaveFileToCloud(isSaveToFenroDor);
        }
        /// <summary>
        /// Records the document as a draft when it has properties, then runs Save on a
        /// BackgroundWorker behind a modal progress window. The window is shown last because
        /// ShowDialog blocks until RunWorkerCompleted or Cancel closes it.
        /// </summary>
        private void SaveFileToCloud(bool isSaveToFenroDor = true)
        {
            if (mobjCurrentDocument.mobjProperties != null)
            {
                DraftsList Dlist = new DraftsList();
                bool blnStatus = Dlist.AddDraftsFile(mobjCurrentDocument.mobjProperties.ID, mobjCurrentDocument.mobjProperties.FileName, mobjCurrentDocument.mobjProperties.LocalFileURL, mobjCurrentDocument.mobjProperties.ShortURL, mobjCurrentDocument.mobjProperties.MLink, mobjCurrentDocument.mobjProperties.FeedMLink,
                                                mobjCurrentDocument.mobjProperties.VersionNo, mobjCurrentDocument.mobjProperties.LastFolderID, mobjCurrentDocument.mobjProperties.objSite.Name, mobjCurrentDocument.mobjProperties.LastFolderPath, mobjCurrentDocument.mobjProperties.LastModifiedBy,
                                                mobjCurrentDocument.mobjProperties.LastModifiedOn, mobjCurrentDocument.mobjProperties.Description, mobjCurrentDocument.mobjProperties.FileName, mobjCurrentDocument.mobjProperties.UpdatedAt, mobjCurrentDocument.mobjProperties.objSite.URL,
                                                mobjCurrentDocument.mobjProperties.Isonline, mobjCurrentDocument.mobjProperties.FileDestiPath, mobjCurrentDocument.mobjProperties.IsNewVersionAvailable, mobjCurrentDocument.mobjProperties.IsSaveToDrafts);

            }
            // BackgroundWorker captures the current synchronization context when RunWorkerAsync is
            // called and raises ProgressChanged and RunWorkerCompleted through it. Setting a
            // WindowsFormsSynchronizationContext first makes those events run on this UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            mobjCurrentDocument.mblnIsSaveingDocument = isSaveToFenroDor;
            mobjProgressBarWindow = new ProgressBarWindow();

            // A new window and a new worker are created for each save, so the Cancel handler and
            // the worker events are attached fresh each time.
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
            mobjBackgroundWorker.RunWorkerAsync();

            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";

            // The Save As flag picks the "Saving" title and consumes the flag. Every other save
            // shows "Save Online" with text from Helper.GetSaveOnlineMessage.
            if (mblnSaveAsClicked)
            {
                mobjProgressBarWindow.Title = "Saving ";
                mobjProgressBarWindow.ProgressBarFileName.Text = "Saving  " + '"' + mstrFilename + '"' + ".";
                mblnSaveAsClicked = false;
            }
            else
            {
                mobjProgressBarWindow.Title = "Save Online";
                mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            }

            mobjProgressBarWindow.ShowDialog();
        }
        /// <summary>
        /// CancelAsync only sets CancellationPending. The upload stops only if Save, which receives
        /// the worker by reference, checks that flag. The window closes at once either way.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }
        /// <summary>
        /// The backstage entry opens the add-in's ribbon tab with doNotLockDocument raised only for
        /// that call, so opening the tab from the backstage does not lock the document. With no
        /// sites configured, the desktop program is started as well.
        /// </summary>
        public void btnBackStageFenroDor_Click(IRibbonControl control)
        {
            thisAddIn.mobjOfficeApplication.doNotLockDocument = true;
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
            thisAddIn.mobjOfficeApplication.doNotLockDocument = false;
            if (DisableRibbon())
            {
                btnShowFenroDor_Click(null);
            }
        }
        /// <summary>
        /// Runs on the UI thread. UserState is expected as a long[] and becomes null for any other
        /// type. ProgressPercentage is already an int, so turning it into text and back leaves the
        /// value unchanged, e.g. 45 stays 45.
        /// </summary>
        private void lobjBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            long[] userstate = e.UserState as long[];
            int percentage = Convert.ToInt32(e.ProgressPercentage.ToString());
            OfficeApplication.SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, percentage, userstate);
        }
        /// <summary>
        /// Runs on the UI thread once Save returns. CloseProgressbar reports any error and updates
        /// the document state. Then either the error set is kept in mdsUploadError or, on success,
        /// the social, dashboard and updates controls are refreshed.
        /// </summary>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            CloseProgressbar();
            if (mobjCurrentDocument.dsError != null)
            {
                mdsUploadError = mobjCurrentDocument.dsError;
            }
            else
            {
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
                mobjCurrentRibbon.InvalidateControl("menuDashboard");
                mobjCurrentRibbon.InvalidateControl("btnFileUpdates");
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. The worker is passed by reference so that Save can report
        /// progress and see cancellation. The outcome comes back through the document's dsError
        /// rather than through e.Result.
        /// </summary>
        private void lobjBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            mobjCurrentDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }
        /// <summary>
        /// Status "200" in row 0 of UploadError, or no error set, counts as success. Any other
        /// status opens an error window: "409", a conflict, offers overwrite on versions below 14
        /// and merge otherwise, while other codes show a plain error. On success a server-bound
        /// save marks the document as a server document with repository LOCAL.
        /// </summary>
        private void CloseProgressbar()
        {
            mobjProgressBarWindow.Close();
            // Row 0 of the "UploadError" table is read here before the table and row checks
            // further down, so an error set without that table or row throws at this line.
            if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError != null && Convert.ToString(thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
            {
                mobjCurrentDocument.mblnIsSaveingDocument = false;
                mobjErrorMessageWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(mobjErrorMessageWindow);
                if (Convert.ToString(thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["status"]) == "409")
                {
                    if (Helper.mblnIsPowerpoint2007)
                    {
                        mobjErrorMessageWindow.SetImageProperty("ERROR-OVERWRITE-LOCAL");
                        mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OverwriteButton_PreviewMouseLeftButtonDown);
                    }
                    else
                    {
                        mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                        mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                    }
                }
                else
                {
                    mobjErrorMessageWindow.SetImageProperty("ERROR");
                }
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables.Count > 0 && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"] != null && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                {
                    if (!Helper.mblnIsPowerpoint2007)
                    {
                        mobjErrorMessageWindow.ErrorMessage = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();
                    }
                    else
                    {
                        // Before 14 the server text is cut at its first period and an overwrite
                        // hint is added: "File changed on server. Retry" becomes "File changed on
                        // server. Please overwrite local version and then Save.".
                        string[] msg = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString().Split('.');
                        if (msg.Length > 0)
                        {
                            mobjErrorMessageWindow.ErrorMessage = msg[0] + ". Please overwrite local version and then Save.";
                        }
                    }
                }
                else
                {
                    mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                }
                mobjErrorMessageWindow.Title = "Error";
                mobjErrorMessageWindow.ShowDialog();
            }
            else
            {
                // The success branch runs only for a save started with isSaveToFenroDor true and a
                // document whose repository is not LOCAL. It clears the saving and click flags,
                // then refreshes the ribbon and re-initialises the add-in's tab.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID != RepositoryType.LOCAL && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveingDocument)
                {
                    mobjCurrentDocument.mblnIsSaveingDocument = false;
                    mobjCurrentDocument.mblnIsSaveRibbonClicked = false;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID = RepositoryType.LOCAL;
                }
                mobjCurrentRibbon.Invalidate();
                thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", false);
            }
        }
        /// <summary>
        /// Attached to the error window's merge button when the version is below 14. It clears
        /// dsError and closes the window, then overwrites the local copy.
        /// </summary>
        public void OverwriteButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            thisAddIn.mobjOfficeApplication.CurrentDocument.OverwriteLocal(true);
        }
        /// <summary>
        /// Attached to the same button on later versions. After clearing the error and closing the
        /// window, it runs DownloadAndMerge on the UI thread, starts the merge timer and opens the
        /// add-in's ribbon tab.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            thisAddIn.mobjOfficeApplication.CurrentDocument.DownloadAndMerge(false,true, null);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
        }
        /// <summary>
        /// The drafts window runs modally. Invalidating afterwards lets getOpenDraftLabel show the
        /// new count. If the user asked for the server file browser, btnOpen_Click runs with a null
        /// control, which it does not use.
        /// </summary>
        public void btnOpenDraft_Click(IRibbonControl control)
        {
            try
            {
                DraftsWindow mobjDraftsWindow = new DraftsWindow();
                mobjDraftsWindow.ShowDialog();
                mobjCurrentRibbon.Invalidate();
                if (mobjDraftsWindow.isOpenFenroDorClicked)
                {
                    btnOpen_Click(null, true);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnOpenDraft_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Same login gate as the other save paths. It then runs the SaveAs dialog on the current
        /// document and, when the dialog was confirmed (mblnIsClosed), saves to the chosen folder,
        /// name and site under the "Saving" title and updates CurrentDocumentName. The three
        /// buttons are invalidated right after the dialog so their state is refreshed before the
        /// upload window opens.
        /// </summary>
        public void btnSaveAs_Click(IRibbonControl control)
        {
            try
            {
                DocumentConfiguration _objDocConfig = new DocumentConfiguration();               
                Document objLoggedInfo = _objDocConfig.GetDocumentDetails();
                if (objLoggedInfo != null && objLoggedInfo.LoggedInState == 0)
                {
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation");
                    Helper.ShowFenroDorfromOffice();
                    return;
                }
                Helper.ShowFenroDorfromOffice();
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActivePresentation.Name;
                    mobjSaveAs = new SaveAs();
                    mobjSaveAs.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    mobjSaveAs.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    Helper.CreateModalDialog(mobjSaveAs);
                    mobjSaveAs.ShowDialog();
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    if (mobjSaveAs.mblnIsClosed)
                    {
                        mblnSaveAsClicked = true;
                        SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, mobjSaveAs.mstrFolderID, mobjSaveAs.mstrFileName, mobjSaveAs.mobjSite, mobjSaveAs.Dispatcher);
                        thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = mobjSaveAs.mstrFileName;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveAs_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Snapshots four settings, shows the settings window modally and compares. If any value
        /// changed, the settings are sent through a PowerPointDocument, the open one or a temporary
        /// one when no presentation is open. A change to co-authoring also starts or ends the
        /// co-author session, and any change refreshes the whole ribbon.
        /// </summary>
        public void btnSettings_Click(IRibbonControl control)
        {
            try
            {
                Helper.ShowFenroDorfromOffice();
                if (DocUserConfig.document == null)
                {
                    DocUserConfig param = new DocUserConfig();
                    param.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
          
                bool blnOldValueofCoAuthoring = DocUserConfig.document.enableCoAuthoring;
                // enableCoAuthoring is set to false before the window opens, so unless the window
                // sets it back, a value that was true counts as changed and the session is ended
                // below.
                DocUserConfig.document.enableCoAuthoring = false;
                bool blnOldValueofAutoLock = DocUserConfig.document.autoLockOfficeDocument;
                bool blnOldValueofFenroDorPlugin = DocUserConfig.document.isEnableOfficeplugin;
                bool blnOldValueofOpenFenroDor = DocUserConfig.document.openFenroDorTab;

                mobjPluginSettingWindow = new PluginSettingWindow();
            mobjPluginSettingWindow.objOfficeApplication = thisAddIn.mobjOfficeApplication;
            if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
            {
                mobjPluginSettingWindow.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
            }   
            Helper.CreateModalDialog(mobjPluginSettingWindow);
                mobjPluginSettingWindow.ShowDialog();
                bool isChanged = false;
                bool isCoAuthChanged = false;
                if (blnOldValueofCoAuthoring != DocUserConfig.document.enableCoAuthoring || blnOldValueofAutoLock != DocUserConfig.document.autoLockOfficeDocument || blnOldValueofFenroDorPlugin != DocUserConfig.document.isEnableOfficeplugin || blnOldValueofOpenFenroDor != DocUserConfig.document.openFenroDorTab)
                {
                    isChanged = true;
                    isCoAuthChanged = true;
                }
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    OfficeConnectUI.MSOffice.PowerPointDocument currentDoc = thisAddIn.mobjOfficeApplication.CurrentDocument as OfficeConnectUI.MSOffice.PowerPointDocument;
                    if (currentDoc != null)
                    {
                        if (isChanged)
                        {
                            currentDoc.sendOfficePluginSettingsToFenroDor();
                        }
                    }
                }
                else
                {
                    // With no open presentation, a temporary PowerPointDocument sends the settings
                    // and is then disposed. It is disposed only in the changed case.
                    OfficeConnectUI.MSOffice.PowerPointDocument currentDoc = new OfficeConnectUI.MSOffice.PowerPointDocument();
                    if (isChanged)
                    {
                        currentDoc.sendOfficePluginSettingsToFenroDor();
                        currentDoc.Dispose();
                        currentDoc = null;
                    }
                }
                if (blnOldValueofCoAuthoring != DocUserConfig.document.enableCoAuthoring)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                    {
                        if (DocUserConfig.document.enableCoAuthoring)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.StartCoAuthorSession(false, false);
                        }
                        else
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.EndCoAuthorSession();
                        }
                    }
                    isChanged = true;
                }
                if (isChanged)
                {
                    mobjCurrentRibbon.Invalidate();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSettings_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                isSettingsClicked = false;
            }
        }
        /// <summary>
        /// Mirror of btnCoAuther_Click: the social flags and task-pane visibility follow the
        /// pressed state, both co-author flags are cleared, and menuDashboard is invalidated so
        /// Office reads its state again. The finally block repeats the invalidation when setting
        /// the flags throws.
        /// </summary>
        public void tglbtnSocial_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = pressed;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = pressed;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsTaskPaneVisible = pressed;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = false;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
                    mobjCurrentRibbon.InvalidateControl("menuDashboard");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  tglbtnSocial_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }
            finally
            {
                mobjCurrentRibbon.InvalidateControl("menuDashboard");
            }
        }

        /// <summary>
        /// The sidebar and header labels are built from a fixed name.
        /// </summary>
        public string GetShowSideBarLabel(IRibbonControl control)
        {
            return string.Format("Show {0}", "FenroDor");
        }
        public string GetFenroDorHeaderLabel(IRibbonControl control)
        {
            return "FenroDor";
        }

        #endregion

        #region Tooltips
        /// <summary>
        /// The supertip callbacks return fixed tooltip text with the same name inserted at {0}, so
        /// they read no document state.
        /// </summary>
        public string getOpenTogglebuttonSuperTip(IRibbonControl control)
        {
            return string.Format("Open a {0} document or other documents from the cloud.", "FenroDor");
        }
        public string getOpenButtonSuperTip(IRibbonControl control)
        {
            return string.Format("Access locally saved {0} document drafts. Once a draft is saved online, it is automatically removed from 'Drafts'.", "FenroDor");
        }
        public string getSaveTogglebuttonSuperTip(IRibbonControl control)
        {
            return string.Format("Save and upload the document to {0}.", "FenroDor");
        }
        public string getSaveToFenroDorLabel(IRibbonControl control)
        {
            return string.Format("To {0}", "FenroDor");
        }
        public string getSuperTipbtnSaveAs(IRibbonControl control)
        {
            return string.Format("Save to {0} as a new document", "FenroDor");
        }
        public string getSuperTipForbtnUpdateDocument(IRibbonControl control)
        {
            return string.Format("Check if there are changes/updates available to this document on {0}.", "FenroDor");
        }
        #endregion

        /// <summary>
        /// Opens a chat with whoever holds the lock on the current document, then refreshes the
        /// whole ribbon. Any failure, such as a missing document or lock holder, is swallowed
        /// without logging.
        /// </summary>
        public void btnLockDocumentByOther_Click(IRibbonControl control, bool ispressed)
        {
            try
            {
                string lstrUSerID = string.Empty;
                string lstrUserName = string.Empty;
                string lstrChat = "chat";
                string lstrPublicLink = string.Empty;

                lstrUSerID = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                lstrUserName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                if (lstrUSerID != string.Empty)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowChatScreen(lstrUSerID, lstrUserName, lstrChat, lstrPublicLink);
                }
                mobjCurrentRibbon.Invalidate();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Uploads the active presentation. A document not yet on the server goes through the
        /// SaveAs dialog and SaveDocument, and a new document then starts a co-author session. A
        /// server document is refused when IsNewVersionAvailable is true. Otherwise it is saved to
        /// disk with mblnIsSaveRibbonClicked raised, an upload request is sent, and it is removed
        /// from drafts and recent files.
        /// </summary>
        public void sendUploadFileRequest()
        {
            string lstrFolderID = string.Empty;
            string lstrFilename = string.Empty;
            SiteOffice mobjSite = null;
            thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActivePresentation.Name;
            mobjSavePublishFile = new SaveAs();
            if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;           
                mobjSavePublishFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                mobjSavePublishFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                Helper.CreateModalDialog(mobjSavePublishFile);
                mobjSavePublishFile.ShowDialog();
                lstrFolderID = mobjSavePublishFile.mstrFolderID;
                lstrFilename = mobjSavePublishFile.mstrFileName;
                mobjSite = mobjSavePublishFile.mobjSite;
                // mblnIsClosed false means the dialog was dismissed without confirming, so nothing
                // is saved. The flag raised above is not lowered on this path.
                if (!mobjSavePublishFile.mblnIsClosed)
                {
                    return;
                }
                SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, lstrFolderID, lstrFilename, mobjSite, mobjSavePublishFile.Dispatcher);
                thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = lstrFilename;
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnNewDocument)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.StartCoAuthorSession(false, false);
                }

            }
            else
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.IsNewVersionAvailable == true)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayPopup("We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.", System.Windows.WindowStartupLocation.CenterOwner, 0, 0, "Newer version available");
                        return;
                    }
                }
               
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                thisAddIn.Application.ActivePresentation.Save();
                // The "as" cast yields null for any document that is not a PowerPointDocument,
                // which skips the upload request, but mblnIsSaveRibbonClicked is still lowered
                // afterwards.
                OfficeConnectUI.MSOffice.PowerPointDocument PowerPointDocument = (OfficeConnectUI.MSOffice.PowerPointDocument)(thisAddIn.mobjOfficeApplication.CurrentDocument as OfficeConnectUI.MSOffice.PowerPointDocument);
                if (PowerPointDocument != null)
                {
                    PowerPointDocument.SendFileUploadRequest(PowerPointDocument.mobjProperties.ID, PowerPointDocument.mobjProperties.LocalFileURL, PowerPointDocument.mobjProperties.FileName, PowerPointDocument.mobjProperties.FileDestiPath, PowerPointDocument.mobjProperties.LastFolderID, PowerPointDocument.mobjProperties.VersionNo);
                    PowerPointDocument.SaveDocumentPropertiesForSaveAsDrafts(false);
                    PowerPointDocument.removeFromDraftsAndRecent();
                }
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
            }
        }

        /// <summary>
        /// Same URL building as btnDocumentDetails_Click: MLink, "?", then the cookies without
        /// their first character. Then btnWeb is invalidated so the toggle is drawn again.
        /// Failures, including an empty cookie string, are swallowed without logging.
        /// </summary>
        public void btnWeb_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink != string.Empty)
                {
                    Helper.StartProcess(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink + "?" + thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Substring(1, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Length - 1), string.Empty, false, false);
                }
                mobjCurrentRibbon.InvalidateControl("btnWeb");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the about screen only when there is a current document. Nothing happens otherwise.
        /// </summary>
        public void btnAbout_Click(IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowAboutSettingsScreen();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnAbout_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.ERROR);
            }

        }
        /// <summary>
        /// Opens the fixed tour page through Helper.StartProcess. Failures are logged at INFO
        /// level.
        /// </summary>
        public void btnTakeatour_Click(IRibbonControl control)
        {
            try
            {
                Helper.StartProcess("http://help.officeconnect.example/?p=12543", string.Empty, false, false);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + e.Message + "::" + e.StackTrace, LoggingLevel.INFO);
            }
        }
        #endregion
    }
}
