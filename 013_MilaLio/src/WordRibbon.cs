/*
 * Serves Word's ribbon through the Office callback interface: GetCustomUI returns embedded ribbon
 * XML, Office then calls the get* methods for images, labels, visibility, enabled and pressed
 * state, and calls the *_Click and onAction methods when controls are used. The class owns little
 * state of its own. The current document, its properties, its lock holder and the static online
 * and network flags are all read through the add-in reference given to the constructor. The ribbon
 * handle stored by Ribbon_Load is what the handlers invalidate so that Office asks those callbacks
 * again. Update checks, merges and overwrites run on thread-pool delegates and post their results
 * back through a Dispatcher captured on the clicking thread. Cloud saves go through SaveDocument,
 * which stores one save's target in fields that a BackgroundWorker reads while a modal progress
 * window blocks the caller.
 */
#region Name Spaces
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Office = Microsoft.Office.Core;
using System.Windows;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using System.IO;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using CustomCmtMsg = SeldaTra.CommentMessages;
using System.Windows.Threading;
#endregion

namespace MilaLio
{
    /// <summary>
    /// COM visibility is what lets Office reach the ribbon callbacks, which it looks up by the
    /// method names given in the ribbon XML and calls through late binding.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WordRibbon : Office.IRibbonExtensibility
    {
        #region  Declartions
        /// <summary>
        /// Set in Ribbon_Load and null until Office has loaded the ribbon. Every Invalidate or
        /// InvalidateControl call through it before then throws a NullReferenceException. The same
        /// handle is also handed to the add-in and to the OfficeApplication wrapper so that code
        /// outside this class can refresh the controls.
        /// </summary>
        private Office.IRibbonUI mobjCurrentRibbon;

        
        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT used with WM_COPYDATA, using the default sequential
        /// layout of C# structs. dwData is a caller-defined value, cbData is the payload size in
        /// bytes, and lpData is the payload, marshalled as a pointer to a null-terminated ANSI
        /// string.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            /// <summary>
            /// The sender must fill this in to match the marshalled payload, because the marshaller
            /// does not set it. For lpData "abc" that is 4: three ANSI bytes plus the terminator.
            /// </summary>
            public int cbData;

            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        /// <summary>
        /// Host add-in passed to the constructor. Every callback that touches Word's Application
        /// object or the shared OfficeApplication wrapper reaches them through this field.
        /// </summary>
        private ThisAddIn thisAddIn;
        SaveAs mobjSavePublishFile;
        OpenFile mobjOpenFile;
        SaveAs mobjSaveAs;
        ShareDocumentWindow mobjShareDocWindow;
        PluginSettingWindow mobjPluginSettingWindow;
        TaskPaneWindow mobjTaskPaneWindow;
        bool mblnIsLoginCalled;
        /// <summary>
        /// Set by btnSaveAs_Click just before SaveDocument. SaveFileToCloud clears it as soon as it
        /// has picked the progress window title, so it only affects the save that directly follows
        /// it.
        /// </summary>
        bool mblnSaveAsClicked;
        /// <summary>
        /// Receives the current document's upload error DataSet when a background save completes
        /// with dsError set. A successful save does not clear the value already held here.
        /// </summary>
        public DataSet mdsUploadError;
        private ProgressBarWindow mobjProgressBarWindow;
        ErrorMessageWindow mobjErrorMessageWindow;
        MainWindow mobjMainWindow = new MainWindow();
        private delegate void CheckForUpdatesDelegate(Dispatcher pobjDispatcher);
        /// <summary>
        /// Set to true by both merge buttons before Merge runs. DownLoadAndMerge copies it onto the
        /// document's mblnIsRibbonMergeClick. Nothing in this class sets it back to false, so after
        /// the first merge click every later merge also marks the document.
        /// </summary>
        private bool mblnIsMergeClick;
        /// <summary>
        /// Serves only as a first-call marker for DisableRibbon. Once it is non-null, the site list
        /// in mstrSites is not fetched again for the life of this ribbon object.
        /// </summary>
        private SeldaTra.SiteOffice lobjSite = null;
        private SeldaTra.FenroDorSites lobjFenroDorSites = null;
        /// <summary>
        /// Site list cached by DisableRibbon. An empty list makes DisableRibbon report true, and
        /// that value feeds the isEnabled check in the image and enabled callbacks.
        /// </summary>
        private List<SeldaTra.SiteOffice> mstrSites;
        /// <summary>
        /// Recreated on every online/offline click and used only inside btnOnLineOffLine_Click, to
        /// read the settings file and write it back.
        /// </summary>
        private SeldaTra.Serializer lobjSerializer = null;
        private SeldaTra.SettingsConfig lobjSettingsConfig = null;

        //Upload file
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Folder, file name, site and document of the current cloud save. SaveDocument writes them
        /// and lobjBackgroundWorker_DoWork reads them on the worker thread. A second SaveDocument
        /// call before the first worker finishes would replace what that worker reads.
        /// </summary>
        string mstrFolderID;
        string mstrFilename;
        SeldaTra.SiteOffice mobjSite;
        /// <summary>
        /// RunWorkerCompleted reads dsError from this document to decide whether to keep the error
        /// set or refresh the social, dashboard and updates controls.
        /// </summary>
        OfficeDocument mobjCurrentDocument;
        private delegate void UploadFileDelegate(OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, SeldaTra.SiteOffice pobjSite, Dispatcher pobjDispatcher);
        private delegate void DoWorkDelegate(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void GetNewCookiesDelegate();
        private delegate void OverWriteLocalFileDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        private delegate void UpdateNetworkAvailability();

        #endregion

        #region  General Function
        /// <summary>
        /// Leaves thisAddIn null. GetCustomUI and the fixed-text label callbacks still work on such
        /// an instance, but every callback that reads the add-in throws.
        /// </summary>
        public WordRibbon()
        {
        }

        /// <summary>
        /// P/Invoke to User32 SendMessage with lParam passed by reference. During the call the
        /// runtime marshals the COPYDATASTRUCT, including its ANSI string, into unmanaged memory.
        /// The window handle and message are declared as int.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(
          int hWnd, // handle to destination window 
          int Msg, // message
          int wParam, // first message parameter
          ref COPYDATASTRUCT lParam // second message parameter
        );

        /// <summary>
        /// Stores the add-in so the callbacks can reach Word's Application object and the
        /// OfficeApplication wrapper. Ribbon_Load later writes the ribbon handle back into this
        /// same add-in.
        /// </summary>
        public WordRibbon(ThisAddIn pobjThisAddIn)
        {
            thisAddIn = pobjThisAddIn;
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// Office calls this to get the ribbon XML. Every ribbon ID receives the same embedded
        /// markup, and if the resource is missing this returns null, so Office shows no custom
        /// ribbon.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("MilaLio.WordRibbon.xml");
        }

        /// <summary>
        /// Runs when Office has loaded the ribbon XML. It records a version label for GetImage and
        /// then hands the ribbon handle to this class, to the add-in and, if it exists, to the
        /// OfficeApplication wrapper, so controls can later be invalidated from any of them.
        /// </summary>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            
            try
            {
                string lstrOffice = string.Empty;
                // Application.Version is a dotted string, and the first segment is the major
                // number: "14.0.7015" gives "14". A non-numeric segment makes Convert.ToInt32
                // throw. The empty catch then swallows it before the ribbon handle below is
                // stored, which leaves mobjCurrentRibbon null.
                string _strOfficeVersion = (thisAddIn.Application.Version).Split('.')[0];
                // Only majors 14 and 12 set Helper.mstrOfficeVersion. Any other major leaves its
                // previous value, and GetImage compares that value when choosing the backstage
                // logo.
                if (Convert.ToInt32(_strOfficeVersion) == 14)
                {
                    SeldaTra.Helper.mstrOfficeVersion = "Office 2010";
                }
                else if (Convert.ToInt32(_strOfficeVersion) == 12)
                {
                    SeldaTra.Helper.mstrOfficeVersion = "Office 2007";
                }
                mobjCurrentRibbon = ribbonUI;
                thisAddIn.mobjCurrentRibbon = mobjCurrentRibbon;
                // The wrapper may not exist yet when the ribbon loads. In that case the wrapper
                // keeps no ribbon reference from here, while the add-in's field is still set.
                if (thisAddIn.mobjOfficeApplication != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;
                }
            }
            catch (Exception ex)
            {
            }
            
        }

        
        /// <summary>
        /// Scans the assembly's manifest resource names and reads the first match in full with a
        /// StreamReader, which detects the encoding from a byte order mark and otherwise assumes
        /// UTF-8. Returns null when no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // The comparison is ordinal and ignores case, so "milalio.wordribbon.xml" would
                // match the resource "MilaLio.WordRibbon.xml".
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

        #endregion

        
        /// <summary>
        /// getImage callback that maps a control ID to an embedded bitmap. Most IDs get a fixed
        /// image. The share, lock and web buttons get a coloured or "off" image depending on the
        /// static online and network flags, the current document and the site list. The
        /// online/offline pair follows the mode flag. Unknown IDs and any exception return null, so
        /// Office shows no image.
        /// </summary>
        public Bitmap GetImage(Office.IRibbonControl control)
        {
            try
            {
                // Computed on every call, even for IDs that ignore it. On its first call
                // DisableRibbon fetches the site list, so the first image request can carry that
                // cost.
                bool isEnabled = !DisableRibbon();
                if (control.Id == "backStageFenroDor")
                {
                    // The backstage logo is only returned when the label set in Ribbon_Load equals
                    // this string. Otherwise the branch falls through to the final return null and
                    // the backstage entry has no image.
                    if (SeldaTra.Helper.mstrOfficeVersion == "Office 2010")
                        return MilaLio.Properties.Resources.logo;
                }
                else if (control.Id == "btnOpenDraft")
                {
                    return MilaLio.Properties.Resources.Drafts16;
                }
                else if (control.Id == "ddSaveSetting")
                {
                    return MilaLio.Properties.Resources.save_mode;
                }
                else if (control.Id == "grpShare")
                {
                    return MilaLio.Properties.Resources.share1;
                }
                else if (control.Id == "btnShare")
                {
                    // The coloured share icon requires online mode, an available network, a
                    // current document that came from the server, a non-empty site list and edit
                    // rights on the document. Failing any of these, including missing edit rights,
                    // gives share1_off. A null OfficeApplication wrapper makes the CurrentDocument
                    // access throw, and the catch returns null.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                        {
                            return MilaLio.Properties.Resources.share1;
                        }
                        else
                        {
                            return MilaLio.Properties.Resources.share1_off;
                        }
                    }
                    else
                    {
                        return MilaLio.Properties.Resources.share1_off;
                    }
                }
                else if (control.Id == "btnDocumentInfo")
                {
                    return MilaLio.Properties.Resources.document_info;
                }
                else if (control.Id == "btnDocumentDetails")
                {
                    return MilaLio.Properties.Resources.go_to_details_page;
                }
                else if (control.Id == "btnDocumentLink")
                {
                    return MilaLio.Properties.Resources.copy_document_link;
                }

                else if (control.Id == "grpCommunicate")
                {
                    return MilaLio.Properties.Resources.comment;
                }

                else if (control.Id == "btnComment")
                {
                    return MilaLio.Properties.Resources.comment;
                }

                else if (control.Id == "btnGroupChat")
                {
                    return MilaLio.Properties.Resources.group_chat;
                }

                else if (control.Id == "btnShowFenroDor")
                {
                    return MilaLio.Properties.Resources.logo;
                }

                else if (control.Id == "grpUpdates")
                {
                    return MilaLio.Properties.Resources.update;
                }

