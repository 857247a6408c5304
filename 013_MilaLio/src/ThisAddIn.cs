using System;
using System.Xml;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;
using System.IO;
using OfficeConnectUI;
using SeldaTra;
using System.Xml.Serialization;

namespace MilaLio
{
    public partial class ThisAddIn
    {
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
            _myRibbon = new WordRibbon(this);
            return _myRibbon;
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
                Helper.WriteToLogFile("WordThisAddin- SetDownloadUploadBufferSize : " + lOExp.Message + "::" + lOExp.StackTrace, LoggingLevel.TROUBLESHOOT, null, false);
            }
        }

        /// <summary>
        /// Start a timer so that we give application some time to start fully before the startup document is opened
        /// </summary>
        private void InitializeDocument()
        {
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
                Helper.WriteToLogFile("WordThisAddin- mobjTimer_Tick " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Open the doc corresponding to this application
        /// </summary>
        private void OpenAsServerDoc()
        {
            try
            {
                DocumentProperties lobjDocumentProperties = ReadDocumentProperties(Helper.GetBelveTecApplicationDataPath() + "\\" + mobjOfficeApplication.mobjApplicationType + "_StartupProps.xml");

                if (lobjDocumentProperties != null)
                {
                    mobjOfficeApplication.Open(lobjDocumentProperties.LocalFileURL, lobjDocumentProperties, false);

                    try
                    {
                        if (mobjNewDocument != null)
                            mobjNewDocument.Close();
                    }
                    catch (Exception lOExp)
                    {
                        Helper.WriteToLogFile("WordThisAddin- OpenAsServerDoc : " + lOExp.Message + "::" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                    }
                }
                else
                {
                    Helper.WriteToLogFile("WordThisAddin- OpenAsServerDoc :" + lobjDocumentProperties + " is null", LoggingLevel.TROUBLESHOOT, null, false);
                }
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("WordThisAddin- OpenAsServerDoc " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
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
                if (File.Exists(pstrFileName))
                {
                    fileStream = new System.IO.FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    reader = new XmlTextReader(fileStream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    objProps = (DocumentProperties)objXmlSerializer.Deserialize(reader);
                }
                return objProps;
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("WordThisAddin-  ReadDocumentProperties " + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                return null;
            }
            finally
            {
                // The startup file is read at most once.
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
        /// Store the new document which was used to start Word; it is closed as soon as a server document opens
        /// </summary>
        public Word.Document mobjNewDocument;
        private void ThisAddIn_NewDocument(Word.Document Doc)
        {
            mobjNewDocument = Doc;
        }

        /// <summary>
        /// Creates the Word application object for the host, reads back the site dictionary and
        /// starts the hand-over of the start-up document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                SetDownloadUploadBufferSize();
                mobjOfficeApplication = new OfficeConnectUI.MSOffice.WordApplication(this.Application);
                // The ribbon may have loaded before start-up; it is handed on here.
                mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;

                // The site dictionary saved at the last shutdown; an unreadable one is reset.
                try
                {
                    string lStrSiteDictionaryConfigFile = Helper.GetWordSitesDictionaryConfigFile(false);
                    if (File.Exists(lStrSiteDictionaryConfigFile))
                    {
                        Connector.mSiteDictionary = (System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>)new Polenter.Serialization.SharpSerializer(true).Deserialize(lStrSiteDictionaryConfigFile);
                    }
                }
                catch (Exception lOExp)
                {
                    Helper.GetWordSitesDictionaryConfigFile(true);
                    Helper.WriteToLogFile("WordThisAddin-  ThisAddIn_Startup " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
                }

                this.Application.NewDocument += ThisAddIn_NewDocument;

                InitializeDocument();

                // The client's path, which the desktop client keeps in the user configuration.
                if (DocUserConfig.document == null)
                {
                    DocUserConfig lobjDocUserConfig = new DocUserConfig();
                    lobjDocUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
                Constants.STR_FENRODOR_APPLICATION_PATH = DocUserConfig.document.fenroDorApplicationPath;

                // The online or offline mode last chosen on the ribbon applies again.
                OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode = lobjSettingsConfig.MOCSettings.WordOnlineOffLine;
                SoldaFenWrapper.mblnIsOnlineMode = OfficeConnectUI.MSOffice.OfficeApplication.mblnIsOnlineMode;
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("WordThisAddin-  ThisAddIn_Startup " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Save the site dictionary when the add-in shuts down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            try
            {
                new Polenter.Serialization.SharpSerializer(true).Serialize(Connector.mSiteDictionary, Helper.GetWordSitesDictionaryConfigFile(false));
            }
            catch (Exception lOExp)
            {
                Helper.WriteToLogFile("WordThisAddin-  ThisAddIn_Shutdown " + lOExp.Message + ": :" + lOExp.StackTrace, LoggingLevel.ERROR, null, true);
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
