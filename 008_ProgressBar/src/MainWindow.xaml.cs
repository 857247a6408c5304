/*
 * Downloads a queued list of files one after another in a window and shows progress for each file
 * and for the whole batch. The constructor reads the queue from a binary file and then deletes
 * that file. Window_Loaded builds one bordered row per entry, adds up the sizes for the overall
 * bar and starts a BackgroundWorker that begins the first download. Each completion saves the
 * bytes, marks the row and starts the next entry not flagged isCanceled, or closes the window when
 * none is left. The handlers share currentIndex, which ties entry N of filesToDownload to row N of
 * FilesListBox, and they make every UI change through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using SeldaTra;
using Constants = SeldaTra.Constants;

namespace ProgressBar
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and reused for every file, so only one download runs at
        /// a time; the next one starts only from the completed handler.
        /// </summary>
        WebClient webClient;
        /// <summary>
        /// Order matters: Window_Loaded creates the rows in this order, so an index into this list
        /// is also an index into FilesListBox.Children.
        /// </summary>
        List<FileDownloadInfo> filesToDownload = new List<FileDownloadInfo>();

        /// <summary>
        /// Sum of the parsed FileSize strings, computed in Window_Loaded and used as the first
        /// Maximum of the overall bar, in bytes.
        /// </summary>
        long totalFileSize;
        /// <summary>
        /// Stays -1 until Window_Loaded sets it to 0, and the progress handler ignores events while
        /// it is -1.
        /// </summary>
        int currentIndex = -1;
        /// <summary>
        /// Byte count from the previous progress event, kept so the overall bar grows only by the
        /// new bytes. It is static, so all instances share it.
        /// </summary>
        static long previousBytesRecieved;

        /// <summary>
        /// Set once, just before the first download, and passed to the time-left calculation on
        /// every progress update.
        /// </summary>
        DateTime fileDownloadStartTime;

        public MainWindow()
        {
            InitializeComponent();

            this.Title = "FenroDor for Windows";

            // The completion and progress handlers are attached here, before any download can
            // start.
            webClient = new WebClient();
            webClient.Proxy = Helper.CreateProxyFromSettings();
            webClient.DownloadDataCompleted += webClient_DownloadDataCompleted;
            webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;

            // Same path that SerializeFileDownloadInfo writes to, so a list written there is
            // picked up by the next window that opens.
            string filespath = Helper.GetFenroDorDataPath() + @"\FenroDorFileDownload.bin";
            try
            {
                if (File.Exists(filespath))
                {
                    using (Stream s = File.Open(filespath, FileMode.Open))
                    {
                        BinaryFormatter b = new BinaryFormatter();

                        filesToDownload = b.Deserialize(s) as List<FileDownloadInfo>;
                    }

                    // The file is deleted after it is read, so a saved queue is loaded only once.
                    File.Delete(filespath);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Writes the list to the queue file, replacing any file already there. The finally block
        /// clears the caller's list even when writing fails.
        /// </summary>
        void SerializeFileDownloadInfo(List<FileDownloadInfo> filesInfo)
        {
            string filespath = Helper.GetFenroDorDataPath() + @"\FenroDorFileDownload.bin";
            try
            {


                BinaryFormatter b = new BinaryFormatter();
                using (Stream s = File.Open(filespath, FileMode.Create))
                {
                    b.Serialize(s, filesInfo);
                }

            }
            catch (IOException ioEx)
            {
            }
            finally
            {
                filesInfo.Clear();
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty queue closes the window at once, without starting the worker.
            if (filesToDownload.Count > 0)
            {
               
                foreach (FileDownloadInfo item in filesToDownload)
                {
                    CreateFileGrid(item.FileName, item.FileSize);

                    // Each entry's size string is parsed into bytes and added up, so the overall
                    // bar's Maximum is in bytes while each row's bar runs from 0 to 100 percent.
                    totalFileSize += Helper.GetFileBytesusingString(item.FileSize);
                }

                totalFilesProgressBar.Maximum = totalFileSize;

                if (filesToDownload.Count == 1)
                {
                    totalFileCountTextBlock.Text = filesToDownload.Count.ToString() + " File";
                }
                else
                {
                    totalFileCountTextBlock.Text = filesToDownload.Count.ToString() + " Files";
                }

                totalFileSizeTextBlock.Text = Helper.GetFileSize(totalFileSize);

                currentIndex = 0;

                // The first download is started from a worker thread, which waits half a second
                // first. From then on each download is started by the completed handler.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += worker_DoWork;
                worker.RunWorkerAsync();

                 this.BringIntoView();
                this.Activate();
            }
            else
            {
                this.Close();
            }
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.Sleep(500);

                fileDownloadStartTime = DateTime.Now;

                // Always starts with entry 0, whatever its isCanceled flag. Errors raised while
                // starting are shown through the Dispatcher because this code runs on the worker
                // thread.
                webClient.DownloadDataAsync(new Uri(filesToDownload[0].FileDownloadURL, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MessageBox.Show(ex.Message, "ERROR - Progress MainWindow Error 1");
                }));
            }
        }

        /// <summary>
        /// Builds one row. The handlers depend on this layout: the Grid children are 0 = progress
        /// bar, 1 = icon, 2 = StackPanel, and the StackPanel children are 0 = name, 1 = separator,
        /// 2 = size text.
        /// </summary>
        private void CreateFileGrid(string fileName, string fileSize)
        {
            Grid gridFiles = new Grid()
            {
                Height = 40
            };

            System.Windows.Controls.ProgressBar ppBar = new System.Windows.Controls.ProgressBar()
            {
                Background = new SolidColorBrush(Colors.Snow),
                Foreground = new SolidColorBrush(Colors.LightSkyBlue),
                Value = 0,
                Minimum = 0,
                Maximum = 100,
            };
            gridFiles.Children.Add(ppBar);

            Image fileImg = new Image()
            {
                Source = SetFolderorFilesImage(fileName),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Width = 20,
                Height = 20,
                Stretch = Stretch.Uniform,
                Margin = new Thickness() { Left = 5}
            };
            gridFiles.Children.Add(fileImg);

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            TextBlock tbName = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness() { Left = 35, Right = 5 },
                Text = fileName,
            };
            sp.Children.Add(tbName);

            Separator sep = new Separator()
            {
                Width = 5,
                Foreground = new SolidColorBrush(Colors.Gray)
            };
            sp.Children.Add(sep);

            TextBlock tbFileSize = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness() { Left = 5 },
                Foreground = new SolidColorBrush(Colors.Gray),
            };
            // An empty size means it is not known yet. The progress handler later replaces this
            // placeholder with the size the server reports.
            if (fileSize != string.Empty)
            {
                tbFileSize.Text = fileSize;
            }
            else
            {
                tbFileSize.Text = "preparing for download";
            }
            sp.Children.Add(tbFileSize);

            gridFiles.Children.Add(sp);

            Border border = new Border()
            {
                Child = gridFiles,
                BorderThickness = new Thickness(0.5),
                Margin = new Thickness() { Left = 10, Right = 10 },
                BorderBrush = new SolidColorBrush(Colors.LightGray)
            };

            FilesListBox.Children.Add(border);
        }

        private void fileImage_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Events that repeat the last byte count, or that report 100 percent, are skipped. The
            // completed handler sets a finished row's bar to 100.
            if (previousBytesRecieved != e.BytesReceived && e.ProgressPercentage != 100)
            {
                long prevBytesRecieved = previousBytesRecieved;
                previousBytesRecieved = e.BytesReceived;

                if (currentIndex > -1)
                {
                    // The event may arrive off the UI thread, so all control updates are queued to
                    // the Dispatcher. The values of e are read when the queued action runs.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        int progressPercentage = e.ProgressPercentage;
                        long totalFileSize = e.TotalBytesToReceive;
                        long totalBytesReceived = e.BytesReceived;

                        if ((FilesListBox.Children[currentIndex] as Border) is Border)
                        {
                            Border tempBorder = (FilesListBox.Children[currentIndex] as Border);
                            if ((tempBorder.Child) is Grid)
                            {
                                Grid tempGrid = (tempBorder.Child as Grid);
                                if (tempGrid.Children[0] is System.Windows.Controls.ProgressBar)
                                {
                                    System.Windows.Controls.ProgressBar ppBar = (tempGrid.Children[0] as System.Windows.Controls.ProgressBar);
                                    {
                                        // The first progress event for an entry with no size
                                        // writes the server's total into the entry and grows the
                                        // overall Maximum and its label by that total. For
                                        // example, a Maximum of 5,000 plus a reported 2,000 gives
                                        // 7,000.
                                        if (filesToDownload[currentIndex].FileSize == string.Empty)
                                        {
                                            filesToDownload[currentIndex].FileSize = totalFileSize.ToString();
                                            totalFilesProgressBar.Maximum = totalFilesProgressBar.Maximum + totalFileSize;
                                            this.totalFileSizeTextBlock.Text = Helper.GetFileSize(totalFilesProgressBar.Maximum);

                                            // Index 2 of the Grid and index 2 of the StackPanel
                                            // are the size TextBlock created in CreateFileGrid.
                                            if (tempGrid.Children[2] is StackPanel)
                                            {
                                                if (((tempGrid.Children[2] as StackPanel).Children[2] as TextBlock) is TextBlock)
                                                {
                                                    ((tempGrid.Children[2] as StackPanel).Children[2] as TextBlock).Text = Helper.GetFileSize(totalFileSize);
                                                }
                                            }
                                        }
                                        ppBar.Value = progressPercentage;
                                        if (totalBytesReceived > prevBytesRecieved)
                                        {
                                            // Adds only the new bytes since the last event. For
                                            // example, with 4,000 bytes received and 1,000 before,
                                            // the overall bar grows by 3,000.
                                            totalFilesProgressBar.Value = totalFilesProgressBar.Value + (totalBytesReceived - prevBytesRecieved);
                                            double[] arrayFilesBits = { totalFilesProgressBar.Maximum, totalFilesProgressBar.Value };
                                            // Passes the overall Maximum and Value, in that order,
                                            // together with the first download's start time.
                                            this.totalFileTimeTextBlock.Text = Helper.GetTotalTimeleftString(Helper.CalculateTotalFileDownloadTime(arrayFilesBits, fileDownloadStartTime));
                                        }
                                    }
                                }
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Only a successful result changes the row: its bar is set to 100 and turned green. With
        /// isError true the row is left as it is.
        /// </summary>
        void UpdateProgressImage(Border border, bool isError = false)
        {
            if (border is Border)
            {
                if ((border.Child) is Grid)
                {
                    Grid tempGrid = (border.Child as Grid);

                    if (!isError)
                    {
                        if (tempGrid.Children[0] is System.Windows.Controls.ProgressBar)
                        {
                            System.Windows.Controls.ProgressBar ppBar = (tempGrid.Children[0] as System.Windows.Controls.ProgressBar);
                            ppBar.Value = 100;
                            ppBar.Foreground = new SolidColorBrush(Colors.LightGreen);
                        }
                    }

                }
            }
        }

        void webClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    {
                        // GetStatusCode returns 204 (No Content) for an empty folder. This check
                        // comes before e.Error, so that case gets its own message.
                        if (GetStatusCode(sender) == System.Net.HttpStatusCode.NoContent)
                        {
                            // Drops the last four characters of the name for the message. For
                            // example, "Photos.zip" is shown as "Photos". A name shorter than four
                            // characters throws, and the outer catch shows that error instead.
                            MessageBox.Show("Folder \"" + filesToDownload[currentIndex].FileName.Substring(0, filesToDownload[currentIndex].FileName.Length - 4) + "\" is Empty", "ERROR");
                            UpdateProgressImage(FilesListBox.Children[currentIndex] as Border, true);
                        }
                        else if (e.Error == null)
                        {
                            // A successful download with zero bytes writes nothing and shows no
                            // message, and the row stays as it is.
                            if (e.Result.Length > 0)
                            {
                                try
                                {
                                    // FileMode.Create replaces any existing file at
                                    // FileDownloadPath with the downloaded bytes.
                                    FileStream fileWrite = File.Open(filesToDownload[currentIndex].FileDownloadPath, FileMode.Create, FileAccess.ReadWrite);
                                    if (fileWrite != null)
                                    {
                                        fileWrite.Write(e.Result, 0, e.Result.Length);
                                    }
                                    fileWrite.Flush();
                                    fileWrite.Close();
                                    fileWrite.Dispose();

                                    UpdateProgressImage(FilesListBox.Children[currentIndex] as Border);
                                }
                                catch (Exception saveEx)
                                {
                                    MessageBox.Show(saveEx.Message, "ERROR - Progress MainWindow Error 2");
                                    UpdateProgressImage(FilesListBox.Children[currentIndex] as Border, true);
                                }
                            }
                        }
                        else
                        {
                            // The text of a cancelled request is matched exactly so that a cancel
                            // from ResetWebClient is not shown as an error.
                            if (e.Error.Message != "The request was aborted: The request was canceled.")
                            {
                                MessageBox.Show(e.Error.Message, "ERROR - Progress MainWindow Error 2");
                            }
                            UpdateProgressImage(FilesListBox.Children[currentIndex] as Border, true);

                        }

                        // Waits one second on the UI thread before the next download starts.
                        Thread.Sleep(1000);

                        if (currentIndex < filesToDownload.Count - 1)
                        {
                            // Moves forward past entries flagged isCanceled. For example, with
                            // three entries, after entry 0 finishes and entry 1 is cancelled,
                            // entry 2 starts and the return skips the close below.
                            while (currentIndex < filesToDownload.Count - 1)
                            {
                                currentIndex++;

                                if (!filesToDownload[currentIndex].isCanceled)
                                {
                                    webClient.DownloadDataAsync(new Uri(filesToDownload[currentIndex].FileDownloadURL, UriKind.RelativeOrAbsolute));
                                    return;
                                }
                            }

                            // The loop ends here only when every remaining entry was cancelled,
                            // which leaves currentIndex on the last entry, so the window closes.
                            if (currentIndex == filesToDownload.Count - 1)
                            {
                                this.Close();
                            }
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message != null)
                    {
                        MessageBox.Show(ex.Message, "ERROR - Progress MainWindow Error 2");
                        UpdateProgressImage(FilesListBox.Children[currentIndex] as Border, true);
                    }
                }
            }));
        }

        /// <summary>
        /// Reads a non-public instance field named m_WebResponse from the WebClient by reflection.
        /// It returns 0 when the sender is not a WebClient, the field is missing or the response is
        /// not an HttpWebResponse, and 0 never matches NoContent.
        /// </summary>
        static System.Net.HttpStatusCode GetStatusCode(object sender)
        {
            WebClient client = sender as WebClient;
            if (client != null)
            {
                FieldInfo responseField = client.GetType().GetField("m_WebResponse", BindingFlags.Instance | BindingFlags.NonPublic);
                if (responseField != null)
                {
                    HttpWebResponse response = responseField.GetValue(client) as HttpWebResponse;
                    if (response != null)
                    {
                        return response.StatusCode;
                    }
                }
            }

            return 0;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Close also raises Window_Closing, which calls ResetWebClient again. The second call
            // does nothing because the IsBusy check fails once the download is cancelled.
            ResetWebClient();
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ResetWebClient();
        }

        void ResetWebClient()
        {
            try
            {
                // CancelAsync is called only while a download is running. Any exception it throws
                // is ignored so that closing goes on.
                if (webClient != null && webClient.IsBusy)
                {
                    webClient.CancelAsync();
                }
            }
            catch
            { }
        }

        private System.Windows.Media.Imaging.BitmapImage SetFolderorFilesImage(string fileName)
        {
            // Takes the extension without its dot, for example "report.pdf" gives "pdf", asks
            // Helper for an icon name and prefixes "/" to form the image path.
            return SeldaTra.Helper.GetBitmapImage("/" + Helper.GetFileIconFromExtension_Downloadfiles(System.IO.Path.GetExtension(fileName).TrimStart(new char[] { '.' }), false), UriKind.RelativeOrAbsolute);
        }
    }
}
