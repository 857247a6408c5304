using System;
using System.Linq;
using System.Xml;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.IO;
using OfficeConnectUI;
using SeldaTra;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace SolnoTo
{
    public partial class ThisAddIn
    {
        public bool isDisplayed;
        public bool showCRMTaskpane;
        public OfficeConnectUI.MSOffice.OfficeApplication mobjOfficeApplication;

        private Office.IRibbonExtensibility _myRibbon;
        public Office.IRibbonUI mobjCurrentRibbon;
        private Serializer lobjSerializer;
        private SettingsConfig lobjSettingsConfig;
        private System.Windows.Forms.Timer mobjTimer;
        /// <summary>
        /// Creates the ribbon extensibility object. Signals to offcie to activate the ribbon.
        /// </summary>
        /// <returns></returns>
        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The ribbon keeps a reference to this add-in and is stored so the same instance stays
            // in use.
            _myRibbon = new PPTRibbon(this);
            return _myRibbon;
        }

        /// <summary>
        /// Event on which we will unlock the pane if checked out to current user
        /// </summary>
        /// <param name="Pres"></param>
        /// <param name="Cancel"></param>
        private void ThisAddIn_PresentationBeforeClose(PowerPoint.Presentation Pres, ref bool Cancel)
        {
            try
            {
                if (mobjOfficeApplication.CurrentDocument != null)
                {
                    if (mobjOfficeApplication.CurrentDocument.mobjProperties != null)
                    {
                        // Unlocking needs every step to hold: a current document with properties
                        // that is checked out, a checked-out user id equal to the site ID, and a
                        // document not opened after a merge.
                        if (mobjOfficeApplication.CurrentDocument.mobjProperties.isChecked)
                        {
                            if (mobjOfficeApplication.CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == mobjOfficeApplication.CurrentDocument.mobjProperties.objSite.ID)
                            {
                                if (!mobjOfficeApplication.CurrentDocument.mobjProperties.isOpenAfterMerge)
                                {
                                    mobjOfficeApplication.CurrentDocument.UnLockDocument(false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPTThisAddin-  ThisAddIn_NewPresentation " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Remove and already existing custom taskpane and show a new taskpane
        /// </summary>
        /// <param name="Pres"></param>
        private void Application_AfterPresentationOpen(PowerPoint.Presentation Pres)
        {
            RemoveOrphanedTaskPanes();
            AddCRMTaskPane(Pres);
        }

        /// <summary>
        /// Remove and already existing custom taskpane and show a new taskpane
        /// </summary>
        /// <param name="Pres"></param>
        /// <param name="Wn"></param>
        private void Application_WindowActivate(PowerPoint.Presentation Pres, PowerPoint.DocumentWindow Wn)
        {
            RemoveOrphanedTaskPanes();
            AddCRMTaskPane(Pres);
        }

        /// <summary>
        /// Set the buffersize from settings file at the time of startup
        /// </summary>
        private void SetDownloadUploadBufferSize()
        {
            try
            {
                lobjSerializer = new Serializer();
                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());

                // A buffer size of zero falls back to 1024 * 10 = 10240 for both directions. Any
                // other value is used as is, and upload and download always get the same size.
                if (Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize) != 0)
                {
                    Constants.DOWNLOAD_PACKET_SIZE = Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize);
                    Constants.UPLOAD_PACKET_SIZE = Convert.ToInt32(lobjSettingsConfig.MOCSettings.BufferSize);
                }
                else
                {
                    Constants.DOWNLOAD_PACKET_SIZE = 1024 * 10;
                    Constants.UPLOAD_PACKET_SIZE = 1024 * 10;
                }
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin- SetDownloadUploadBufferSize : " + lOExp.Message + "::" + lOExp.StackTrace, LoggingLevel.TROUBLESHOOT, null, false);
            }
        }

        /// <summary>
        /// show and hide account information
        /// </summary>
        public void ShowAccount()
        {
            AddAllCRMTaskPanes();
        }

        public void HideAccount()
        {
            RemoveAllCRMTaskPanes();
        }

        public void AddAllCRMTaskPanes()
        {
        }

        public void AddCRMTaskPane(PowerPoint.Presentation doc)
        {
        }

        public void RemoveAllCRMTaskPanes()
        {
        }

        private void RemoveOrphanedTaskPanes()
        {
        }

        /// <summary>
        /// adding document to a list if it is a IxdaRa document and checked out to you. Start a timer so that we give application some time to start fully
        /// </summary>
        private void InitializeDocument()
        {
            // A 500 ms one-shot delay gives the application time to finish starting before the
            // document is opened.
            mobjTimer = new System.Windows.Forms.Timer();
            mobjTimer.Interval = 500;

            mobjTimer.Tick += new EventHandler(mobjTimer_Tick);
            mobjTimer.Start();
        }

        /// <summary>
        /// On tick, add the first document and open it as a server document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobjTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked before any work, so the handover runs once, even
            // if opening the document fails or takes longer than the interval.
            mobjTimer.Stop();
            mobjTimer.Tick -= new EventHandler(mobjTimer_Tick);

            try
            {
                //Get the document tagged as startup
                mobjOfficeApplication.AddFirstDocument();

                //Open the doc corresponding to this application
                OpenAsServerDoc();
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin- mobjTimer_Tick " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Open the doc corresponding to this application
        /// </summary>
        private void OpenAsServerDoc()
        {
            try
            {
                // The handover file is named after the application type, for example
                // "<type>_StartupProps.xml" in the application data folder. A missing or
                // unreadable file gives null and nothing is opened.
                DocumentProperties lobjDocumentProperties = ReadDocumentProperties(Helper.GetBelveTecApplicationDataPath() + "\\" + mobjOfficeApplication.mobjApplicationType + "_StartupProps.xml");

                if (lobjDocumentProperties != null)
                {
                    Helper.WriteToLogFile("Connect.cs- OpenAsServerDoc :" + lobjDocumentProperties + " is not null ", LoggingLevel.TROUBLESHOOT, null, false);
                    mobjOfficeApplication.Open(lobjDocumentProperties.LocalFileURL, lobjDocumentProperties, false);

                    // Closing the blank start-up presentation has its own try, so a failure here
                    // is logged apart from a failure to open the server document.
                    try
                    {
                        if (mobjNewPresentation != null)
                            mobjNewPresentation.Close();
                    }
                    catch (Exception lOExp)
                    {
                        Helper.WriteToLogFile("PPTThisAddin- OpenAsServerDoc : " + lOExp.Message + "::" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                    }
                }
                else
                {
                    Helper.WriteToLogFile("Connect.cs- OpenAsServerDoc :" + lobjDocumentProperties + " is null", LoggingLevel.TROUBLESHOOT, null, false);
                }
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin- OpenAsServerDoc " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Reads the Document properties file stored
        /// </summary>
        /// <param name="pstrFileName"></param>
        /// <returns></returns>
        public DocumentProperties ReadDocumentProperties(string pstrFileName)
        {
            System.Xml.Serialization.XmlSerializer objXmlSerializer = null;
            FileStream fileStream = null;
            XmlReader reader = null;
            DocumentProperties objProps = null;
            try
            {
                objXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(DocumentProperties));

                //Create our own namespaces for the output
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                if (File.Exists(pstrFileName))
                {
                    Helper.WriteToLogFile("Connect.cs- ReadDocumentProperties :" + pstrFileName + " File Exists ", LoggingLevel.TROUBLESHOOT, null, false);
                    fileStream = new System.IO.FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // DTD processing is prohibited and no resolver is set, so the handover file
                    // cannot pull in external entities or other files while it is read.
                    reader = new XmlTextReader(fileStream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    objProps = (DocumentProperties)objXmlSerializer.Deserialize(reader);
                }
                else
                {
                    Helper.WriteToLogFile(pstrFileName + " File does not exists : " + mobjOfficeApplication.mobjApplicationType, LoggingLevel.TROUBLESHOOT, null, false);
                    objProps = null;
                }
                return objProps;
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin-  ReadDocumentProperties " + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                return null;
            }
            finally
            {
                // The startup file is deleted once it has been opened, whether or not it
                // deserialized, so a handover is read at most once. A file that never existed is
                // left alone.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    reader.Close();
                    File.Delete(pstrFileName);
                }
            }
        }

        /// <summary>
        /// Store the new presentation created by star() which was
        /// used to start the powerpoint app and will be closed as soon as a serverdoc starts
        /// </summary>
        /// <param name="Pres"></param>
        public PowerPoint.Presentation mobjNewPresentation;
        private void ThisAddIn_NewPresentation(PowerPoint.Presentation Pres)
        {
            try
            {
                // Only the most recent new presentation is kept. OpenAsServerDoc closes it once
                // the server document is open.
                mobjNewPresentation = Pres;
                AddCRMTaskPane(Pres);
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin-  ThisAddIn_NewPresentation " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Remove and already existing custom taskpane and show a new taskpane
        /// </summary>
        /// <param name="Pres"></param>
        private void Application_PresentationOpen(PowerPoint.Presentation Pres)
        {
            try
            {
                RemoveOrphanedTaskPanes();
                AddCRMTaskPane(Pres);
            }
            catch (Exception lOExp)
            {
                AddCRMTaskPane(Pres);
                Helper.WriteToLogFile("PPTThisAddin-  Application_PresentationOpen " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Creates the PowerPoint application object for the host, reads back the site dictionary,
        /// hooks the presentation events and starts the hand-over of the start-up document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                SetDownloadUploadBufferSize();
                mobjOfficeApplication = new OfficeConnectUI.MSOffice.PowerPointApplication(this.Application);
                // The ribbon may have loaded before start-up; it is handed on here.
                mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;

                // The site dictionary saved at the last shutdown; an unreadable one is reset.
                try
                {
                    string lStrSiteDictionaryConfigFile = Helper.GetPowerPointSitesDictionaryConfigFile(false);
                    if (File.Exists(lStrSiteDictionaryConfigFile))
                    {
                        Connector.mSiteDictionary = (System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>)new Polenter.Serialization.SharpSerializer(true).Deserialize(lStrSiteDictionaryConfigFile);
                    }
                }
                catch (Exception lOExp)
                {
                    Helper.GetPowerPointSitesDictionaryConfigFile(true);
                    Helper.WriteToLogFile("PPTThisAddin-  ThisAddIn_Startup " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                }

                this.Application.NewPresentation += ThisAddIn_NewPresentation;
                this.Application.PresentationOpen += Application_PresentationOpen;
                this.Application.AfterPresentationOpen += Application_AfterPresentationOpen;
                this.Application.WindowActivate += Application_WindowActivate;
                this.Application.PresentationBeforeClose += ThisAddIn_PresentationBeforeClose;

                InitializeDocument();

                // The client's path, which the desktop client keeps in the user configuration.
                if (DocUserConfig.document == null)
                {
                    DocUserConfig lobjDocUserConfig = new DocUserConfig();
                    lobjDocUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
                Constants.STR_FENRODOR_APPLICATION_PATH = DocUserConfig.document.fenroDorApplicationPath;

                // The online or offline mode last chosen on the ribbon applies again.
                OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode = lobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine;
                SoldaFenWrapper.mblnIsOnlineMode = OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode;
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin-  ThisAddIn_Startup " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Save the site dictionary when the add-in shuts down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            FenroDorSites lObjFenroDorSites = new FenroDorSites();
            // The argument true selects SharpSerializer's binary format, so the sites file is
            // written in binary, not XML. Whatever reads it back must use the same mode.
            Polenter.Serialization.SharpSerializer lObjSharpSerializer = new Polenter.Serialization.SharpSerializer(true);
            string lStrSiteDictionaryConfigFile = string.Empty;

            try
            {
                lStrSiteDictionaryConfigFile = Helper.GetPowerPointSitesDictionaryConfigFile(false);

                // The site dictionary is written at shutdown. A failure is logged and shutdown
                // goes on, so changes since the last save are lost.
                lObjSharpSerializer.Serialize(Connector.mSiteDictionary, lStrSiteDictionaryConfigFile);
                Helper.WriteToLogFile("PPTThisAddin-  OnDisconnection : Start", LoggingLevel.TROUBLESHOOT, null, false);
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("PPTThisAddin-  OnDisconnection " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        #region VSTO generated code        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        
        #endregion
    }
}
