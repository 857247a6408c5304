/*
 * A preview window that shows an exported office file as XPS and lets the user page through it,
 * zoom it, ignore it or merge it. The constructor stores the exported file path and a temporary
 * XPS path, and Window_Loaded adapts the viewer's context menu to two zoom items tied to the
 * slider. CreateUI renders the file to the temporary XPS through OfficeDocument.Preview and opens
 * it in the viewer. The navigation buttons, page box, slider and scroll handler keep the page
 * number, button states and zoom in step, with zoom held between 50 and 1600. Unloading closes the
 * package and deletes the temporary file.
 */
namespace  OfficeConnectUI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Xps.Packaging;
    using SeldaTra;
    using OfficeConnectUI.MSOffice;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
   using System.Xml.Linq;
   using System.Windows.Controls.Primitives;
   using System.Windows.Media.Animation;
   using Microsoft.Win32;



    /// <summary>
    /// Interaction logic for XPSDocumentViewer.xaml
    /// </summary>
    public partial class XPSDocumentViewer : Window
    {
        /// <summary>
        /// Kept open while the window shows it, so that Window_Unloaded can close it before
        /// deleting the file it reads.
        /// </summary>
        public XpsDocument mobjXPSDoc;

        /// <summary>
        /// The exported file, typed as object; CreateUI parses its ToString() for the window title.
        /// </summary>
        public object lobjFileToOpen = string.Empty;
        /// <summary>
        /// The temporary XPS that CreateUI renders into and opens; it is deleted on unload.
        /// </summary>
        public string lstrTempXPS = string.Empty;

        /// <summary>
        /// Must be set by the caller before CreateUI, btnIgnore_Click or btnMerge_Click runs.
        /// </summary>
        public OfficeDocument OfficeDocument { get; set; }

        private delegate void CreateXPSViewer();
        public XPSDocumentViewer(Object pobjFileToOpen, string pstrTempXPS)
        {
            this.InitializeComponent();
            lobjFileToOpen = pobjFileToOpen;
            lstrTempXPS = pstrTempXPS;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // The wait cursor covers the context-menu rework. Items 0 and 1 are hidden, and
                // items 2 and 3 are relabelled Zoom In and Zoom Out, with Click handlers that copy
                // the new zoom into the slider. A menu with fewer than four items throws, and the
                // error is logged.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                (this.documentViewerPreview.ContextMenu.Items[0] as MenuItem).Visibility = Visibility.Hidden;
                (this.documentViewerPreview.ContextMenu.Items[1] as MenuItem).Visibility = Visibility.Hidden;
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).Header = "Zoom In";
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).Click += new RoutedEventHandler(XPSDocumentViewerZoomIn_Click);
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).Header = "Zoom Out";
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).Click += new RoutedEventHandler(XPSDocumentViewerZoomOut_Click);
                this.documentViewerPreview.PreviewSlider = this.sldPreview;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XPSDocumentViewer.cs -  Window_Loaded " + ex.Message);
            }
            finally
            {
                // Even if setup failed, the cursor is restored and the window is brought to the
                // front and kept topmost.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                Activate();
                this.Topmost = true;
            }
        }
        private void CreateUI()
        {
            string lstrFileName = string.Empty;
            string lstrFileExtension = string.Empty;
            // Example: "C:\Temp\Report_1234.docx" gives the name "Report_1234.docx" and the
            // extension ".docx". Cutting at the last '_' leaves "Report", which becomes
            // "Report.docx". A name without '.' or '_' makes Substring or Remove throw.
            lstrFileName = lobjFileToOpen.ToString().Trim().Substring(lobjFileToOpen.ToString().Trim().LastIndexOf('\\') + 1);
            lstrFileExtension = lstrFileName.Substring(lstrFileName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));

            lstrFileName = lstrFileName.Remove(lstrFileName.LastIndexOf('_'));
            lstrFileName += lstrFileExtension; //File name contains timestamp and pid concatenated with original file name for minimizing chances of duplex name for local exported file;

            this.Title = lstrFileName;
            // Preview has to write the XPS at lstrTempXPS, because the next line opens that file
            // read-only.
            OfficeDocument.Preview(lobjFileToOpen, lstrTempXPS);

            mobjXPSDoc = new System.Windows.Xps.Packaging.XpsDocument(lstrTempXPS, FileAccess.Read);
            // The page-count label is set once, after the document is attached.
            documentViewerPreview.Document = mobjXPSDoc.GetFixedDocumentSequence();
            this.lblPageOf.Content = "of " +  this.documentViewerPreview.PageCount;
        }

        /// <summary>
        /// Slider values below 50 are applied and the event is marked handled, and values from 50
        /// to 1600 are applied. Anything above 1600, such as 2000, leaves the zoom unchanged.
        /// ScrollChanged later raises a zoom under 50 back to 50.
        /// </summary>
        private void sldPreview_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sldPreview.Value < 50)
            {
                this.documentViewerPreview.Zoom = this.sldPreview.Value;
                e.Handled = true;
            }
            if (sldPreview.Value <= 1600 && sldPreview.Value >= 50)
            {
                this.documentViewerPreview.Zoom = this.sldPreview.Value;
            }
        }

        private void txtPageNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing is limited to digits by txtPageNumber_PreviewTextInput. An empty box is
            // skipped so that clearing it doesn't call GoToPage. The navigation handlers also set
            // this text, which runs this handler and goes to the page they are already on.
            if (txtPageNumber.Text.Trim() != string.Empty)
            {
                    this.documentViewerPreview.GoToPage(Convert.ToInt32(txtPageNumber.Text.Trim()));
            }
        }

        /// <summary>
        /// The package is closed before the delete because the open XpsDocument holds the file. Any
        /// failure is logged, and the file may then remain.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mobjXPSDoc != null)
                { 
                    mobjXPSDoc.Close();
                }
                if (File.Exists(lstrTempXPS))
                {
                    File.Delete(lstrTempXPS);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XPSDocumentViewer -  Window_Unloaded " + ex.Message);
            }
        }
        #region page scroll changed events
        /// <summary>
        /// After moving forward, Next is disabled once the current page reaches PageCount, and
        /// Previous is always enabled again.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.documentViewerPreview.NextPage();
            this.btnPrevious.IsEnabled = true;
            if (this.documentViewerPreview.PageCount <= this.documentViewerPreview.MasterPageNumber)
            {
                this.btnNext.IsEnabled = false;
            }

            this.txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();
        }

        /// <summary>
        /// Mirrors btnNext_Click, disabling Previous once page 1 is reached.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            this.documentViewerPreview.PreviousPage();
            this.btnNext.IsEnabled = true;
            if (this.documentViewerPreview.MasterPageNumber <= 1)
            {
                this.btnPrevious.IsEnabled = false;
            }
            this.txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();
        }       

        /// <summary>
        /// For PowerPoint documents only, this clears the shared preview flag before closing
        /// without merging.
        /// </summary>
        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            if (this.OfficeDocument.mobjApplication.mobjApplicationType == ApplicationType.PowerPoint)
            {
                Helper.mblnIsPreviewDocument = false;
            }
            Close();
        }
        /// <summary>
        /// Runs on every scroll or zoom change. It sets the button states from the current page,
        /// last page first and then page 1, and copies the page into the page box. It then limits
        /// zoom to 50–1600 and also moves the slider to 1600 at the top limit.
        /// </summary>
        private void documentViewerPreview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.documentViewerPreview.MasterPageNumber == this.documentViewerPreview.PageCount)
            {
                this.btnNext.IsEnabled = false;
                this.btnPrevious.IsEnabled = true;
            }
            else if(this.documentViewerPreview.MasterPageNumber == 1)
            {
                this.btnNext.IsEnabled = true;
                this.btnPrevious.IsEnabled = false;
            }
            else
            {
                this.btnNext.IsEnabled = true;
                this.btnPrevious.IsEnabled = true;
            }
            this.txtPageNumber.Text = this.documentViewerPreview.MasterPageNumber.ToString();

            if (this.documentViewerPreview.Zoom >= 1600)
            {
                this.documentViewerPreview.Zoom = 1600;
                this.sldPreview.Value = 1600;
            }
            if (this.documentViewerPreview.Zoom <= 50)
            {
                this.documentViewerPreview.Zoom = 50;
            }
        }
        #endregion page scroll changed events

        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                // BeginInvoke queues the work on the UI dispatcher, so the handler returns and the
                // wait cursor can show before the merge starts. The outer try covers only the
                // queuing, and errors inside the delegate go to the inner catch.
                this.Dispatcher.BeginInvoke(new XPSDocumentViewer.DownloadAndMergeDelegate(delegate()
                {
                    try
                    {
                        // On success the review timer starts and the window closes. On failure the
                        // window stays open with the cursor restored.
                        OfficeDocument.DownloadAndMerge(true,false,this.Dispatcher);
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        OfficeDocument.StartMergeReviewTimerJob();
                        this.Close();
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        Helper.WriteToLogFile("XPSDocumentViewer -  btnMerge_Click " + ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XPSDocumentViewer -  btnMerge_Click " + ex.Message);
            }
        }
        private delegate void DownloadAndMergeDelegate();
        private void txtPageNumber_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void txtPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text, so "7" is accepted and "a" or "-" is
            // rejected.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            Regex lobjRegExReplace = new Regex("[^0-9]+"); //regex that matches disallowed text
            return !lobjRegExReplace.IsMatch(text);
        }

        /// <summary>
        /// Before the context menu opens, its zoom items are enabled or disabled from the current
        /// zoom. Between 50 and 1600 both are on, at exactly 50 Zoom Out is off, and at exactly
        /// 1600 Zoom In is off. Otherwise an item keeps whatever state it had before.
        /// </summary>
        private void documentViewerPreview_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (documentViewerPreview.Zoom > 50 && documentViewerPreview.Zoom < 1600)
            {
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).IsEnabled = true;
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).IsEnabled = true;
            }
            else if (documentViewerPreview.Zoom == 50)
            {
                (this.documentViewerPreview.ContextMenu.Items[3] as MenuItem).IsEnabled = false;
            }
            else if(documentViewerPreview.Zoom == 1600)
            {
                (this.documentViewerPreview.ContextMenu.Items[2] as MenuItem).IsEnabled = false;
            }

        }

        /// <summary>
        /// Copies the viewer's zoom into the slider so that the slider follows zoom changes made
        /// from the menu.
        /// </summary>
        private void XPSDocumentViewerZoomIn_Click(object sender, RoutedEventArgs e)
        {
            this.sldPreview.Value = documentViewerPreview.Zoom;
        }

        private void XPSDocumentViewerZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this.sldPreview.Value = documentViewerPreview.Zoom;
        }

        /// <summary>
        /// Keeps the slider in step with the viewer's zoom after wheel scrolling over the slider.
        /// </summary>
        private void sldPreview_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.sldPreview.Value = documentViewerPreview.Zoom;
        }
    }
}
