/*
 * Outlook ribbon for the upload button, both in the main window and in an opened mail. Outlook
 * asks GetCustomUI for each ribbon's XML and calls the click callbacks that the XML names. Each
 * callback reduces to one mail item and hands it to ShowUploadWindow, which lists the item's
 * attachments and opens the upload window modally.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using SeldaTra;
using Office = Microsoft.Office.Core;

namespace BrisaTix
{
    /// <summary>
    /// The ribbon of Outlook's main window (Explorer) and of a mail opened for reading (ReadMail).
    /// Its button opens the upload window for the selected or opened mail, with all its
    /// attachments checked.
    /// </summary>
    [ComVisible(true)]
    public class OutlookRibbon : Office.IRibbonExtensibility
    {
        private ThisAddIn thisAddIn;

        public OutlookRibbon(ThisAddIn pThisAddIn)
        {
            this.thisAddIn = pThisAddIn;
        }

        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                // Other ribbon ids get null, which gives that ribbon no custom UI.
                case "Microsoft.Outlook.Explorer":
                    return Properties.Resources.Explorer;
                case "Microsoft.Outlook.Mail.Read":
                    return Properties.Resources.ReadMail;
            }
            return null;
        }

        #endregion

        #region Ribbon X Event Callback Methods

        public System.Drawing.Bitmap GetImage(Office.IRibbonControl control)
        {
            return Properties.Resources.upload_attachment_ribbon;
        }

        public void btnUploadAttachmentExplorer_Click(Office.IRibbonControl control)
        {
            Selection selection = thisAddIn.Application.ActiveExplorer().Selection;
            if (selection.Count > 0)
            {
                // Outlook collections count from 1, so this is the first selected item; any
                // further selection is ignored. A non-mail item becomes null through the as cast
                // and is then skipped.
                ShowUploadWindow(selection[1] as MailItem);
            }
        }

        public void btnUploadAttachmentReadMail_Click(Office.IRibbonControl control)
        {
            // ActiveInspector is null when no item window is open.
            Inspector inspector = thisAddIn.Application.ActiveInspector();
            if (inspector != null)
            {
                ShowUploadWindow(inspector.CurrentItem as MailItem);
            }
        }

        #endregion

        private void ShowUploadWindow(MailItem pMailItem)
        {
            if (pMailItem == null)
            {
                return;
            }
            try
            {
                List<string> lstFileNames = new List<string>();
                List<int> lstFileIndexes = new List<int>();
                // Names and indexes are filled in the same order, so position i in one list pairs
                // with position i in the other. Index is Outlook's own attachment number, which
                // counts from 1.
                foreach (Attachment attach in pMailItem.Attachments)
                {
                    lstFileNames.Add(attach.FileName);
                    lstFileIndexes.Add(attach.Index);
                }
                OutlookUploadAttachmentWindow objUploadWindow = new OutlookUploadAttachmentWindow(pMailItem, lstFileNames, lstFileIndexes, false);
                objUploadWindow.ShowDialog();
            }
            catch (System.Exception ex)
            {
                // Failures while reading attachments or showing the window are logged and not
                // rethrown, so the click ends without an error reaching Outlook.
                Helper.WriteToLogFile("OutlookRibbon.ShowUploadWindow() " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
