/*
 * Lists the drafts from DraftsList and opens a selected draft's local copy, or removes it from the
 * list. Each load reads a fresh DraftsList and rebinds the list. Open and Remove are enabled only
 * when there are items. A successful open, or "Open from FenroDor", closes the window. The caller
 * then reads isOpenFenroDorClicked.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// Lists the documents saved as drafts. A draft is opened from its local copy, which the add-in
    /// recognises through the recent list as a FenroDor document; "Open from FenroDor" asks the
    /// caller to show the Open dialog instead.
    /// </summary>
    public partial class DraftsWindow : Window
    {
        /// <summary>
        /// Set just before closing, so a caller reading it after the window closes knows to show
        /// the Open dialog.
        /// </summary>
        public bool isOpenFenroDorClicked = false;

        public DraftsWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDrafts();
        }

        private void LoadDrafts()
        {
            // Cleared first so that rebinding to a new list always refreshes the view.
            lstDrafts.ItemsSource = null;
            lstDrafts.ItemsSource = new DraftsList().DraftsFiles;
            // The buttons do not depend on a selection; with nothing selected, Open and Remove do
            // nothing.
            btnOpen.IsEnabled = btnRemove.IsEnabled = lstDrafts.Items.Count > 0;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenSelectedDraft();
        }

        private void lstDrafts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenSelectedDraft();
        }

        private void OpenSelectedDraft()
        {
            RecentFile lobjDraft = lstDrafts.SelectedItem as RecentFile;
            if (lobjDraft == null)
            {
                return;
            }
            // A missing local copy shows a message and leaves the window open.
            if (!File.Exists(lobjDraft.LocalFileURL))
            {
                ConnectorHelper.ShowMessage("The draft '" + lobjDraft.FileName + "' is no longer on this computer.", "Drafts", "OK", "Exclamation", this);
                return;
            }
            try
            {
                // The window closes only after the process starts; on a failure the error is
                // logged and the window stays open.
                Helper.StartProcess(lobjDraft.LocalFileURL);
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DraftsWindow.xaml.cs - OpenSelectedDraft " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            RecentFile lobjDraft = lstDrafts.SelectedItem as RecentFile;
            if (lobjDraft != null)
            {
                // The draft is removed by its ID, and the list is reloaded, which disables the
                // buttons once the list is empty.
                new DraftsList().RemoveExistingFile(lobjDraft.ID);
                LoadDrafts();
            }
        }

        private void btnOpenFenroDor_Click(object sender, RoutedEventArgs e)
        {
            isOpenFenroDorClicked = true;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