                else if (control.Id == "glrDocumentLocked" || control.Id == "btnLockDocument" || control.Id == "btnLockDocumentByOther")
                {
                    // Same five-part test as btnShare. All three lock controls share one image
                    // pair, so a document locked by another user still shows the coloured lock as
                    // long as this user has edit rights.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                        {
                            return MilaLio.Properties.Resources._lock;
                        }
                        else
                        {
                            return MilaLio.Properties.Resources.lock_off;
                        }
                    }
                    else
                    {
                        return MilaLio.Properties.Resources.lock_off;
                    }
                }

                else if (control.Id == "btnUpdateDocument")
                {
                    return MilaLio.Properties.Resources.update;
                }

                else if (control.Id == "btnMergeChanges")
                {
                    return MilaLio.Properties.Resources.merge_my_changes;
                }

                else if (control.Id == "btnDiscardChanges")
                {
                    return MilaLio.Properties.Resources.discard_my_changes;
                }

                else if (control.Id == "glrCollaborators")
                {
                    return MilaLio.Properties.Resources.Active_collaborators;
                }

                else if (control.Id == "btnSaveAsDraft")
                {
                    return MilaLio.Properties.Resources.save_asa;
                }

                else if (control.Id == "grpDocument")
                {
                    return MilaLio.Properties.Resources.document;
                }

                else if (control.Id == "grpCollaborate")
                {
                    return MilaLio.Properties.Resources.collaborate;
                }

                else if (control.Id == "grpOthers")
                {
                    return MilaLio.Properties.Resources.others;
                }
                else if (control.Id == "btnSaveLocal")
                {
                    return MilaLio.Properties.Resources.save_local1;
                }
                else if (control.Id == "btnSaveandPublish")
                {
                    return MilaLio.Properties.Resources.save_online1;
                }
                else if (control.Id == "btnSaveandPublish1")
                {
                    return MilaLio.Properties.Resources.save_online1;
                }
                else if (control.Id == "btnSaveAs")
                {
                    return MilaLio.Properties.Resources.save_asa;
                }
                else if (control.Id == "btnOpen")
                {
                    return MilaLio.Properties.Resources.open1;
                }

                else if (control.Id == "menuShare")
                {
                    return MilaLio.Properties.Resources.share;
                }
                else if (control.Id == "menuDashboard")
                {
                    return MilaLio.Properties.Resources.co_author1;
                }
                else if (control.Id == "menuUpdate")
                {
                    return MilaLio.Properties.Resources.update1;
                }

                else if (control.Id == "btnDocumentInformation")
                {
                    return MilaLio.Properties.Resources.document_info;
                }

                else if (control.Id == "btnCoAuthors")
                {
                    return MilaLio.Properties.Resources.co_authors;
                }
                else if (control.Id == "btnRelatedFiles")
                {
                    return MilaLio.Properties.Resources.related_files;
                }
                else if (control.Id == "btnComments")
                {
                    return MilaLio.Properties.Resources.comments;
                }

                else if (control.Id == "btnSettings")
                {
                    return MilaLio.Properties.Resources.settings1;
                }

                else if (control.Id == "btnHelp")
                {
                    return MilaLio.Properties.Resources.help1;
                }

                else if (control.Id == "btnFileUpdates")
                {
                    return MilaLio.Properties.Resources.check_updates;
                }

                else if (control.Id == "btnMerge")
                {
                    return MilaLio.Properties.Resources.merge;
                }

                else if (control.Id == "btnOverwrite")
                {
                    return MilaLio.Properties.Resources.overwrite;
                }

                else if (control.Id == "btnSaveToFenroDor")
                {
                    return MilaLio.Properties.Resources._16_logo;
                }

                else if (control.Id == "btnSaveToWindowsFileServer")
                {
                    return MilaLio.Properties.Resources.windows;
                }

                else if (control.Id == "menuOnLineOffLine")
                {
                    // Without network the menu always shows the offline image, whatever the mode
                    // flag says. With network it follows mblnIsOnlineMode.
                    if (OfficeApplication.mblnIsNetworkAvailable)
                    {
                        if (OfficeApplication.mblnIsOnlineMode)
                        {
                            return MilaLio.Properties.Resources.online1;
                        }
                        else
                        {
                            return MilaLio.Properties.Resources.offline1;
                        }
                    }
                    else
                        return MilaLio.Properties.Resources.offline1;
                }

                else if (control.Id == "btnOnLineOffLine")
                {
                    // Shows the action the button will perform, not the current state: online mode
                    // shows the go-offline image. Unlike menuOnLineOffLine, it ignores network
                    // availability.
                    if (OfficeApplication.mblnIsOnlineMode)
                    {
                        return MilaLio.Properties.Resources.go_offline;
                    }
                    else
                        return MilaLio.Properties.Resources.go_online;
                }
                else if (control.Id == "btnWeb")
                {
                    // Same availability test as the share button, but without the edit-right
                    // check, so read-only server documents still get the coloured web image.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return MilaLio.Properties.Resources.web;
                    }
                    else
                    {
                        return MilaLio.Properties.Resources.web_off;
                    }
                }
                else if (control.Id == "btnTakeatour")
                {
                    return MilaLio.Properties.Resources.tour;
                }

                else if (control.Id == "btnAbout")
                {
                    return MilaLio.Properties.Resources.about;
                }

                else
                    return null;

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// getVisible callback. It starts from hidden, so any ID not handled below, and any branch
        /// that throws, leaves the control hidden. Lock ownership is decided by comparing the
        /// site's ID string with the checked-out user's id converted to text.
        /// </summary>
        public bool GetVisible(Office.IRibbonControl control)
        {
            bool isVisible = false;
            try
            {
                if (control.Id == "btnLockDocumentByOther" || control.Id == "glrDocumentLocked")
                {
                    isVisible = false;
                    // The locked-by-other controls show only in online mode, and only when the
                    // document is checked out and the holder's id differs from the site ID. With
                    // site ID "17" and holder id 17 the user holds the lock, so they stay hidden.
                    if (thisAddIn.mobjOfficeApplication != null && OfficeApplication.mblnIsOnlineMode && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                        {
                            isVisible = true;
                        }
                    }
                }
                else if (control.Id == "btnLockDocument")
                {
                    // The own-lock toggle is visible by default and is hidden whenever another
                    // user holds the lock. Unlike the branch above, this does not depend on online
                    // mode, so offline a document locked by someone else hides all three lock
                    // controls.
                    isVisible = true;
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                        {
                            isVisible = false;
                        }
                    }
                }
                else if (control.Id == "btnSaveandPublish1")
                {
                    // btnSaveandPublish1 and btnSaveandPublish are complements. When the
                    // document's repositoryID is Repository the plain button shows and the "1"
                    // variant hides. In every other case, including no wrapper, no document or no
                    // properties, the "1" variant shows instead.
                    isVisible = true;
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == SeldaTra.RepositoryType.Repository)
                    {
                        isVisible = false;
                    }
                }
                else if (control.Id == "btnSaveandPublish")
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == SeldaTra.RepositoryType.Repository)
                    {
                        isVisible = true;
                    }
                }
                else if (control.Id == "btnSaveToFenroDor")
                {
                    isVisible = true;
                }
                else if (control.Id == "btnSaveToWindowsFileServer")
                {
                    // The file-server save button follows the same rule as btnSaveandPublish, so
                    // it only shows for documents whose repositoryID is Repository.
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID == SeldaTra.RepositoryType.Repository)
                    {
                        isVisible = true;
                    }
                }
                else if (control.Id == "grpCommunicate")
                {
                    isVisible = false;
                }
            }
            catch (Exception ex)
            {

            }
            return isVisible;
        }

        /// <summary>
        /// getEnabled callback. isEnabled is false when DisableRibbon finds no configured site.
        /// Each branch returns only when its condition holds, and every other path (an unknown ID,
        /// a failed condition or an exception) ends at return false. A control is therefore
        /// disabled unless some branch explicitly approves it.
        /// </summary>
        public bool GetEnabled(Office.IRibbonControl control)
        {
            bool isEnabled = !DisableRibbon();
            try
            {
                if (control.Id == "btnSaveAsDraft")
                {
                    // Save-as-draft needs a current server document. DisableRibbon can still veto
                    // it through isEnabled.
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        return isEnabled;
                    }
                }
                else if (control.Id == "btnSaveandPublish")
                {
                    // The cloud save buttons need online mode, an available network and at least
                    // one open Word document. A current document wrapper is not required, so a
                    // brand-new, never-uploaded document qualifies.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.Application.Documents.Count>0)
                    {
                        return isEnabled;                        
                    }
                }
                else if (control.Id == "btnSaveandPublish1")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.Application.Documents.Count > 0)
                    {
                        return isEnabled;
                    }
                }
                else if (control.Id == "btnSaveAs")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.Application.Documents.Count > 0)
                    {
                        return isEnabled;
                    }
                }
                else if (control.Id == "btnOpen")
                {
                    // Opening needs only an available network, not online mode, so the open button
                    // works while the add-in is offline as long as the network is up.
                    if (OfficeApplication.mblnIsNetworkAvailable)
                    {
                        return isEnabled;
                    }
                }
                else if (control.Id == "menuShare")
                {
                    // The share menu depends only on the site list.
                    return isEnabled;

                }
                else if (control.Id == "menuDashboard")
                {
                    // The dashboard, update menu and social toggle use the standard test: online
                    // mode, an available network, a current server document and a configured site.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }
                }
                else if (control.Id == "menuUpdate")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }
                }
                else if (control.Id == "tglbtnSocial")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }
                }
                else if (control.Id == "btnFileUpdates")
                {
                    // These controls are gated only by the site list, so they stay enabled offline
                    // and without a server document: btnFileUpdates, btnMerge, btnOverwrite, the
                    // online/offline pair and btnOpenDraft.
                    return isEnabled;
                }
                else if (control.Id == "btnMerge")
                {
                    return isEnabled;
                }
                else if (control.Id == "btnOverwrite")
                {
                    return isEnabled;
                }
                else if (control.Id == "menuOnLineOffLine")
                {
                    return isEnabled;
                }
                else if (control.Id == "btnOnLineOffLine")
                {
                    return isEnabled;
                }
                else if (control.Id == "btnOpenDraft")
                {
                    return isEnabled;
                }
                else if (control.Id == "btnDocumentInfo" || control.Id == "btnDocumentDetails" || control.Id == "btnDocumentLink" || control.Id == "btnGroupChat" || control.Id == "btnUpdateDocument" || control.Id == "btnMergeChanges" || control.Id == "btnDiscardChanges")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }

                }
                else if (control.Id == "btnComment")
                {
                    // Comments also need the document's FeedMLink. A null or empty link disables
                    // the button even when every other condition passes.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        {
                            if (!string.IsNullOrEmpty(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.FeedMLink))
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (control.Id == "btnLockDocumentByOther" || control.Id == "glrDocumentLocked" || control.Id == "btnLockDocument" || control.Id == "btnShare" || control.Id == "glrCollaborators")
                {
                    // The lock, share and collaborator controls add the edit right to the standard
                    // test, so a read-only server document disables all of them.
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                        {
                            return true;
                        }
                    }

                }
                else if (control.Id == "btnSaveLocal")
                {
                    // Saving locally needs an available network and a server document, but not
                    // online mode.
                    if (OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }
                }
                else if (control.Id == "mnuGetPulicLink")
                {
                    // The public link menu also checks the wrapper for null and compares
                    // PublicLink with string.Empty. A null PublicLink is not equal to
                    // string.Empty, so it passes this test.
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.PublicLink != string.Empty)
                    {
                        return true;
                    }
                }

                else if (control.Id == "btnWeb")
                {
                    if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && isEnabled)
                    {
                        return true;
                    }
                }





            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Reports true when no site is known. The first call builds the site list through
        /// FillSiteCombo and caches it, and later calls reuse that list for the life of this ribbon
        /// object, so sites added afterwards are not seen here.
        /// </summary>
        public bool DisableRibbon()
        {

            if (lobjSite == null)
            {
                lobjSite = new SeldaTra.SiteOffice();
                lobjFenroDorSites = new SeldaTra.FenroDorSites();

                mstrSites = new List<SeldaTra.SiteOffice>();
                // This runs before the try. If FillSiteCombo throws, the exception leaves
                // DisableRibbon, but lobjSite is already set and mstrSites still holds the empty
                // list created just above, so every later call returns true. A null result makes
                // Count throw inside the try, which also returns true.
                mstrSites = lobjFenroDorSites.FillSiteCombo();
            }
            try
            {
                if (mstrSites.Count == 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return true;
            }
        }

        /// <summary>
        /// getPressed callback for toggle buttons. Unhandled IDs and exceptions return false.
        /// </summary>
        public bool GetPressed(Office.IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    case "btnCoAuther":
                        // The co-author toggle mirrors the document's mblnIsCoAuthorRibbonActive
                        // flag. With no current document it shows as not pressed.
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    case "tglbtnSocial":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive)
                        {
                            return true;
                        }
                        else

                        {
                            return false;
                        }
                        break;
                    case "btnLockDocument":
                        bool chk = false;
                        // Pressed when the document is checked out and the site's UserID string
                        // equals the holder's email. This differs from GetVisible and
                        // GetLockDocumentLabel, which compare the site ID with the holder's id.
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.UserID == thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.email.ToString())
                            {
                                chk = true;
                            }
                        }
                        return chk;
                }

                return false;
            }
            catch (Exception ex)
            {

            }

            return false;
        }

        public void GetNewCookies()
        {
        }

        #endregion

        #region OnClick Events

        public void btnCoAuther_Click(Office.IRibbonControl control, bool pressed)
        {
        }

        

        /// <summary>
        /// Toggles online mode, mirrors the new value into SoldaFenWrapper and the persisted Word
        /// settings, saves the settings file, and then notifies the OfficeApplication wrapper of
        /// the current network state. Without a network it forces offline mode instead of toggling
        /// and shows a network error.
        /// </summary>
        public void btnOnLineOffLine_Click(Office.IRibbonControl control)
        {
            try
            {
                lobjSerializer = new SeldaTra.Serializer();
                // The settings are read fresh from disk on every click, so the save below writes
                // every other setting back unchanged.
                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(SeldaTra.Helper.GetSettingsConfigFile());
                if (!OfficeApplication.mblnIsNetworkAvailable)
                {
                    // Without a network both static mode flags are forced to false. The saved
                    // settings record Word as offline and set WordNoNetWorkState to "OnLine"
                    // before the error message is shown.
                    OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode = false;
                    OfficeConnectUI.SoldaFenWrapper.mblnIsOnlineMode = false;
                    lobjSettingsConfig.MOCSettings.WordOnlineOffLine = false;
                    lobjSettingsConfig.MOCSettings.WordNoNetWorkState = "OnLine";
                    SeldaTra.ConnectorHelper.ShowMessage("Please check network connection.", "Network Error", "OK", "Error", null, "", false, false);
                }
                else 
                {
                    // With a network the click flips the mode, for example from online to offline.
                    // Both static copies and the saved setting take the new value, which keeps all
                    // three in step.
                    OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode = !OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode;
                    OfficeConnectUI.SoldaFenWrapper.mblnIsOnlineMode = OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode;
                    lobjSettingsConfig.MOCSettings.WordOnlineOffLine = OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode; 
                }
                
                lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, SeldaTra.Helper.GetSettingsConfigFile());

                // Runs after the settings are saved, so the wrapper is notified only once the
                // static flags already hold their new value.
                UpdateNetworkStatus();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnOnLineOffLine_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Forwards the current network flag to the wrapper. The flag itself is not changed here.
        /// </summary>
        private void UpdateNetworkStatus()
        {
            thisAddIn.mobjOfficeApplication.UpdateOnNetworkAvailability(OfficeApplication.mblnIsNetworkAvailable);
        }

        /// <summary>
        /// getItemImage callback for the collaborator and lock galleries. It loads a per-user PNG
        /// from the helper's temp folder, named after the user's id (user_id 42 gives
        /// &lt;temp&gt;\42.png), and converts it to a GDI+ Bitmap. The default user image is
        /// returned when the file is missing, the conversion gives null, the ID is unhandled or
        /// anything throws; a thrown exception is also logged.
        /// </summary>
        public Bitmap GetItemImage(Office.IRibbonControl control, int itemIndex)
        {
            string userid;
            string userimg;
            System.Windows.Media.Imaging.BitmapImage image;
            Bitmap bitmapImage;
            string lintLockedByUserID;
            string lstrFilePath;
            System.Windows.Media.Imaging.BitmapImage lobjUserImage;
            Bitmap lblnIs;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":

                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            if (itemIndex <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count)
                            {
                                // The user id is read from the user_id column of the row at the
                                // gallery index.
                                userid = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[itemIndex]["user_id"].ToString();
                                userimg = SeldaTra.Helper.GetTempPath() + "\\" + userid + ".png";
                                if (File.Exists(userimg))
                                {
                                    image = SeldaTra.Helper.GetBitmapImage(userimg, UriKind.Absolute);
                                    bitmapImage = BitmapImage2Bitmap(image);
                                    if (bitmapImage != null)
                                    {
                                        return bitmapImage;
                                    }                                                    
                                }
                            }                                                               
                        }
                        break;
                    case "glrDocumentLocked":
                    case "btnLockDocumentByOther":
                        // The lock branches assume a current document with properties and a
                        // checked-out user. A null anywhere along that chain throws, the exception
                        // is logged, and the default image is returned.
                        lintLockedByUserID = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                        lstrFilePath = SeldaTra.Helper.GetTempPath() + "\\" + lintLockedByUserID + ".png";
                        if (File.Exists(lstrFilePath))
                        {
                             lobjUserImage = SeldaTra.Helper.GetBitmapImage(lstrFilePath, UriKind.Absolute);
                             lblnIs = BitmapImage2Bitmap(lobjUserImage);
                             if (lblnIs != null)
                             {
                                return lblnIs;
                             }
                        }
                    break;
                }
                
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetItemImage " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
            return MilaLio.Properties.Resources.chat_defaultuser;
        }

        /// <summary>
        /// Bridges WPF and GDI+ images. The WPF bitmap is encoded as BMP into a memory stream and
        /// decoded by GDI+. GDI+ keeps reading from the stream a Bitmap was built on, so the copy
        /// made by new Bitmap(bitmap) is what allows the stream to be disposed when the using block
        /// ends.
        /// </summary>
        private Bitmap BitmapImage2Bitmap(System.Windows.Media.Imaging.BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                Bitmap bitmap = new Bitmap(outStream);

                return new Bitmap(bitmap);
            }
        }

       

        /// <summary>
        /// getItemLabel callback. Collaborator items show the coauthor_name column of the indexed
        /// row, and the lock gallery shows the holder's full name. Unhandled IDs and failures give
        /// an empty label, and failures are logged.
        /// </summary>
        public string getItemLabel(Office.IRibbonControl control, int index)
        {

            string item = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":
                        
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            if (index <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count)
                            {
                                item = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[index]["coauthor_name"].ToString();
                            }

                        }

                        break;
                    case "glrDocumentLocked":

                        // Unlike GetItemCount, this does not check isChecked, so it reads
                        // CheckedOutUser whenever properties exist. A null holder throws, is
                        // logged, and gives an empty label.
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        {
                            item = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  getItemLabel " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
            return item;
        }

        /// <summary>
        /// getItemCount callback. The collaborator gallery has one item per row of ldtCoAuthor, the
        /// lock gallery has exactly one item when the document is checked out, and every other
        /// control has zero. Office then asks getItemLabel and getItemImage for the indexes below
        /// this count.
        /// </summary>
        public int GetItemCount(Office.IRibbonControl control)
        {
            int count = 0;
            try
            {

                switch (control.Id)
                {
                    case "glrCollaborators":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            count = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count;
                        }
                        break;
                    case "glrDocumentLocked":
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            count = 1;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetItemCount " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }

            return count;
        }

        /// <summary>
        /// onAction for both galleries. It turns the clicked item into a user id and name and opens
        /// a chat with that user through ShowChatScreen. The ldtCoAuthor null check and the index
        /// check guard both galleries, so the lock gallery does nothing when the collaborator table
        /// is null.
        /// </summary>
        public void galleryOnAction(Office.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                    {
                        if (selectedIndex <= thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count)
                        {
                            string lstrCoAuthorId = string.Empty;
                            string lstrCoAuthorName = string.Empty;
                            string lstrItemType = "chat";
                            string lstrParentItemID = string.Empty;

                            if (control.Id == "glrCollaborators")
                            {
                                lstrCoAuthorId = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[selectedIndex]["user_id"].ToString();
                                lstrCoAuthorName = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows[selectedIndex]["coauthor_name"].ToString();
                            }
                            // The lock gallery ignores the selected index and always chats with
                            // the current lock holder.
                            if (control.Id == "glrDocumentLocked")
                            {
                                lstrCoAuthorId = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                                lstrCoAuthorName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                            }
                            // An empty id, for example from an unrecognised gallery ID, opens
                            // nothing.
                            if (lstrCoAuthorId != string.Empty)
                            {
                                thisAddIn.mobjOfficeApplication.CurrentDocument.ShowChatScreen(lstrCoAuthorId, lstrCoAuthorName, lstrItemType, lstrParentItemID);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  galleryOnAction " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Builds the drafts button label from a freshly created DraftsList on each call: 3 drafts
        /// give "Drafts (3)" and none gives "Drafts". Invalidating the ribbon after drafts change
        /// is what makes Office ask for the label again.
        /// </summary>
        public string getOpenDraftLabel(Office.IRibbonControl control)
        {
            string strXML = string.Empty;
            SeldaTra.DraftsList _objDrafts = new SeldaTra.DraftsList();
            if (_objDrafts.DraftsFiles.Count > 0)
            {
                strXML = "Drafts (" + _objDrafts.DraftsFiles.Count.ToString()+")";
            }
            else
            {
                strXML = "Drafts";
            }
            return strXML;
        }



        /// <summary>
        /// Label for the lock toggle: "Lock" when the document is not checked out, and "Locked by
        /// me. Unlock" when the holder's id matches the site ID. Otherwise it names the holder by
        /// first word, so a holder named "First Last" gives "Locked by First. Send IM". A failure
        /// leaves "Lock" and is logged.
        /// </summary>
        public string GetLockDocumentLabel(Office.IRibbonControl control)
        {
            string label = "Lock";
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString())
                    {
                        string user = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                        int leftTerm = 0;
                        if (user.Contains(" "))
                        {
                            leftTerm = user.IndexOf(" ");
                        }
                        else
                        {
                            leftTerm = user.Length;
                        }
                        // leftTerm is either the index of the first space or the whole length, so
                        // Substring never reads past the end. A name without spaces is used whole,
                        // and an empty name gives "Locked by . Send IM".
                        string lockeduser = user.Substring(0, leftTerm);
                        label = "Locked by " + lockeduser + ". Send IM";
                    }
                    else
                    {
                        label = "Locked by me. Unlock";
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetCollaborationLabel " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }

            return label;
        }

        /// <summary>
        /// This and the following label and supertip callbacks return fixed text with the product
        /// name inserted through string.Format. None of them reads document state, so invalidating
        /// them changes nothing.
        /// </summary>
        public string GetShowSideBarLabel(Office.IRibbonControl control)
        {
            return string.Format("Show {0}", "FenroDor");
        }

        public string GetFenroDorHeaderLabel(Office.IRibbonControl control)
        {
            return "FenroDor";
        }

        

        public string getOpenTogglebuttonSuperTip(Office.IRibbonControl control)
        {
            return string.Format("Open a {0} document or other documents from the cloud.", "FenroDor");

        }

        public string getOpenButtonSuperTip(Office.IRibbonControl control)
        {
            return string.Format("Access locally saved {0} document drafts. Once a draft is saved online, it is automatically removed from 'Drafts'.", "FenroDor");
        }

        public string getSaveTogglebuttonSuperTip(Office.IRibbonControl control)
        {
            return string.Format("Save and upload the document to {0}.","FenroDor");
        }

        public string getSaveToFenroDorLabel(Office.IRibbonControl control)
        {
            return string.Format("To {0}", "FenroDor");
        }

        public string getSuperTipbtnSaveAs(Office.IRibbonControl control)
        {
            return string.Format("Save to {0} as a new document", "FenroDor");
        }

        public string getSuperTipForbtnUpdateDocument(Office.IRibbonControl control)
        {
            return string.Format("Check if there are changes/updates available to this document on {0}.", "FenroDor");
        }

        /// <summary>
        /// Gallery label: "1 Active Collaborator" for one row and "N Active Collaborators" for
        /// more. Zero rows, a missing table, any other control ID or an exception all give an empty
        /// string.
        /// </summary>
        public string GetCollaborationLabel(Office.IRibbonControl control)
        {
            string lstrActiveCollab = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "glrCollaborators":

                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor != null)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count == 1)
                            {
                                lstrActiveCollab = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count.ToString() + " Active Collaborator";
                            }
                            else if (thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count > 1)
                            {
                                lstrActiveCollab = thisAddIn.mobjOfficeApplication.CurrentDocument.ldtCoAuthor.Rows.Count.ToString() + " Active Collaborators";
                            }
                        }

                        return lstrActiveCollab;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetCollaborationLabel " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
                return string.Empty;
            }

        }

        /// <summary>
        /// Both controls report online only when the mode flag and the network flag are both true.
        /// The button names the opposite action ("Go Offline" while online), while the menu names
        /// the current state ("Online"). Other IDs get an empty string.
        /// </summary>
        public string GetBtnOnlineLabel(Office.IRibbonControl control)
        {

            string lstrLabel = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "btnOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable)
                        {
                            lstrLabel = "Go Offline";
                        }

                        else
                            lstrLabel = "Go Online";
                        return lstrLabel;
                        break;
                    case "menuOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable)
                        {
                            lstrLabel = "Online";
                        }

                        else
                            lstrLabel = "Offline";
                        return lstrLabel;
                        
                        break;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetBtnOnlineLabel " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts the asynchronous update check in its plain form, with fromSaveButtonFlow false,
        /// so the result goes only to the document's DocumentUpdates and nothing is uploaded.
        /// </summary>
        public void btnFileUpdates_Click(Office.IRibbonControl control)
        {
            try
            {
                FileUpdates();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs- btnFileUpdates_Click " + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        public void btnDocumentInformation_Click(Office.IRibbonControl control)
        {

        }

        /// <summary>
        /// The save-to-cloud entry shares the complete save-and-publish path, including its login,
        /// co-authoring and lock checks.
        /// </summary>
        public void btnSaveToFenroDor_Click(Office.IRibbonControl control)
        {
            btnSaveandPublish_Click(control);
        }

        /// <summary>
        /// Uses the same progress-window upload as a cloud save, with an empty folder id, the
        /// current document name and the site from the document's properties. isSaveToFenroDor is
        /// false, so mblnIsSaveingDocument stays false and CloseProgressbar skips the
        /// server-document conversion. Null properties throw, and the exception is logged.
        /// </summary>
        public void btnSaveToWindowsFileServer_Click(Office.IRibbonControl control)
        {
            try
            {
                SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, string.Empty, thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite, null, false);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveToWindowsFileServer_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        public void btnCoAuthors_Click(Office.IRibbonControl control)
        {

        }

        public void btnRelatedFiles_Click(Office.IRibbonControl control)
        {

        }

        public void btnComments_Click(Office.IRibbonControl control)
        {

        }

        /// <summary>
        /// Delegates for the asynchronous update check. Calling BeginInvoke on TwoArgumentDelegate
        /// queues UpdatesAvailable on the thread pool, a feature of .NET Framework delegates.
        /// DocumentUpdatesDelegate carries the result back to the dispatcher.
        /// </summary>
        private delegate void DocumentUpdatesDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse,bool fromSaveButtonFlow);
        private delegate void CloseProgressbarWindowDelegate();
        private delegate void TwoArgumentDelegate(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher,bool fromSaveButtonFlow);
        private delegate void TwoArgumentDownLoadAndMergeDelegate(OfficeDocument pobjOfficeDocument);

        //If user clicks FileUpgrade button, this method will be called
        private void FileUpdates(bool fromSaveButtonFlow=false)
        {
            // Dispatcher.CurrentDispatcher is read here on the clicking thread, so the result is
            // posted back to that thread. The current document is captured at this moment, and the
            // check applies to that document even if another becomes active meanwhile. EndInvoke
            // is never called, so an exception raised on the pool thread does not reach this click
            // handler.
            TwoArgumentDelegate d = new TwoArgumentDelegate(UpdatesAvailable);
            d.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, fromSaveButtonFlow,null, null);
        }

        //This runs on a thread pool to check if any updates are available
        //Once the check has been performed it runs the UI updates event on main UI thread
        private void UpdatesAvailable(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher, bool fromSaveButtonFlow)
        {
            bool lblnIsUpdated;
            string lstrErrorResponse = string.Empty;
            // Runs on the thread pool. The check fills lstrErrorResponse by ref, and
            // DocumentUpdates reads that text as "message‡title". The result is queued to the
            // captured dispatcher at Normal priority rather than touching the ribbon or any window
            // from this thread.
            lblnIsUpdated = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new DocumentUpdatesDelegate(DocumentUpdates),
                pobjOfficeDocument, lblnIsUpdated, lstrErrorResponse,fromSaveButtonFlow);
        }

        /// <summary>
        /// Runs on the dispatcher thread. An error response shows an error box and stops. Otherwise
        /// the plain flow hands the result to the document. In the save-button flow, available
        /// updates also go to the document, while no updates leads to an upload unless another user
        /// holds the lock, in which case the user is offered a local draft save.
        /// </summary>
        private void DocumentUpdates(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse,bool fromSaveButtonFlow)
        {
            string lstrErrorMsg = string.Empty;
            string lstrErrorTitle = string.Empty;
            // The response is split on '‡': "Cannot reach server‡Network" gives message "Cannot
            // reach server" and title "Network". Without the separator both stay empty, so any
            // other text counts as no error. A response starting with '‡' gives an empty message
            // and is also treated as no error.
            if (pstrErrorResponse.Contains("‡"))
            {
                lstrErrorMsg = pstrErrorResponse.Split('‡')[0];
                lstrErrorTitle = pstrErrorResponse.Split('‡')[1];
            }

            if (lstrErrorMsg == string.Empty)
            {
                if (fromSaveButtonFlow)
                {
                    if(!pblnUpdatesAvailable)
                    {
                        // Lock check for the save flow. When the document is checked out but the
                        // holder record is missing or has id 0, neither branch below runs and
                        // nothing is uploaded.
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                {
                                    string lstrMessage = string.Format("This file is currently locked by {0}. You will not be able to save it now.\n\nWe recommend you to Save it as Draft and Merge your changes later.", thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name);
                                    // The "DraftCancel" dialog reports the choice through the
                                    // static mstrResult. "YES", in any case, saves a local draft;
                                    // any other answer does nothing.
                                    SeldaTra.ConnectorHelper.ShowMessage(lstrMessage, "Unable to Save", "DraftCancel", "Question", null, "", false, false);
                                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                                    {
                                        WordApplication lobjWordApplication = thisAddIn.mobjOfficeApplication as WordApplication;
                                        if (lobjWordApplication != null)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click start", SeldaTra.LoggingLevel.Medium, null, false);
                                            // This block repeats the steps of btnSaveLocal_Click,
                                            // using WordApplicationObject instead of
                                            // thisAddIn.Application, so a change to the local-save
                                            // behaviour has to be made in both places.
                                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                            Microsoft.Office.Interop.Word.Dialog SaveAsFileDialog = null;
                                            try
                                            {
                                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                                                {
                                                    // The two click flags are raised only for the
                                                    // duration of Word's Save. An exception from Save
                                                    // skips the resets, and the catch below only logs
                                                    // it.
                                                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                                                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                                                    lobjWordApplication.WordApplicationObject.ActiveDocument.Save();
                                                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                                                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;
                                                    OfficeDocument pobjOfficeDocument1 = thisAddIn.mobjOfficeApplication.CurrentDocument;
                                                    // IsSaveToDrafts is set before both lists are
                                                    // written, so the recent entry and the drafts entry
                                                    // both record the document as a draft.
                                                    pobjOfficeDocument1.mobjProperties.IsSaveToDrafts = true;
                                                    SeldaTra.RecentFileList objRecentFiles = new SeldaTra.RecentFileList(pobjOfficeDocument1.GetDocumentType());
                                                    objRecentFiles.AddRecentFiles(pobjOfficeDocument1.mobjProperties.ID, pobjOfficeDocument1.mobjProperties.FileName, pobjOfficeDocument1.mobjProperties.LocalFileURL, pobjOfficeDocument1.mobjProperties.ShortURL, pobjOfficeDocument1.mobjProperties.MLink, pobjOfficeDocument1.mobjProperties.FeedMLink, pobjOfficeDocument1.mobjProperties.VersionNo, pobjOfficeDocument1.mobjProperties.LastFolderID, pobjOfficeDocument1.mobjProperties.objSite.Name, pobjOfficeDocument1.mobjProperties.LastFolderPath, pobjOfficeDocument1.mobjProperties.LastModifiedBy, pobjOfficeDocument1.mobjProperties.LastModifiedOn, pobjOfficeDocument1.mobjProperties.Description, pobjOfficeDocument1.mobjProperties.FileName, pobjOfficeDocument1.mobjProperties.UpdatedAt, pobjOfficeDocument1.mobjProperties.objSite.URL, pobjOfficeDocument1.mobjProperties.Isonline, pobjOfficeDocument1.mobjProperties.FileDestiPath, pobjOfficeDocument1.mobjProperties.IsNewVersionAvailable, pobjOfficeDocument1.mobjProperties.IsSaveToDrafts);
                                                    SeldaTra.DraftsList objDrafts = new SeldaTra.DraftsList();

                                                    bool blnIsAdded = objDrafts.AddDraftsFile(pobjOfficeDocument1.mobjProperties.ID, pobjOfficeDocument1.mobjProperties.FileName, pobjOfficeDocument1.mobjProperties.LocalFileURL, pobjOfficeDocument1.mobjProperties.ShortURL, pobjOfficeDocument1.mobjProperties.MLink, pobjOfficeDocument1.mobjProperties.FeedMLink, pobjOfficeDocument1.mobjProperties.VersionNo, pobjOfficeDocument1.mobjProperties.LastFolderID, pobjOfficeDocument1.mobjProperties.objSite.Name, pobjOfficeDocument1.mobjProperties.LastFolderPath, pobjOfficeDocument1.mobjProperties.LastModifiedBy, pobjOfficeDocument1.mobjProperties.LastModifiedOn, pobjOfficeDocument1.mobjProperties.Description, pobjOfficeDocument1.mobjProperties.FileName, pobjOfficeDocument1.mobjProperties.UpdatedAt, pobjOfficeDocument1.mobjProperties.objSite.URL, pobjOfficeDocument1.mobjProperties.Isonline, pobjOfficeDocument1.mobjProperties.FileDestiPath, pobjOfficeDocument1.mobjProperties.IsNewVersionAvailable, pobjOfficeDocument1.mobjProperties.IsSaveToDrafts);
                                                    // The "Draft saved" popup appears only when
                                                    // AddDraftsFile returns true.
                                                    if (blnIsAdded)
                                                    {
                                                        thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Draft saved", "", false, false);
                                                    }

                                                    ((Office.IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).Invalidate();
                                                }
                                                else if (lobjWordApplication.WordApplicationObject.ActiveDocument.Path == string.Empty)
                                                {
                                                    // A document without a path has never been saved to
                                                    // disk, so Word's own Save As dialog is shown
                                                    // instead of saving.
                                                    SaveAsFileDialog = lobjWordApplication.WordApplicationObject.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogFileSaveAs];
                                                    SaveAsFileDialog.Show(Missing.Value);
                                                }
                                                else
                                                {
                                                    // A document that was already saved locally is saved
                                                    // in place, and a message window shows its full
                                                    // path.
                                                    lobjWordApplication.WordApplicationObject.ActiveDocument.Save();
                                                    SaveLocalMessageScreen lobjMessageWindow = new SaveLocalMessageScreen(lobjWordApplication.WordApplicationObject.ActiveDocument.FullName);
                                                    lobjMessageWindow.ShowDialog();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
                                            }
                                            finally
                                            {
                                                ((Office.IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).InvalidateControl("btnSaveLocal");
                                                ((Office.IRibbonUI)thisAddIn.mobjOfficeApplication.CurrentRibbon).Invalidate();
                                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                                                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click end", SeldaTra.LoggingLevel.Medium, null, false);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The current user holds the lock, so the upload goes ahead.
                                    // isOpenAfterMerge is then cleared on the document captured
                                    // when the check started.
                                    sendUploadFileRequest();
                                    pobjOfficeDocument.mobjProperties.isOpenAfterMerge = false;
                                }
                            }
                        }
                        else
                        {
                            // The document is not checked out at all, so the upload proceeds
                            // directly.
                            sendUploadFileRequest();
                            pobjOfficeDocument.mobjProperties.isOpenAfterMerge = false;
                        }
                    }
                    else
                    {
                        //It has new updates
                        pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable, lstrErrorTitle);
                    }

                    // Refreshes every control once the save-flow decision has been made. The plain
                    // flow below does not invalidate the ribbon here.
                    mobjCurrentRibbon.Invalidate();
                }
                else
                    pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable, lstrErrorTitle);
            }
            else
            {
                // The error box uses the split message and title, and the result is not passed to
                // the document.
                SeldaTra.ConnectorHelper.ShowMessage(lstrErrorMsg, lstrErrorTitle, "OK", "Error", null, "", false, false);
            }
        }

        /// <summary>
        /// Discarding local changes runs the same asynchronous overwrite path as the overwrite
        /// button.
        /// </summary>
        public void btnDiscardDocument_Click(Office.IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnDiscardDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// The flag is set before Merge so that the pool thread marks the document as a
        /// ribbon-initiated merge.
        /// </summary>
        public void btnMergeDocument_Click(Office.IRibbonControl control)
        {
            try
            {
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnMergeDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void btnUpdateDocument_Click(Office.IRibbonControl control)
        {
            try
            {
                FileUpdates();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnUpdateDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Toggles the lock. A document that is not checked out is locked, a document checked out
        /// by this user (holder id equals site ID) is unlocked, and a lock held by someone else is
        /// left alone. The pressed argument is ignored, and the ribbon is invalidated so
        /// GetPressed, GetVisible and GetLockDocumentLabel are asked again.
        /// </summary>
        public void btnLockDocument_Click(Office.IRibbonControl control, bool ispressed)
        {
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
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnLockDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }

        }

        /// <summary>
        /// Opens a chat with the lock holder. The id is a number converted to text, so it is never
        /// empty while a holder exists. A missing holder throws and is logged.
        /// </summary>
        public void btnLockDocumentByOther_Click(Office.IRibbonControl control, bool ispressed)
        {
            try
            {
                string lstrCoAuthorId = string.Empty;
                string lstrCoAuthorName = string.Empty;
                string lstrItemType = "chat";
                string lstrParentItemID = string.Empty;
                lstrCoAuthorId = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString();
                lstrCoAuthorName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                if (lstrCoAuthorId != string.Empty)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowChatScreen(lstrCoAuthorId, lstrCoAuthorName, lstrItemType, lstrParentItemID);
                }
                //update the ribbon to show the currect state and label for the toggle button
                mobjCurrentRibbon.Invalidate();

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnLockDocumentByOther_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }

        }

        /// <summary>
        /// Raises Connector.mblnIsOpenClicked and shows the OpenFile window modally with the
        /// wrapper and the current document. Once it closes, btnOpen is invalidated so its state is
        /// read again. The flag is not cleared here.
        /// </summary>
        public void btnOpenFenroDor_Click(Office.IRibbonControl control)
        {
            try
            {
                Connector.mblnIsOpenClicked = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                mobjOpenFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                SeldaTra.Helper.CreateModalDialog(mobjOpenFile);
                mobjOpenFile.ShowDialog();
                mobjCurrentRibbon.InvalidateControl("btnOpen");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnOpenFenroDor_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Starts the executable at Constants.STR_FENRODOR_APPLICATION_PATH through a Process with
        /// default start info. Nothing happens when that path is null or empty.
        /// </summary>
        public void btnShowFenroDor_Click(Office.IRibbonControl control)
        {
            try
            {
                if (SeldaTra.Constants.STR_FENRODOR_APPLICATION_PATH != null && SeldaTra.Constants.STR_FENRODOR_APPLICATION_PATH != string.Empty)
                {
                    Process process = new Process();
                    process.StartInfo = new ProcessStartInfo() { FileName = SeldaTra.Constants.STR_FENRODOR_APPLICATION_PATH };
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnShowFenroDor_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// This handler, like the share-public, public-link, share-permission, share-help and
        /// document-info handlers below, needs a current document with properties and then hands
        /// off to one of the document's screen methods. Without them the click does nothing.
        /// </summary>
        public void btnComment_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowCommentScreen();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnComment_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void btnGroupChat_Click(Office.IRibbonControl control)
        {

        }

        /// <summary>
        /// The share window is modal. btnShare is invalidated after it closes so that its enabled
        /// state and image are computed again. The pressed argument is ignored.
        /// </summary>
        public void btnShareDocument_Click(Office.IRibbonControl control, bool ispressed)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {

                    mobjShareDocWindow = new ShareDocumentWindow();
                    mobjShareDocWindow.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    mobjShareDocWindow.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    SeldaTra.Helper.CreateModalDialog(mobjShareDocWindow);
                    mobjShareDocWindow.ShowDialog();
                    mobjCurrentRibbon.InvalidateControl("btnShare");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnShareDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void btnShareDocumentAsPublic_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowShareScreen(true);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnShareDocumentAsPublic_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void GetDocumentPublic_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.GetDocumentPublicShareLink();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetDocumentPublic_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void CallSharePermission_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowSharePermissionScreen();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  CallSharePermission_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void GetShareHelp_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShareHelpClick();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  GetShareHelp_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        public void btnDocumentInfo_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowDocumentInfoScreen();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnDocumentInfo_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Opens MLink with the site's cookie string appended as a query, minus its first
        /// character: MLink "L" with Cookies "Xa=1" produces "L?a=1". An empty cookie string makes
        /// Substring throw, and the exception is logged.
        /// </summary>
        public void btnDocumentDetails_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink != string.Empty)
                    {
                        SeldaTra.Helper.StartProcess(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink + "?" + thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Substring(1, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Length - 1), string.Empty, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnDocumentDetails_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Puts ShortURL on the clipboard and shows a confirmation popup. Clipboard.SetText throws
        /// on a null or empty string, and the catch logs that case without showing the popup.
        /// </summary>
        public void btnCopyDocumentLink_Click(Office.IRibbonControl control)
        {
            SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnCopyDocumentLink_Click start ", SeldaTra.LoggingLevel.Medium, null, false);
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    System.Windows.Forms.Clipboard.SetText(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.ShortURL);
                    thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Link copied to clipboard", "", false, false);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnCopyDocumentLink_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Opens a fixed help address through Helper.StartProcess. A failure is only logged.
        /// </summary>
        public void btnHelp_Click(Office.IRibbonControl control)
        {
            try
            {
                SeldaTra.Helper.StartProcess("http://help.example/office-connect", string.Empty, false, false);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Same path as btnMergeDocument_Click: the flag is raised first, and then the merge runs
        /// asynchronously.
        /// </summary>
        public void btnMerge_Click(Office.IRibbonControl control)
        {
            try
            {
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs- btnMerge_Click " + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Dropdown selection for ddSaveSetting. "ddLocal" is returned only when properties exist
        /// and Isonline is false. No wrapper, no document or no properties all select "ddOnline".
        /// </summary>
        public string GetSelectedItemId(Office.IRibbonControl control)
        {
            if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline)
                {
                    return "ddOnline";
                }
                else if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && !(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline))
                {
                    return "ddLocal";
                }
            }
            return "ddOnline";
        }

        /// <summary>
        /// Stores the chosen save mode on the document properties. It then copies the mode to the
        /// matching recent-file entry (found by LocalFileURL) and to the drafts entry (found by
        /// ID), writing each list back to its config file, so the choice survives reopening from
        /// either list. Only ddSaveSetting is invalidated afterwards.
        /// </summary>
        public void ddOnaction(Office.IRibbonControl control, string selectedID, int selectedIndex)
        {
            try
            {
                if (selectedID == "ddOnline")
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline = true;
                }
                else
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline = false;
                }
                // Both the recent list and its config file are keyed by "Word" here, not by the
                // document's own type.
                SeldaTra.RecentFileList objRecentFiles = new SeldaTra.RecentFileList("Word");
                if (objRecentFiles != null)
                {
                    if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                    {
                        SeldaTra.RecentFile objfile = null;
                        objfile = objRecentFiles.GetRecentFile(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.LocalFileURL);
                        if (objfile != null)
                        {

                            objfile.Isonlinemode = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline;
                            SeldaTra.Serializer serializer = new SeldaTra.Serializer(); serializer.SaveRecentListConfig(objRecentFiles.mobjRecentListConfig, SeldaTra.Helper.GetRecentListConfigFile("Word"));
                        }
                    }
                    SeldaTra.DraftsList objDrafts = new SeldaTra.DraftsList();
                    if (objDrafts != null)
                    {
                        if (thisAddIn.mobjOfficeApplication != null && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                        {
                            int index = -1;
                            // IsIDExists reports the position through index. A value of -1 means
                            // the document is not in the drafts list, and nothing is saved.
                            objDrafts.IsIDExists(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.ID, ref index);
                            if (index > -1)
                            {
                                SeldaTra.RecentFile objfile = null;
                                objfile = objDrafts.DraftsFiles[index];
                                objfile.Isonlinemode = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.Isonline;
                                SeldaTra.Serializer serializer = new SeldaTra.Serializer(); serializer.SaveDraftsConfig(objDrafts.mobjDraftsConfig, SeldaTra.Helper.GetDraftsConfigFile());
                            }

                        }
                    }
                }
                thisAddIn.mobjCurrentRibbon.InvalidateControl("ddSaveSetting");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  ddOnaction " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Starts the document's merge timer before the pool work begins, then queues
        /// DownLoadAndMerge with the dispatcher of the clicking thread captured here.
        /// </summary>
        private void Merge()
        {
            DoWorkDelegate d = new DoWorkDelegate(DownLoadAndMerge);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            d.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        private void DownLoadAndMerge(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            // Runs on the thread pool. The update check result is stored as mblnIsMergeAvailable
            // and the ribbon-merge flag is raised before MergeLocalCopy is queued, so both are in
            // place by the time DownloadAndMerge runs on the dispatcher.
            pobjOfficeDocument.mblnIsMergeAvailable = pobjOfficeDocument.UpdatesAvailable(false);
            if (mblnIsMergeClick)
            {
                pobjOfficeDocument.mblnIsRibbonMergeClick = true;
                
            }
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new TwoArgumentDownLoadAndMergeDelegate(MergeLocalCopy), pobjOfficeDocument);
        }

        private void MergeLocalCopy(OfficeDocument pobjOfficeDocument)
        {
            // Runs on the dispatcher thread. The ribbon-merge flag is cleared once
            // DownloadAndMerge returns, so it is true only during that call.
            pobjOfficeDocument.DownloadAndMerge(false, false,null);
            pobjOfficeDocument.mblnIsRibbonMergeClick = false;
        }

        /// <summary>
        /// Requires a logged-in client. A LoggedInState of 0 shows a message, brings the client
        /// forward and returns. A null document configuration is not treated as logged out.
        /// Otherwise it behaves like btnOpenFenroDor_Click after bringing the client forward.
        /// btnOpenDraft_Click calls it with a null control, which it never reads.
        /// </summary>
        public void btnOpen_Click(Office.IRibbonControl control, bool pressed)
        {

            try
            {
                SeldaTra.DocumentConfiguration objDocumentDetails = new SeldaTra.DocumentConfiguration();
                SeldaTra.Document docDetails = objDocumentDetails.GetDocumentDetails();
                // The control is invalidated before the message appears, so the button's state is
                // read again even though the open is cancelled.
                if (docDetails != null && docDetails.LoggedInState == 0)
                {
                    mobjCurrentRibbon.InvalidateControl("btnOpen");
                    SeldaTra.ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation", null, "", false, false);
                    SeldaTra.Helper.ShowFenroDorfromOffice();
                    return;
                }
                SeldaTra.Helper.ShowFenroDorfromOffice();
                Connector.mblnIsOpenClicked = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                mobjOpenFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                SeldaTra.Helper.CreateModalDialog(mobjOpenFile);
                mobjOpenFile.ShowDialog();
                mobjCurrentRibbon.InvalidateControl("btnOpen");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnOpen_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }


        }

        public void btnOverwrite_Click(Office.IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs- btnOverwrite_Click " + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        private void Overwrite()
        {
            try
            {
                // Queues OverwriteLocal on the thread pool with the dispatcher of the clicking
                // thread. The try only covers starting the call, not the work itself.
                DoWorkDelegate d = new DoWorkDelegate(OverwriteLocal);
                d.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs- Overwrite " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        //This is for overwriting local file to become online file
        private void OverwriteLocal(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            string mstrErrorResponse = string.Empty;
            bool lblnIsUpdateAvailable;
            try
            {
                    // Runs on the thread pool. The update check fills the error response, and
                    // every step that touches the UI is queued back to the dispatcher.
                    lblnIsUpdateAvailable = pobjOfficeDocument.UpdatesAvailable(ref mstrErrorResponse);
                pobjDispatcher.BeginInvoke((UpdaterDelegate)delegate
                {
                    // When the server has updates, the user confirms and the download then runs on
                    // the thread pool again. With no updates, the document is told there is
                    // nothing to apply: false, empty error and path, and version -1.
                    if (lblnIsUpdateAvailable)
                    {
                        // In popup mode the confirmation box is skipped, and the download starts
                        // without asking.
                        if (!pobjOfficeDocument.mblnIspopup)
                        {
                            SeldaTra.ConnectorHelper.ShowMessage("Are you sure you want to overwrite the local version?", "Overwrite Local Version", "YesNo", "Question", null, "", false, false);
                        }
                        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES" || pobjOfficeDocument.mblnIspopup)
                        {
                            DownloadAndOverwriteDelegate d = new DownloadAndOverwriteDelegate(DownloadAndOverwrite);
                            d.BeginInvoke(mstrErrorResponse, pobjOfficeDocument, pobjDispatcher, null, null);
                        }
                    }
                    else
                    {
                        pobjOfficeDocument.OverwriteLocal(false, string.Empty, string.Empty, -1);
                    }
                });
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  OverwriteLocal " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Delegate used to run DownloadAndOverwrite on the thread pool through BeginInvoke.
        /// UpdaterDelegate below is the parameterless type for the anonymous methods queued to the
        /// dispatcher.
        /// </summary>
        public delegate void DownloadAndOverwriteDelegate(string pstrErrorResponse, OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);

        public delegate void UpdaterDelegate();

        /// <summary>
        /// Runs on the thread pool. It downloads the server copy into the application data folder
        /// under a suffixed name, then asks the document on the dispatcher thread to overwrite the
        /// local file with it, passing the version that DownloadFile reported.
        /// </summary>
        private void DownloadAndOverwrite(string pstrErrorResponse, OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            try
            {
                // The static overwrite flag is raised before the download and is not cleared
                // anywhere in this class.
                SeldaTra.Helper.mblnIsOverwriteLocalVersionRibbonClick = true;
                // A pending new file name replaces the stored one before the path is built, so the
                // temp file follows the renamed document.
                if (pobjOfficeDocument.mstrNewFileName != string.Empty)
                {
                    pobjOfficeDocument.mobjProperties.FileName = pobjOfficeDocument.mstrNewFileName;
                }
                // The temp name inserts "_Overwrite" before the extension, so "Report.docx"
                // becomes "Report_Overwrite.docx" inside the application data folder.
                string lstrTempLocalPath = Path.Combine(SeldaTra.Helper.GetBelveTecApplicationDataPath(), Path.GetFileNameWithoutExtension(pobjOfficeDocument.mobjProperties.FileName)
                    + "_Overwrite" + Path.GetExtension(pobjOfficeDocument.mobjProperties.FileName));
                Connector lobjWeb = new Connector(pobjOfficeDocument.mobjProperties.objSite.URL);
                int lintVersionNo;
                // The download uses the short URL and the site's cookies. lintVersionNo receives
                // the version from DownloadFile and is passed on unchanged.
                lobjWeb.DownloadFile(pobjOfficeDocument.mobjProperties.ShortURL,lstrTempLocalPath, pobjOfficeDocument.mobjProperties.objSite.Cookies, out lintVersionNo);

                pobjDispatcher.BeginInvoke((UpdaterDelegate)delegate
                {
                    pobjOfficeDocument.OverwriteLocal(true, pstrErrorResponse, lstrTempLocalPath, lintVersionNo);
                });
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  DownloadAndOverwrite " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        /// <summary>
        /// Local save with three cases. A server document is saved by Word and recorded as a draft
        /// in both the recent and drafts lists. A document that has never been saved opens Word's
        /// Save As dialog. Any other document is saved in place and its path is shown. The finally
        /// block refreshes the ribbon and restores the cursor in every case.
        /// </summary>
        public void btnSaveLocal_Click(Office.IRibbonControl control, bool ispressed)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Microsoft.Office.Interop.Word.Dialog SaveAsFileDialog = null;
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                {
                    // Both flags are true only while Word saves. An exception from Save skips the
                    // resets below and is only logged.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                    thisAddIn.Application.ActiveDocument.Save();
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false; 
                    OfficeDocument pobjOfficeDocument = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    pobjOfficeDocument.mobjProperties.IsSaveToDrafts = true;
                    SeldaTra.RecentFileList objRecentFiles = new SeldaTra.RecentFileList(pobjOfficeDocument.GetDocumentType());
                    objRecentFiles.AddRecentFiles(pobjOfficeDocument.mobjProperties.ID, pobjOfficeDocument.mobjProperties.FileName, pobjOfficeDocument.mobjProperties.LocalFileURL, pobjOfficeDocument.mobjProperties.ShortURL, pobjOfficeDocument.mobjProperties.MLink, pobjOfficeDocument.mobjProperties.FeedMLink, pobjOfficeDocument.mobjProperties.VersionNo, pobjOfficeDocument.mobjProperties.LastFolderID, pobjOfficeDocument.mobjProperties.objSite.Name, pobjOfficeDocument.mobjProperties.LastFolderPath, pobjOfficeDocument.mobjProperties.LastModifiedBy, pobjOfficeDocument.mobjProperties.LastModifiedOn, pobjOfficeDocument.mobjProperties.Description, pobjOfficeDocument.mobjProperties.FileName, pobjOfficeDocument.mobjProperties.UpdatedAt, pobjOfficeDocument.mobjProperties.objSite.URL, pobjOfficeDocument.mobjProperties.Isonline, pobjOfficeDocument.mobjProperties.FileDestiPath, pobjOfficeDocument.mobjProperties.IsNewVersionAvailable, pobjOfficeDocument.mobjProperties.IsSaveToDrafts);
                    SeldaTra.DraftsList objDrafts = new SeldaTra.DraftsList();

                    bool blnIsAdded = objDrafts.AddDraftsFile(pobjOfficeDocument.mobjProperties.ID, pobjOfficeDocument.mobjProperties.FileName, pobjOfficeDocument.mobjProperties.LocalFileURL, pobjOfficeDocument.mobjProperties.ShortURL, pobjOfficeDocument.mobjProperties.MLink, pobjOfficeDocument.mobjProperties.FeedMLink, pobjOfficeDocument.mobjProperties.VersionNo, pobjOfficeDocument.mobjProperties.LastFolderID, pobjOfficeDocument.mobjProperties.objSite.Name, pobjOfficeDocument.mobjProperties.LastFolderPath, pobjOfficeDocument.mobjProperties.LastModifiedBy, pobjOfficeDocument.mobjProperties.LastModifiedOn, pobjOfficeDocument.mobjProperties.Description, pobjOfficeDocument.mobjProperties.FileName, pobjOfficeDocument.mobjProperties.UpdatedAt, pobjOfficeDocument.mobjProperties.objSite.URL, pobjOfficeDocument.mobjProperties.Isonline, pobjOfficeDocument.mobjProperties.FileDestiPath, pobjOfficeDocument.mobjProperties.IsNewVersionAvailable, pobjOfficeDocument.mobjProperties.IsSaveToDrafts);
                    if (blnIsAdded)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayTaskbarPopUp("Draft saved", "", false, false);
                    }

                    thisAddIn.mobjCurrentRibbon.Invalidate();
                }
                else if (thisAddIn.Application.ActiveDocument.Path == string.Empty)
                {
                    SaveAsFileDialog = (Microsoft.Office.Interop.Word.Dialog)thisAddIn.Application.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogFileSaveAs];
                    SaveAsFileDialog.Show(Missing.Value);
                }
                else
                {
                    thisAddIn.Application.ActiveDocument.Save();
                    SaveLocalMessageScreen lobjMessageWindow = new SaveLocalMessageScreen(thisAddIn.Application.ActiveDocument.FullName);
                    lobjMessageWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
            finally
            {
                mobjCurrentRibbon.InvalidateControl("btnSaveLocal");
                mobjCurrentRibbon.Invalidate();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        
        /// <summary>
        /// Entry point for saving to the cloud. It loads the publishing config on first use and
        /// stops with a message when the client reports LoggedInState 0. It then branches on
        /// enableCoAuthoring. With co-authoring off, it checks locks and goes through the
        /// asynchronous update check (FileUpdates(true)), which uploads only when no newer server
        /// version is found. With co-authoring on, it checks edit rights and locks itself and
        /// uploads directly.
        /// </summary>
        public void btnSaveandPublish_Click(Office.IRibbonControl control)
        {
            string lstrFolderID = string.Empty;
            string lstrFileName = string.Empty;
            try
            {
                // DocUserConfig.document is static and loaded lazily. The same guard appears in
                // btnSaveAs_Click and btnSettings_Click, and the code below dereferences the
                // document assuming loading succeeded.
                if (SeldaTra.DocUserConfig.document == null)
                {
                    SeldaTra.DocUserConfig lobjDocConfigSettings = new SeldaTra.DocUserConfig();
                    lobjDocConfigSettings.InitializeDocUserConfig(SeldaTra.Helper.GetDocumentPublishingConfigFile());
                }
                SeldaTra.DocumentConfiguration objDocumentDetails = new SeldaTra.DocumentConfiguration();
                SeldaTra.Document docDetails = objDocumentDetails.GetDocumentDetails();
                if (docDetails != null && docDetails.LoggedInState == 0)
                {
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    SeldaTra.ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation", null, "", false, false);
                    SeldaTra.Helper.ShowFenroDorfromOffice();
                    return;
                }
                SeldaTra.Helper.ShowFenroDorfromOffice();
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    if (SeldaTra.DocUserConfig.document.enableCoAuthoring == false)//if co-authoring is disabled.
                    {
                     
                        try
                        {
                                // A document without properties has never been uploaded, so it
                                // goes through Save As to choose a folder and a name.
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties == null)
                                {
                                    btnSaveAs_Click(control);
                                }
                                else
                                {
                                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                                    {
                                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser!=null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                                        {
                                            // Locked by someone else: the task pane and tab are
                                            // prepared first, then the update check runs. Because
                                            // the lock still belongs to another user,
                                            // DocumentUpdates will offer a local draft save
                                            // instead of uploading.
                                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                            {
                                                thisAddIn.mobjOfficeApplication.CurrentDocument.FillTaskpaneData();
                                                thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
                                                FileUpdates(true);
                                            }
                                            else
                                            {
                                                // This user holds the lock, so the update check
                                                // alone decides whether the upload happens.
                                                FileUpdates(true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The document is not checked out. With
                                        // autoLockOfficeDocument on, it is locked before the
                                        // check, and the ribbon is refreshed so the lock controls
                                        // reflect the new holder.
                                        if (SeldaTra.DocUserConfig.document.autoLockOfficeDocument == true)
                                        {
                                            thisAddIn.mobjOfficeApplication.CurrentDocument.LockDocument(true);
                                            mobjCurrentRibbon.Invalidate();
                                        }
                                        FileUpdates(true);
                                    }
                                   
                                }
                            			
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnUpdateDocument_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
                        }
                    }
                    else
                    {
                        //If it is server document then if user has no edit permissions then he should not be allowed to save the file
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                        {
                            // Co-authoring path: a read-only server document is refused, and a
                            // document locked by another user is refused with a message. A lock
                            // with no holder record or holder id 0 does not block the save.
                            if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                            {
                                thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage("You are not authorized to save the file.");
                                return;
                            }
                            else if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                            {
                                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                                {
                                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                                    {
                                        string lstrUser = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.name;
                                        int liNoOfChars = 0;
                                        if (lstrUser.Contains(" "))
                                            liNoOfChars = lstrUser.IndexOf(" ");
                                        else
                                            liNoOfChars = lstrUser.Length;
                                        string lstrUserName = lstrUser.Substring(0, liNoOfChars);
                                        string lstrMessage = string.Format("This file is locked by {0}. Please request {0} to unlock it so that you can save the file.", lstrUser, lstrUserName);
                                        thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage(lstrMessage);
                                        return;
                                    }
                                }
                            }
                        }

                        // Reached by local documents and by server documents the user may save.
                        // isOpenAfterMerge is cleared after the upload request, and null
                        // properties make this line throw, which the outer catch logs.
                        sendUploadFileRequest();
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isOpenAfterMerge = false;

                    }
                   
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveandPublish_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
            finally
            {
                // Runs for the early returns too, because finally executes on return, so all three
                // save controls are refreshed after every path.
                mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
                mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                mobjCurrentRibbon.InvalidateControl("splitButton");
            }
        }

        /// <summary>
        /// Uploads the current document. A document that was never uploaded goes through the SaveAs
        /// window to choose folder, name and site, and SaveDocument then runs the progress-window
        /// upload. A server document is refused if a newer version is known. Otherwise Word saves
        /// it locally, and the WordDocument sends the upload request, records its properties and
        /// removes it from drafts and recent.
        /// </summary>
        public void sendUploadFileRequest()
        {
            // mstrFolderID and mobjSite here shadow the fields of the same names. SaveDocument is
            // what copies these values into the fields that the background worker reads.
            string mstrFolderID = string.Empty;
            string mstrFileName = string.Empty;
            SeldaTra.SiteOffice mobjSite = null;

            // The name is taken from Word's active document first, so the dialogs and the upload
            // use the current name.
            thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActiveDocument.Name;
            mobjSavePublishFile = new SaveAs();
            if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                mobjSavePublishFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                mobjSavePublishFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                SeldaTra.Helper.CreateModalDialog(mobjSavePublishFile);
                mobjSavePublishFile.ShowDialog();
                //If not cancelled from upload window proceed...
                mstrFolderID = mobjSavePublishFile.mstrFolderID;
                mstrFileName = mobjSavePublishFile.mstrFileName;
                mobjSite = mobjSavePublishFile.mobjSite;
                // When this flag is false no save happens, and CurrentDocumentName keeps the name
                // Word reported.
                if (mobjSavePublishFile.mblnIsClosed)
                {
                    SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, mstrFolderID, mstrFileName, mobjSite, mobjSavePublishFile.Dispatcher);
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = mstrFileName;
                }
            }
            else//Server document user has permissions...
            {
                //Check if client is running on old version if yes then show message so that he can download latest copy of it and edit
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.IsNewVersionAvailable)
                {
                    //This is not the latest file so show message...
                    thisAddIn.mobjOfficeApplication.CurrentDocument.DisplayPopup("We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.", WindowStartupLocation.CenterOwner, 0, 0, "Newer version available");
                    return;
                }
                else
                {
                // mblnIsSaveRibbonClicked is raised before Word saves and cleared at the end. For
                // document types other than WordDocument the cast gives null, and only the local
                // save happens.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                thisAddIn.Application.ActiveDocument.Save();
                //Save & Publish will do the procedure of adding draft as well as doing publish operation...
                WordDocument lobjWordDocument = thisAddIn.mobjOfficeApplication.CurrentDocument as WordDocument;
                if (lobjWordDocument != null)
                {
                    lobjWordDocument.SendFileUploadRequest(lobjWordDocument.mobjProperties.ID, lobjWordDocument.mobjProperties.LocalFileURL, lobjWordDocument.mobjProperties.FileName, lobjWordDocument.mobjProperties.FileDestiPath, lobjWordDocument.mobjProperties.LastFolderID, lobjWordDocument.mobjProperties.VersionNo);
                    lobjWordDocument.SaveDocumentPropertiesForSaveAsDrafts(false);
                    lobjWordDocument.removeFromDraftsAndRecent();

                }
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                }
            }
        }

        /// <summary>
        /// Copies the save target into fields because the BackgroundWorker handlers receive no
        /// arguments, then starts the upload. isSaveToFenroDor is passed on unchanged to
        /// SaveFileToCloud, and the dispatcher argument is not used.
        /// </summary>
        private void SaveDocument(OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, SeldaTra.SiteOffice pobjSite, Dispatcher pobjCurrentDispatcher, bool isSaveToFenroDor=true)
        {
            mobjCurrentDocument = pobjCurrentDocument;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFileName;
            mobjSite = pobjSite;

            SaveFileToCloud(isSaveToFenroDor);
        }

        /// <summary>
        /// Runs the upload on a BackgroundWorker while a modal progress window blocks this thread.
        /// ShowDialog returns once CloseProgressbar or the cancel button closes the window.
        /// </summary>
        private void SaveFileToCloud(bool isSavingToFenroDor=true)
        {
            // The drafts entry is written before the upload, so a document with properties is in
            // the drafts list even if the upload fails.
            if (mobjCurrentDocument.mobjProperties != null)
            {
                //Add to drafts list...just to make sure it is there...during merge we had issue so adding it here...
                SeldaTra.DraftsList objDrafts = new SeldaTra.DraftsList();
                objDrafts.AddDraftsFile(mobjCurrentDocument.mobjProperties.ID, mobjCurrentDocument.mobjProperties.FileName, mobjCurrentDocument.mobjProperties.LocalFileURL, mobjCurrentDocument.mobjProperties.ShortURL, mobjCurrentDocument.mobjProperties.MLink, mobjCurrentDocument.mobjProperties.FeedMLink, mobjCurrentDocument.mobjProperties.VersionNo, mobjCurrentDocument.mobjProperties.LastFolderID, mobjCurrentDocument.mobjProperties.objSite.Name, mobjCurrentDocument.mobjProperties.LastFolderPath, mobjCurrentDocument.mobjProperties.LastModifiedBy, mobjCurrentDocument.mobjProperties.LastModifiedOn, mobjCurrentDocument.mobjProperties.Description, mobjCurrentDocument.mobjProperties.FileName, mobjCurrentDocument.mobjProperties.UpdatedAt, mobjCurrentDocument.mobjProperties.objSite.URL, mobjCurrentDocument.mobjProperties.Isonline, mobjCurrentDocument.mobjProperties.FileDestiPath, mobjCurrentDocument.mobjProperties.IsNewVersionAvailable, mobjCurrentDocument.mobjProperties.IsSaveToDrafts);
            }
            // BackgroundWorker posts ProgressChanged and RunWorkerCompleted to the
            // SynchronizationContext that is current when RunWorkerAsync is called. Installing a
            // Windows Forms context here makes those handlers run on this thread, through the
            // message loop that ShowDialog pumps, rather than on the thread pool.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            // Tells CloseProgressbar whether a successful upload should convert the document into
            // a server document.
            mobjCurrentDocument.mblnIsSaveingDocument = isSavingToFenroDor;
            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
            // The worker starts before the window is shown. Even a very fast upload has its
            // completion handler dispatched only through the message loop, which runs once
            // ShowDialog is pumping.
            mobjBackgroundWorker.RunWorkerAsync();
            SeldaTra.Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            // mblnSaveAsClicked picks the title. Save As shows "Saving" with the quoted name, for
            // example Saving "Report.docx"., while other saves show "Save Online" with the
            // helper's message. The flag is reset here, so the next save defaults to Save Online.
            if (mblnSaveAsClicked)
            {
                mobjProgressBarWindow.Title = "Saving ";
                mobjProgressBarWindow.ProgressBarFileName.Text = string.Format("Saving {0}{1}{0}.", '"', mstrFilename);
                mblnSaveAsClicked = false;
            }
            else
            {
                mobjProgressBarWindow.Title = "Save Online";
                mobjProgressBarWindow.ProgressBarFileName.Text = SeldaTra.Helper.GetSaveOnlineMessage(mstrFilename);
            }

            mobjProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, so the upload stops only if Save checks that
        /// flag. Closing the window lets SaveFileToCloud's ShowDialog return, and
        /// RunWorkerCompleted still runs later.
        /// </summary>
        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        /// <summary>
        /// doNotLockDocument is raised only for the duration of the InitializeRibbonTab call. When
        /// no site is configured, the client application is launched as well.
        /// </summary>
        public void btnBackStageFenroDor_Click(Office.IRibbonControl control)
        {
            //Client should not lock document if modal window is opened....
            thisAddIn.mobjOfficeApplication.doNotLockDocument = true;
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
            thisAddIn.mobjOfficeApplication.doNotLockDocument = false;
            if(DisableRibbon())
            {
                btnShowFenroDor_Click(null);
            }

        }

        #region Uploading part

        /// <summary>
        /// Runs on the thread that called SaveFileToCloud. UserState is expected to be a long array
        /// and becomes null if Save reports anything else. The percentage is passed unchanged to
        /// SetProgressBarStatus.
        /// </summary>
        private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            long[] _state = e.UserState as long[];
            int pintValue = Convert.ToInt32(e.ProgressPercentage.ToString());
            OfficeApplication.SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, pintValue, _state);
        }

        /// <summary>
        /// Closes the progress window first; that also shows any upload error. If an error set
        /// exists it is kept in mdsUploadError, otherwise the social, dashboard and updates
        /// controls are invalidated. e.Error and e.Cancelled are not read, so an exception thrown
        /// by Save ends up in this same handling.
        /// </summary>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CloseProgressbar();
            if (mobjCurrentDocument.dsError != null)
            {
                mdsUploadError = mobjCurrentDocument.dsError;
            }
            else
            {
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");  //Update status changed online to Locked
                mobjCurrentRibbon.InvalidateControl("menuDashboard"); //Update status changed online to Locked
                mobjCurrentRibbon.InvalidateControl("btnFileUpdates");
            }
        }

        private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. Save receives the worker by reference, which lets it report
            // progress and see cancellation requests through it.
            mobjCurrentDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }

        //Popup closing event...
        private void CloseProgressbar()
        {
            // Closing the window first lets SaveFileToCloud's ShowDialog return. mblnNewDocument
            // is cleared whatever the outcome.
            mobjProgressBarWindow.Close();
            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnNewDocument = false;
            // Reads status from row 0 of the UploadError table. "200" counts as success and any
            // other value as an error: "409" gets the error window with a merge option, and "500"
            // gets the plain error window. A null dsError counts as success.
            if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError != null && Convert.ToString(thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveingDocument = false;
                mobjErrorMessageWindow = new ErrorMessageWindow();
                SeldaTra.Helper.CreateModalDialog(mobjErrorMessageWindow);  
                if (Convert.ToString(thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["status"]) == "409")
                {
                    mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                    // The merge handler is attached to this window instance only, so it can fire
                    // only for this error.
                    mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                }
                else
                    mobjErrorMessageWindow.SetImageProperty("ERROR");

                // The error text comes from the info column when the table has rows, and otherwise
                // a generic message is used.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables.Count > 0 && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"] != null && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                {
                    mobjErrorMessageWindow.ErrorMessage = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();
                }
                else
                {
                    mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                }

                mobjErrorMessageWindow.Title = "Error";

                mobjErrorMessageWindow.ShowDialog();


            }
            else//This is the success case...
            {
                // Success after a first upload: when the document had a repository type other than
                // None and this was a cloud save, it becomes a server document and its repository
                // type is reset to None. GetVisible then switches back to the btnSaveandPublish1
                // button.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID != SeldaTra.RepositoryType.None && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveingDocument)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveingDocument = false;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.repositoryID = SeldaTra.RepositoryType.None;
                }
                mobjCurrentRibbon.Invalidate();
                // After a success the tab is initialised with false, whereas the merge paths in
                // this class pass true.
                thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", false);
            }
        }

        /// <summary>
        /// Clears the stored upload error and closes the error window before merging, so the old
        /// error is not kept on the document. It then merges from the server, restarts the merge
        /// timer and initialises the tab again.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            thisAddIn.mobjOfficeApplication.CurrentDocument.DownloadAndMerge(false, true, null);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);

        }
        #endregion

        /// <summary>
        /// Shows the drafts window modally and invalidates the whole ribbon afterwards, so the
        /// drafts count label is read again. If the user asked to open from the cloud,
        /// btnOpen_Click runs with a null control.
        /// </summary>
        public void btnOpenDraft_Click(Office.IRibbonControl control)
        {
            try
            {
                DraftsWindow lobjDrfitsWind = new DraftsWindow();
                lobjDrfitsWind.ShowDialog();
                mobjCurrentRibbon.Invalidate();
                if (lobjDrfitsWind.isOpenFenroDorClicked)
                {
                    btnOpen_Click(null,true);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnOpenDraft_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Cloud Save As: after the login check it shows the SaveAs window. If the window's
        /// mblnIsClosed flag is set, it ends any co-author session, releases this user's own lock
        /// with UnLockDocument(false), and uploads to the chosen folder, name and site through
        /// SaveDocument.
        /// </summary>
        public void btnSaveAs_Click(Office.IRibbonControl control)
        {
            object missing = System.Reflection.Missing.Value; 
            
            try
            {
                SeldaTra.DocumentConfiguration objDocumentDetails = new SeldaTra.DocumentConfiguration();
                SeldaTra.Document docDetails = objDocumentDetails.GetDocumentDetails();
                if (docDetails != null && docDetails.LoggedInState == 0)
                {
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    SeldaTra.ConnectorHelper.ShowMessage("Please login to FenroDor client to proceed.", "FenroDor for Windows", "OK", "Exclamation", null, "", false, false);
                    SeldaTra.Helper.ShowFenroDorfromOffice();
                    return;
                }
                SeldaTra.Helper.ShowFenroDorfromOffice();
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    // Raised before the window opens and not cleared in this method.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActiveDocument.Name;
                    mobjSaveAs = new SaveAs();
                    mobjSaveAs.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    mobjSaveAs.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    SeldaTra.Helper.CreateModalDialog(mobjSaveAs);
                    mobjSaveAs.ShowDialog();
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    mobjCurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    mobjCurrentRibbon.InvalidateControl("splitButton");
                    //If not cancelled from upload window proceed...
                    if (mobjSaveAs.mblnIsClosed)
                    {
                        // Raised before SaveDocument so the progress window uses the Save As
                        // title. SaveFileToCloud clears it.
                        mblnSaveAsClicked = true;
                        if (SeldaTra.DocUserConfig.document == null)
                        {
                            SeldaTra.DocUserConfig lobjDocConfigSettings = new SeldaTra.DocUserConfig();
                            lobjDocConfigSettings.InitializeDocUserConfig(SeldaTra.Helper.GetDocumentPublishingConfigFile());
                        }
                        if (SeldaTra.DocUserConfig.document.enableCoAuthoring)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.EndCurrentCoAuthorSession();
                        }
                        if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            // Only a lock held by this user is released. Another user's lock is
                            // left in place, and the upload still goes to the newly chosen
                            // location.
                            if (thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                            {

                                thisAddIn.mobjOfficeApplication.CurrentDocument.UnLockDocument(false);
                                
                            }
                        }
                        SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, mobjSaveAs.mstrFolderID, mobjSaveAs.mstrFileName, mobjSaveAs.mobjSite, mobjSaveAs.Dispatcher);
                        thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = mobjSaveAs.mstrFileName;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSaveAs_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Opens the document page with the cookie query built as in btnDocumentDetails_Click. The
        /// pressed value is ignored, and the button is invalidated so its image is computed again.
        /// </summary>
        public void btnWeb_Click(Office.IRibbonControl control, bool pressed)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink != string.Empty)
                {
                    SeldaTra.Helper.StartProcess(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.MLink + "?" + thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Substring(1, thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.Cookies.Length - 1), string.Empty, false, false);
                }
                mobjCurrentRibbon.InvalidateControl("btnWeb");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnWeb_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Shows the settings window and reacts to what changed. Four settings are snapshotted
        /// first. If any differs afterwards, they are sent through a WordDocument, a temporary one
        /// when no document is open. A co-authoring change also starts or ends the current
        /// document's session. The ribbon is invalidated only when something changed.
        /// </summary>
        public void btnSettings_Click(Office.IRibbonControl control)
        {
            try
            {
                SeldaTra.Helper.ShowFenroDorfromOffice();
                if (SeldaTra.DocUserConfig.document == null)
                {
                    SeldaTra.DocUserConfig lobjDocConfigSettings = new SeldaTra.DocUserConfig();
                    lobjDocConfigSettings.InitializeDocUserConfig(SeldaTra.Helper.GetDocumentPublishingConfigFile());
                }
                //Settings should be saved in configuration file and should be read when document is initiated...	
                bool lblnoldCoAuthor = SeldaTra.DocUserConfig.document.enableCoAuthoring;
                // Co-authoring is set to false after its old value is saved and before the window
                // opens, so the comparisons below see whatever the window leaves. Example: old
                // value true and the window leaves it untouched gives false, so the settings are
                // sent and the current session is ended.
                SeldaTra.DocUserConfig.document.enableCoAuthoring = false;
                bool lblnoldAutoLock = SeldaTra.DocUserConfig.document.autoLockOfficeDocument;
                bool lblnoldEnableOfficePlugin = SeldaTra.DocUserConfig.document.isEnableOfficeplugin;
                bool lbolOldopenFenroDortabOnOpen = SeldaTra.DocUserConfig.document.openFenroDorTab;
                mobjPluginSettingWindow = new PluginSettingWindow();
                mobjPluginSettingWindow.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    mobjPluginSettingWindow.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                }
                SeldaTra.Helper.CreateModalDialog(mobjPluginSettingWindow);
                mobjPluginSettingWindow.ShowDialog();
                bool lblnPluginsettingChanged = false;
                bool lblnIsAnyValueChanged = false;
                if (lblnoldCoAuthor != SeldaTra.DocUserConfig.document.enableCoAuthoring || lblnoldAutoLock != SeldaTra.DocUserConfig.document.autoLockOfficeDocument
                    || lblnoldEnableOfficePlugin != SeldaTra.DocUserConfig.document.isEnableOfficeplugin || lbolOldopenFenroDortabOnOpen != SeldaTra.DocUserConfig.document.openFenroDorTab)
                {
                    lblnPluginsettingChanged = true;
                    lblnIsAnyValueChanged = true;
                }
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {

                    WordDocument lobjWordDoc = thisAddIn.mobjOfficeApplication.CurrentDocument as WordDocument;
                    if (lobjWordDoc != null)
                    {

                        if (lblnPluginsettingChanged)
                        {
                            lobjWordDoc.sendOfficePluginSettingsToFenroDor();
                        }
                    }
                }
                else
                {
                    // With no document open, a temporary WordDocument sends the settings and is
                    // disposed once they are sent.
                    WordDocument lobjWordDoc = new WordDocument();
                    if (lblnPluginsettingChanged)
                    {
                        lobjWordDoc.sendOfficePluginSettingsToFenroDor();
                        lobjWordDoc.Dispose();
                        lobjWordDoc = null;
                    }
                }

                // A co-authoring change alone is enough to invalidate the ribbon, even when the
                // four-way comparison above already marked a change.
                if (lblnoldCoAuthor != SeldaTra.DocUserConfig.document.enableCoAuthoring)
                {
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                    {
                        if (SeldaTra.DocUserConfig.document.enableCoAuthoring)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.StartCoAuthorSession(false, false);
                        }
                        else
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.EndCoAuthorSession();
                        }
                    }
                    lblnIsAnyValueChanged = true;
                }


                if (lblnIsAnyValueChanged)
                {
                    mobjCurrentRibbon.Invalidate();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnSettings_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
            finally
            {
                isSettingsClicked = false;
            }
        }

        private bool isSettingsClicked;

        /// <summary>
        /// The about screen is a method of the current document, so with no document open the click
        /// does nothing.
        /// </summary>
        public void btnAbout_Click(Office.IRibbonControl control)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.ShowAboutSettingsScreen();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnAbout_Click " + ex.Message + ": :" + ex.StackTrace, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        public void btnTakeatour_Click(Office.IRibbonControl control)
        {
            try
            {
                SeldaTra.Helper.StartProcess("http://help.example/?p=12543", string.Empty, false, false);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + ex.Message + "::" + ex.StackTrace, SeldaTra.LoggingLevel.Medium, null, false);
            }
        }

        #endregion

        #region OnToggle Events

        public void tglbtnSocial_Click(Office.IRibbonControl control, bool pressed)
        {
        }

        #endregion

    }
}
